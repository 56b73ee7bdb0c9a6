using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The item list of one inventory category. Setup builds an "empty" row first, then a row per
/// database item of the slot that the player's class can use (by rank, then id), or per hair
/// style for the Hair group. Toggles always show the equipped item; locked items are listed only
/// while Inventory shows all items. The equipped item is read from the save data, so changes
/// made elsewhere show after a refresh.
/// </summary>
public class InventoryItemsGroup : MonoBehaviour
{
    // Parent of the rows.
    [SerializeField] private Transform _itemsContainer;

    private Inventory.inventoryGroup _group;
    private InventoryUIItem _emptyRow;
    private List<InventoryUIItem> _items = new List<InventoryUIItem>();
    private EquipmentData _selectedEquipment;

    public EquipmentData SelectedEquipment { get { return _selectedEquipment; } }

    /// <summary>
    /// Builds the rows and puts the saved item (or hair) on the preview character. For the Hair
    /// group both templates must be HairUIItems.
    /// </summary>
    public void Setup(Inventory.inventoryGroup group, InventoryUIItem itemTemplate, InventoryUIItem emptyItem)
    {
        _group = group;
        var database = SaveManager.Instance.Database;
        _emptyRow = Instantiate(emptyItem, _itemsContainer);

        if (_group == Inventory.inventoryGroup.Hair)
        {
            ((HairUIItem)_emptyRow).Setup(this, (Hair)null);
            for (int i = 0; i < database.HairStyles.Length; i++)
            {
                var row = (HairUIItem)Instantiate(itemTemplate, _itemsContainer);
                row.Setup(this, database.HairStyles[i]);
                _items.Add(row);
            }
        }
        else
        {
            _emptyRow.Setup(this, null);
            var playerClass = SaveManager.Instance.GameData.Class;
            var type = SlotType();
            var itemList = new List<EquipmentData>();
            for (int i = 0; i < database.Equipments.Length; i++)
            {
                var item = database.Equipments[i];
                if (item.Type != type || (item.Class & playerClass) != playerClass)
                    continue;
                itemList.Add(item);
            }
            itemList.Sort((EquipmentData item1, EquipmentData item2) => item1.Rank != item2.Rank ? item1.Rank.CompareTo(item2.Rank) : item1.Id.CompareTo(item2.Id));

            for (int i = 0; i < itemList.Count; i++)
            {
                var row = Instantiate(itemTemplate, _itemsContainer);
                row.Setup(this, itemList[i]);
                _items.Add(row);
            }
        }

        // The rows share their container's toggle group, so the equipped row stays on when clicked.
        var toggleGroup = _itemsContainer.GetComponent<ToggleGroup>();
        _emptyRow.Toggle.group = toggleGroup;
        for (int i = 0; i < _items.Count; i++)
            _items[i].Toggle.group = toggleGroup;

        _selectedEquipment = SavedEquipment();
        if (_group == Inventory.inventoryGroup.Hair)
        {
            // The hair is set straight on the preview character, which exists only with a
            // PreviewSystem.
            if (PreviewSystem.Instance)
                Inventory.Instance.SetHair(SavedHair());
        }
        else
        {
            Inventory.Instance.SetEquipment(_group, _selectedEquipment, false);
        }
        RefreshItems();
    }

    /// <summary>
    /// Called when the group is shown: refreshes the rows and shows the equipped item's stats.
    /// </summary>
    public void Refresh()
    {
        RefreshItems();
        ShowStats();
    }

    /// <summary>
    /// Re-reads the equipped item, redraws and shows or hides every row, and moves the toggles to
    /// the equipped item. The stats follow when this is the group on screen.
    /// </summary>
    public void RefreshItems()
    {
        _selectedEquipment = SavedEquipment();
        var isHair = _group == Inventory.inventoryGroup.Hair;
        var hair = isHair ? SavedHair() : null;

        _emptyRow.Refresh();
        _emptyRow.SetSelected(isHair ? !hair : !_selectedEquipment);
        for (int i = 0; i < _items.Count; i++)
        {
            var row = _items[i];
            row.Refresh();
            if (isHair)
                row.SetSelected(((HairUIItem)row).Hair == hair);
            else
                row.SetSelected(row.Equipment == _selectedEquipment);
        }

        if (Inventory.Instance.SelectedGroup == this)
            ShowStats();
    }

    /// <summary>
    /// Equips item in this group's slot (null empties it): saves its id in the game data (-1 for
    /// none) and shows it on the preview. select is passed on to Inventory.SetEquipment. The
    /// caller saves.
    /// </summary>
    public void SelectItem(EquipmentData item, bool select)
    {
        if (_group == Inventory.inventoryGroup.Hair)
            return;

        var id = item ? item.Id : -1;
        var data = SaveManager.Instance.GameData;
        switch (_group)
        {
            case Inventory.inventoryGroup.Helmet:
                data.Helmet = id;
                break;
            case Inventory.inventoryGroup.Shield:
                data.LeftWeapon = id;
                break;
            case Inventory.inventoryGroup.RightWeapon:
                data.RightWeapon = id;
                break;
            case Inventory.inventoryGroup.Armor:
                data.Armor = id;
                break;
            case Inventory.inventoryGroup.Accessory:
                data.Accessory = id;
                break;
        }

        _selectedEquipment = item;
        Inventory.Instance.SetEquipment(_group, item, select);
        RefreshItems();
    }

    private void ShowStats()
    {
        var stats = Inventory.Instance.EquipmentStats;
        if (stats)
            stats.Show(_selectedEquipment, SaveManager.Instance.GameData.GetEquipmetLevel(_selectedEquipment));
    }

    private EquipmentData.type SlotType()
    {
        switch (_group)
        {
            case Inventory.inventoryGroup.Helmet:
                return EquipmentData.type.Helmet;
            case Inventory.inventoryGroup.Shield:
                return EquipmentData.type.Shield;
            case Inventory.inventoryGroup.Armor:
                return EquipmentData.type.Armor;
            case Inventory.inventoryGroup.Accessory:
                return EquipmentData.type.Accessory;
            default:
                return EquipmentData.type.Weapon;
        }
    }

    private EquipmentData SavedEquipment()
    {
        var data = SaveManager.Instance.GameData;
        switch (_group)
        {
            case Inventory.inventoryGroup.Helmet:
                return data.HelmetEquipment;
            case Inventory.inventoryGroup.Shield:
                return data.LeftWeaponEquipment;
            case Inventory.inventoryGroup.RightWeapon:
                return data.RightWeaponEquipment;
            case Inventory.inventoryGroup.Armor:
                return data.ArmorEquipment;
            case Inventory.inventoryGroup.Accessory:
                return data.AccessoryEquipment;
            default:
                return null;
        }
    }

    /// <summary>
    /// The saved style; null for the default hair (-1) or an index outside HairStyles.
    /// </summary>
    private Hair SavedHair()
    {
        var styles = SaveManager.Instance.Database.HairStyles;
        var id = SaveManager.Instance.GameData.Hair;
        if (id < 0 || id >= styles.Length)
            return null;
        return styles[id];
    }
}

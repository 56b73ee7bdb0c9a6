using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of an item list: an equipment item (or none, for the "empty" row) behind a toggle.
/// In the crystal screen (crystalCanvas set) turning the toggle on picks the weapon there;
/// in the inventory it asks Inventory to select the item, and the owner group then puts the
/// toggles back on the equipped item. Locked items cannot be picked and are hidden unless the
/// inventory shows all items.
/// </summary>
public class InventoryUIItem : MonoBehaviour
{
    public CrystalCanvas crystalCanvas;

    [SerializeField] private Toggle _toggle;
    [SerializeField] protected Text _name;
    [SerializeField] private Text _level;
    // Shown with the crystal's icon when the item carries one.
    [SerializeField] private Image _crystalIcon;

    private InventoryItemsGroup _owner;
    private EquipmentData _equipment;
    private bool _silent;

    public Toggle Toggle { get { return _toggle; } }

    public EquipmentData Equipment { get { return _equipment; } }

    /// <summary>
    /// owner is the inventory group the row belongs to, null outside the inventory. A null item
    /// makes the "empty slot" row.
    /// </summary>
    public void Setup(InventoryItemsGroup owner, EquipmentData item)
    {
        _owner = owner;
        _equipment = item;
        _toggle.onValueChanged.AddListener(OnToggleChanged);
        Refresh();
    }

    /// <summary>
    /// Redraws name, level and crystal from the save data. The empty row has nothing to draw and
    /// stays visible.
    /// </summary>
    public virtual void Refresh()
    {
        if (!_equipment)
            return;

        var data = SaveManager.Instance.GameData;
        var unlocked = data.EquipmentUnlocked(_equipment);

        _name.text = _equipment.Name;
        _level.text = "Lv " + data.GetEquipmetLevel(_equipment);

        var crystal = data.GetEquipmentCrystal(_equipment);
        _crystalIcon.gameObject.SetActive(crystal);
        if (crystal)
            _crystalIcon.sprite = crystal.Icon;

        _toggle.interactable = unlocked;
        gameObject.SetActive(unlocked || (_owner && Inventory.Instance.ShowAllItems));
    }

    /// <summary>
    /// Sets the toggle without acting on it, so the group can show the equipped item.
    /// </summary>
    public void SetSelected(bool selected)
    {
        _silent = true;
        _toggle.isOn = selected;
        _silent = false;
    }

    private void OnToggleChanged(bool isOn)
    {
        if (!isOn || _silent)
            return;

        if (crystalCanvas)
        {
            crystalCanvas.SelectWeapon(this);
        }
        else
        {
            Select();
            if (_owner)
                _owner.RefreshItems();
        }
    }

    /// <summary>
    /// Inventory compares the item with the equipped one (or clears the slot for the empty row).
    /// </summary>
    protected virtual void Select()
    {
        Inventory.Instance.SelectItem(_equipment);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the hair list: a hair style, or none for the default hair (saved as -1). Picking it
/// saves the style's index in HairStyles and shows it on the preview character.
/// </summary>
public class HairUIItem : InventoryUIItem
{
    [SerializeField] private Image _icon;

    private Hair _hair;

    public Hair Hair { get { return _hair; } }

    public void Setup(InventoryItemsGroup owner, Hair hair)
    {
        _hair = hair;
        Setup(owner, (EquipmentData)null);
    }

    /// <summary>
    /// Shows the style's name and icon; hair is never locked.
    /// </summary>
    public override void Refresh()
    {
        if (!_hair)
            return;

        _name.text = _hair.Name;
        _icon.sprite = _hair.Icon;
    }

    protected override void Select()
    {
        if (!Inventory.Instance.Opened)
            return;

        var styles = SaveManager.Instance.Database.HairStyles;
        var hairId = -1;
        for (int i = 0; i < styles.Length; i++)
        {
            if (_hair && styles[i] == _hair)
            {
                hairId = i;
                break;
            }
        }

        SaveManager.Instance.GameData.Hair = hairId;
        Inventory.Instance.SetHair(_hair);
        SaveManager.Instance.Save(false);
    }
}

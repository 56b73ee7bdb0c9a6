/*
 * One debug row for an equipment item: it shows the item's name and saved level, and AddUpgrade
 * applies an upgrade amount, saves and redraws the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugInventoryItem : MonoBehaviour
{
    private EquipmentData _equipment;
    [SerializeField] private Text _name;
    [SerializeField] private Text _level;

    public void Setup(EquipmentData equipment)
    {
        _equipment = equipment;
        Refresh();
    }

    private void Refresh()
    {
        _name.text = _equipment.Name;
        // The level is read from save data on every refresh, not cached.
        _level.text = SaveManager.Instance.GameData.GetEquipmetLevel(_equipment).ToString();
    }

    public void AddUpgrade(int upgrade)
    {
        SaveManager.Instance.GameData.UpgradeEquipment(_equipment, upgrade);
        SaveManager.Instance.Save(false);
        Refresh();
    }
}

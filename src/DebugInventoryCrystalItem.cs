/*
 * One debug row for a weapon: it shows the weapon's name and its socketed crystal, and steps
 * through crystal ids, saving each change and redrawing the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugInventoryCrystalItem : MonoBehaviour
{
    private EquipmentData _equipment;
    [SerializeField] private Text _name;
    [SerializeField] private Text _crystal;

    public void Setup(EquipmentData equipment)
    {
        _equipment = equipment;
        Refresh();
    }

    private void Refresh()
    {
        _name.text = _equipment.Name;
        var crystal = SaveManager.Instance.GameData.GetEquipmentCrystal(_equipment);
        string crystalName = "None";
        // When no crystal is set, the label reads None.
        if (crystal)
        {
            crystalName = crystal.Name;
        }
        _crystal.text = crystalName;
    }

    public void SwitchCrystal(int next)
    {
        // Turns the current crystal into its database id, then offsets it by next; ChangeCrystal
        // brings the result back into range.
        int crystalId = SaveManager.Instance.Database.GetCrystalId(SaveManager.Instance.GameData.GetEquipmentCrystal(_equipment));
        crystalId += next;
        ChangeCrystal(crystalId);
    }

    public void ChangeCrystal(int crystal)
    {
        // Any id outside 0..Crystals.Length (0 = none, crystal ids are 1-based) falls back to 0.
        // With 4 crystals, 4+1 gives 0, and 0-1 also gives 0.
        if (crystal > SaveManager.Instance.Database.Crystals.Length || crystal < 0)
        {
            crystal = 0;
        }

        // Store, save, then refresh, so the label reads back the crystal that was just saved.
        SaveManager.Instance.GameData.SetCrystalEquipment(_equipment, crystal);
        SaveManager.Instance.Save(false);
        Refresh();
    }
}

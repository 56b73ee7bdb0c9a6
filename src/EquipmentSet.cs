using UnityEngine;

/// <summary>
/// One item per equipment slot. A null slot is empty.
/// </summary>
[System.Serializable]
public class EquipmentSet
{
    [SerializeField]
    private EquipmentData _helmet;
    public EquipmentData Helmet { get { return _helmet; } }

    /// <summary>
    /// Holds the shield for the sword and shield class; GameScene leaves it null for the other
    /// classes.
    /// </summary>
    [SerializeField]
    private EquipmentData _leftWeapon;
    public EquipmentData LeftWeapon { get { return _leftWeapon; } }

    [SerializeField]
    private EquipmentData _rightWeapon;
    public EquipmentData RightWeapon { get { return _rightWeapon; } }

    [SerializeField]
    private EquipmentData _armor;
    public EquipmentData Armor { get { return _armor; } }

    [SerializeField]
    private EquipmentData _accessory;
    public EquipmentData Accessory { get { return _accessory; } }
}

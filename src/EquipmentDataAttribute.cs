using UnityEngine;

/// <summary>
/// Marks the database's equipment list for its inspector drawer. The flag is kept for the drawer;
/// the files do not show what it switches.
/// </summary>
public class EquipmentDataAttribute : PropertyAttribute
{
    private readonly bool _flag;

    public EquipmentDataAttribute(bool flag)
    {
        _flag = flag;
    }
}

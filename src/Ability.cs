using UnityEngine;

/// <summary>
/// Ability asset granted by crystals and skills. The scripts only hold references to it.
/// </summary>
public class Ability : ScriptableObject
{
}

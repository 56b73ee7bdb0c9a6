using UnityEngine;

/// <summary>
/// Draws a string field as a choice of the fighting engine's stage names in the inspector.
/// </summary>
public class UFEStageAttribute : PropertyAttribute
{
}

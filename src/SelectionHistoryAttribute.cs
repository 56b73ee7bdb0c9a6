using UnityEngine;

/// <summary>
/// Draws an object field with a picker of the recently selected objects in the inspector.
/// </summary>
public class SelectionHistoryAttribute : PropertyAttribute
{
}

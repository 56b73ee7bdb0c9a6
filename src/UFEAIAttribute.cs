using UnityEngine;

/// <summary>
/// Draws an int field as a choice of the fighting engine's AI instruction sets in the inspector.
/// </summary>
public class UFEAIAttribute : PropertyAttribute
{
}

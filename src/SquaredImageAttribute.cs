using UnityEngine;

/// <summary>
/// Draws a Sprite field as a square preview of the given size in the inspector.
/// </summary>
public class SquaredImageAttribute : PropertyAttribute
{
    private readonly float _size;

    public SquaredImageAttribute(float size)
    {
        _size = size;
    }
}

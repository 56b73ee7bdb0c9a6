using UnityEngine;

/// <summary>
/// Limits a float field to the range from min to max in the inspector.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    private readonly float _min;
    private readonly float _max;

    public MinMaxRangeAttribute(float min, float max)
    {
        _min = min;
        _max = max;
    }
}

using UnityEngine;

/// <summary>
/// Lets the inspector fill an int field with a random value of the given number of digits.
/// </summary>
public class RandomValueAttribute : PropertyAttribute
{
    private readonly int _digits;

    public RandomValueAttribute(int digits)
    {
        _digits = digits;
    }
}

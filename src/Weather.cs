using UnityEngine;

/// <summary>
/// Weather of a fight. The one named "Day" is clear weather.
/// </summary>
public class Weather : ScriptableObject
{
    [SerializeField]
    private string _name;
    public string Name { get { return _name; } }
}

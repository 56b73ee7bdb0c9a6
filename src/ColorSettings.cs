/*
 * Serializable colour choice with a palette index and two slider values that default to 0.5.
 */
using UnityEngine;
using System;

[Serializable]
public class ColorSettings
{
    [SerializeField] private Color _color;
    [SerializeField] private int _colorIndex;
    [SerializeField] private float _slider1 = 0.5f;
    [SerializeField] private float _slider2 = 0.5f;

    /// <summary>
    /// Leaves both sliders at 0.5 and the colour and index at their type defaults.
    /// </summary>
    public ColorSettings() { }
    /// <summary>
    /// Sets only colour and index; both sliders keep their 0.5 default.
    /// </summary>
    public ColorSettings(Color color, int colorIndex)
    {
        _color = color;
        _colorIndex = colorIndex;
    }

    public Color Color { get { return _color; } set { _color = value; } }
    public float Slider1 { get { return _slider1; } set { _slider1 = value; } }
    public float Slider2 { get { return _slider2; } set { _slider2 = value; } }
    public int ColorIndex { get { return _colorIndex; } set { _colorIndex = value; } }
}

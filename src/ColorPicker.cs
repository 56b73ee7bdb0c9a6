using UnityEngine;

/// <summary>
/// Custom colour picker: a base colour (a palette block, or the hue of slider 1) shaded by
/// slider 2, from black at 0 through the base colour at 0.5 to white at 1. SetColor1/SetColor2
/// only set the picker (Inventory does this when opening it, after moving the slider to the
/// slot's value); the Pick/OnSlider methods come from the user and report the slider value and
/// the picked colour to Inventory, to the skin colour members when skin is on. A slider 2 move
/// (Inventory also moves it when opening) is reported at the next Update, unless SetColor1/SetColor2
/// came in between: then the move was Inventory's own and nothing is reported.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    [SerializeField] private bool _skin;

    private Color _color1 = Color.white;
    private float _value2 = 0.5f;
    private bool _slider2Moved;

    /// <summary>
    /// The picked colour: the base colour shaded by the slider 2 value.
    /// </summary>
    public Color Color
    {
        get
        {
            if (_value2 <= 0.5f)
                return Color.Lerp(Color.black, _color1, _value2 * 2f);
            return Color.Lerp(_color1, Color.white, (_value2 - 0.5f) * 2f);
        }
    }

    public void SetColor1(Color color)
    {
        _color1 = color;
        _slider2Moved = false;
    }

    public void SetColor2(float value)
    {
        _value2 = value;
        _slider2Moved = false;
    }

    /// <summary>
    /// The user chose a base colour (a palette block): the shaded result becomes the colour.
    /// </summary>
    public void PickColor1(Color color)
    {
        SetColor1(color);
        ReportColor();
    }

    /// <summary>
    /// Slider 1 (0..1) picks the base colour's hue, at full saturation and brightness.
    /// </summary>
    public void OnSlider1(float value)
    {
        SetColor1(Hue(value));
        if (_skin)
            Inventory.Instance.SetSkinColorSlider1(value);
        else
            Inventory.Instance.SetColorSlider1(value);
        ReportColor();
    }

    /// <summary>
    /// Slider 2 (0..1) shades the base colour.
    /// </summary>
    public void OnSlider2(float value)
    {
        _value2 = value;
        _slider2Moved = true;
    }

    /// <summary>
    /// Reports a slider 2 move. The value is reported after the colour, because it is the value's
    /// setter that refreshes the preview.
    /// </summary>
    void Update()
    {
        if (!_slider2Moved)
            return;
        _slider2Moved = false;
        ReportColor();
        if (_skin)
            Inventory.Instance.SetSkinColorSlider2(_value2);
        else
            Inventory.Instance.SetColorSlider2(_value2);
    }

    private void ReportColor()
    {
        if (_skin)
            Inventory.Instance.SetSkinColor(Color);
        else
            Inventory.Instance.SetColor(Color);
    }

    private static Color Hue(float value)
    {
        var h = Mathf.Clamp(value, 0f, 1f) * 6f;
        // 1 gives red again, like 0.
        var sector = Mathf.Min(Mathf.FloorToInt(h), 5);
        var f = h - sector;
        switch (sector)
        {
            case 0:
                return new Color(1f, f, 0f);
            case 1:
                return new Color(1f - f, 1f, 0f);
            case 2:
                return new Color(0f, 1f, f);
            case 3:
                return new Color(0f, 1f - f, 1f);
            case 4:
                return new Color(f, 0f, 1f);
            default:
                return new Color(1f, 0f, 1f - f);
        }
    }
}

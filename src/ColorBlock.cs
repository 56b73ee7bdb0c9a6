using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One palette colour built by ColorBlocksBuilder. Its image shows the colour; a click selects it
/// through the builder.
/// </summary>
public class ColorBlock : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image _image;

    private ColorBlocksBuilder _builder;
    private int _index;
    private Color _color;

    public Color Color { get { return _color; } }

    public int Index { get { return _index; } }

    public void Setup(ColorBlocksBuilder builder, int index, Color color)
    {
        _builder = builder;
        _index = index;
        _color = color;
        _image.color = color;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _builder.SelectBlock(this);
    }
}

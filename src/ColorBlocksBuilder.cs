using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one clickable colour block per palette entry, in palette order, from a template under
/// a container; building again replaces the old blocks. The equipment builder sends a click to
/// Inventory.SetColor(index) and lets the colour picker set the colour; the skin builder (skin
/// blocks on) sends it to Inventory.SetSkinColor(index), which sets and saves the colour, and
/// gives the picker the new base colour.
/// </summary>
public class ColorBlocksBuilder : MonoBehaviour
{
    [SerializeField] private ColorBlock _blockTemplate;
    [SerializeField] private Transform _container;
    [SerializeField] private ColorPicker _colorPicker;
    [SerializeField] private bool _skinBlocks;

    private List<ColorBlock> _colorBlocks = new List<ColorBlock>();

    public List<ColorBlock> ColorBlocks { get { return _colorBlocks; } }

    public void Build(Color[] palette)
    {
        for (int i = 0; i < _colorBlocks.Count; i++)
            Destroy(_colorBlocks[i].gameObject);
        _colorBlocks.Clear();

        for (int i = 0; i < palette.Length; i++)
        {
            var block = Instantiate(_blockTemplate, _container);
            block.Setup(this, i, palette[i]);
            _colorBlocks.Add(block);
        }
    }

    public void SelectBlock(ColorBlock block)
    {
        if (_skinBlocks)
        {
            Inventory.Instance.SetSkinColor(block.Index);
            _colorPicker.SetColor1(block.Color);
        }
        else
        {
            Inventory.Instance.SetColor(block.Index);
            _colorPicker.PickColor1(block.Color);
        }
    }
}

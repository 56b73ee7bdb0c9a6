/*
 * Serialized data that exposes an inspector-set block color id as read-only.
 */
using UnityEngine;

[System.Serializable]
public class ColorPickerData
{
    [SerializeField]
    private int _blockColorId;

    public int BlockColorId
    {
        get
        {
            return _blockColorId;
        }
    }
}

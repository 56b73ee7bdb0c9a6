using UnityEngine;

/// <summary>
/// One equipment slot of a character model (helmet, weapons, armor, accessory). It keeps what
/// the slot shows: the item, its tint, the weapon trail, the mirroring and an attached effect
/// (crystal particles), which is instantiated as a child of the slot.
/// </summary>
public class EquipmentSlot : MonoBehaviour
{
    // Optional weapon trail object, switched by EnableTrail.
    [SerializeField] private GameObject _trail;

    private EquipmentData _equipmentData;
    private Color _color = Color.white;
    private GameObject _attachment;
    private Vector3 _baseScale = Vector3.one;

    public EquipmentData EquipmentData { get { return _equipmentData; } }

    /// <summary>
    /// Called by EquipmentBase.SetupSlots after the character is instantiated: the current scale
    /// becomes the unmirrored one and the slot starts empty.
    /// </summary>
    public void Setup()
    {
        _baseScale = transform.localScale;
        Unequip();
    }

    /// <summary>
    /// Shows item in the slot, tinted with its default colour. inFight is true on a fighter and
    /// false for the preview; the trail starts on only in a fight. Changing the item drops the
    /// previous item's attachment.
    /// </summary>
    public void Equip(EquipmentData item, bool inFight)
    {
        if (item != _equipmentData)
            RemoveAttachment();

        _equipmentData = item;
        _color = item.DefaultColor;
        EnableTrail(inFight);
    }

    public void Unequip()
    {
        _equipmentData = null;
        RemoveAttachment();
        EnableTrail(false);
    }

    public void SetColor(Color color)
    {
        _color = color;
    }

    public void EnableTrail(bool enable)
    {
        if (_trail)
            _trail.SetActive(enable);
    }

    /// <summary>
    /// Mirrors the slot on its x axis (true) or restores it (false).
    /// </summary>
    public void Invert(bool invert)
    {
        var scale = _baseScale;
        if (invert)
            scale.x = -scale.x;
        transform.localScale = scale;
    }

    /// <summary>
    /// Replaces the current attachment with a copy of prefab, placed at offset from the slot.
    /// </summary>
    public void Attach(GameObject prefab, Vector3 offset)
    {
        RemoveAttachment();
        _attachment = Instantiate(prefab, transform);
        _attachment.transform.localPosition = offset;
    }

    public void RemoveAttachment()
    {
        if (_attachment)
            Destroy(_attachment);
        _attachment = null;
    }
}

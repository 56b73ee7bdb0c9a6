using UnityEngine;

/// <summary>
/// Holds the characters shown in the UI previews, one per slot. Each slot is an anchor in the
/// preview scene; a character put in a slot becomes its child and turns on its own axis. The
/// system is optional: callers check Instance before using it.
/// </summary>
public class PreviewSystem : MonoBehaviour
{
    private static PreviewSystem _instance;

    // Slot anchors, indexed by slot number.
    [SerializeField] private Transform[] _slots;

    private EquipmentBase[] _characters;
    private Vector3[] _rotations;

    public static PreviewSystem Instance { get { return _instance; } }

    private void Awake()
    {
        _instance = this;
        _characters = new EquipmentBase[_slots.Length];
        _rotations = new Vector3[_slots.Length];
    }

    /// <summary>
    /// Puts character in the slot, replacing (and destroying) the one that was there. It starts
    /// at the anchor with no rotation.
    /// </summary>
    public void SetupCharacterSlot(EquipmentBase character, int slot)
    {
        var previous = _characters[slot];
        if (previous && previous != character)
            Destroy(previous.gameObject);

        _characters[slot] = character;
        _rotations[slot] = Vector3.zero;
        character.transform.SetParent(_slots[slot]);
        character.transform.localPosition = Vector3.zero;
        character.transform.rotation = Quaternion.Euler(_rotations[slot]);
    }

    /// <summary>
    /// Places the slot's character at offset from the slot anchor.
    /// </summary>
    public void PreviewSlotOffset(int slot, Vector3 offset)
    {
        if (!_characters[slot])
            return;
        _characters[slot].transform.localPosition = offset;
    }

    /// <summary>
    /// Adds eulerDelta (degrees) to the rotation of the slot's character.
    /// </summary>
    public void RotatePreview(int slot, Vector3 eulerDelta)
    {
        if (!_characters[slot])
            return;
        _rotations[slot] = _rotations[slot] + eulerDelta;
        _characters[slot].transform.rotation = Quaternion.Euler(_rotations[slot]);
    }

    /// <summary>
    /// Shows the slot's preview. With hideOthers the other slots are hidden; without it they keep
    /// their state.
    /// </summary>
    public void PreviewCharacter(int slot, bool hideOthers)
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            if (i == slot)
                _slots[i].gameObject.SetActive(true);
            else if (hideOthers)
                _slots[i].gameObject.SetActive(false);
        }
    }
}

using UnityEngine;

/// <summary>
/// Sits on a character prefab and gives access to its equipment slots and appearance: skin
/// colour, hair style and hair colour. The chosen hair visual is instantiated under the hair
/// anchor; with no hair style the prefab's own default hair shows.
/// </summary>
public class EquipmentBase : MonoBehaviour
{
    [SerializeField] private GameSetup.characterClass _class;

    [SerializeField] private EquipmentSlot _helmet;
    [SerializeField] private EquipmentSlot _leftWeapon;
    [SerializeField] private EquipmentSlot _rightWeapon;
    [SerializeField] private EquipmentSlot _armor;
    [SerializeField] private EquipmentSlot _accessory;

    // Parent of the hair visual; the character itself when not set.
    [SerializeField] private Transform _hairAnchor;
    // Optional hair the model has when no style is chosen.
    [SerializeField] private GameObject _defaultHair;

    private Color _skinColor = Color.white;
    private Color _hairColor = Color.white;
    private Hair _hair;
    private GameObject _hairVisual;

    public GameSetup.characterClass Class { get { return _class; } }

    public EquipmentSlot Helmet { get { return _helmet; } }
    public EquipmentSlot LeftWeapon { get { return _leftWeapon; } }
    public EquipmentSlot RightWeapon { get { return _rightWeapon; } }
    public EquipmentSlot Armor { get { return _armor; } }
    public EquipmentSlot Accessory { get { return _accessory; } }

    /// <summary>
    /// Initialises every slot the model has (LeftWeapon may be missing).
    /// </summary>
    public void SetupSlots()
    {
        if (_helmet)
            _helmet.Setup();
        if (_leftWeapon)
            _leftWeapon.Setup();
        if (_rightWeapon)
            _rightWeapon.Setup();
        if (_armor)
            _armor.Setup();
        if (_accessory)
            _accessory.Setup();
    }

    public void SetSkin(Color color)
    {
        _skinColor = color;
    }

    public void SetHairColor(Color color)
    {
        _hairColor = color;
    }

    /// <summary>
    /// Replaces the hair visual with the style's one. Null, or a style without a visual, brings
    /// back the default hair.
    /// </summary>
    public void SetHair(Hair hair)
    {
        _hair = hair;
        if (_hairVisual)
            Destroy(_hairVisual);
        _hairVisual = null;

        if (hair && hair.Visual != null && !hair.Visual.AssetEmpty)
        {
            var visual = (GameObject)hair.Visual.LoadAsset();
            _hairVisual = Instantiate(visual, _hairAnchor ? _hairAnchor : transform);
        }

        if (_defaultHair)
            _defaultHair.SetActive(!_hairVisual);
    }
}

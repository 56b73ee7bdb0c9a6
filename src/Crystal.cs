/*
 * An asset for a crystal that can be placed into a weapon. It holds the icon, display name, weapon
 * particle and hit effect resources, the abilities it grants, and two particle offsets.
 * ChestReward can award one at random, and CrystalCanvas shows its icon and name.
 */
using UnityEngine;

public class Crystal : ScriptableObject
{
    [SerializeField]
    [SquaredImage(64)]
    private Sprite _icon;

    [SerializeField]
    private string _name;

    [SerializeField]
    private ResourceAsset _weaponParticles;

    [SerializeField]
    private ResourceAsset _hitEffect;

    [SerializeField]
    private Ability[] _abilities;

    [SerializeField]
    private Vector3 _particlesOffset = new Vector3(0, 0.6f, 0);

    /// <summary>
    /// The default differs from _particlesOffset only in the sign of the vertical component: 0.6
    /// down instead of 0.6 up.
    /// </summary>
    [SerializeField]
    private Vector3 _particlesOffsetBowClass = new Vector3(0, -0.6f, 0);

    public Sprite Icon
    {
        get
        {
            return _icon;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public Ability[] Abilities
    {
        get
        {
            return _abilities;
        }
    }

    public ResourceAsset WeaponParticles
    {
        get
        {
            return _weaponParticles;
        }
    }

    public ResourceAsset HitEffect
    {
        get
        {
            return _hitEffect;
        }
    }

    public Vector3 ParticlesOffset
    {
        get
        {
            return _particlesOffset;
        }
    }

    public Vector3 ParticlesOffsetBowClass
    {
        get
        {
            return _particlesOffsetBowClass;
        }
    }
}

/*
 * Asset pairing one Hit with one HitBox so the pair can be stored and shared; code can only read
 * them.
 */
using UnityEngine;

public class HitData : ScriptableObject
{
    [SerializeField] private Hit _hit;
    [SerializeField] private HitBox _hitBox;

    public Hit Hit
    {
        get
        {
            return _hit;
        }
    }

    public HitBox HitBox
    {
        get
        {
            return _hitBox;
        }
    }
}

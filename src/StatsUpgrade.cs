using System;
using UnityEngine;

/// <summary>
/// A set of character stats. Health, Damage and Armor are flat values; Critical, LifeSteal and
/// Cooldown are fractions (0.15 is 15%). It is a class on purpose: callers change it through
/// property getters (GameData.Upgrade.AddUpgrade), and it is saved with the slot.
/// </summary>
[Serializable]
public class StatsUpgrade
{
    [SerializeField]
    private float _health;
    [SerializeField]
    private float _damage;
    [SerializeField]
    private float _armor;
    [SerializeField]
    private float _critical;
    [SerializeField]
    private float _lifeSteal;
    [SerializeField]
    private float _cooldown;

    public float Health
    {
        get
        {
            return _health;
        }
    }
    public float Damage
    {
        get
        {
            return _damage;
        }
    }
    public float Armor
    {
        get
        {
            return _armor;
        }
    }
    public float Critical
    {
        get
        {
            return _critical;
        }
    }
    public float LifeSteal
    {
        get
        {
            return _lifeSteal;
        }
    }
    public float Cooldown
    {
        get
        {
            return _cooldown;
        }
    }

    /// <summary>
    /// Adds amount to one stat. A negative amount takes it away again (SkillController.Revert).
    /// </summary>
    public void AddUpgrade(GameDatabase.stat stat, float amount)
    {
        switch (stat)
        {
            case GameDatabase.stat.Health:
                _health += amount;
                break;
            case GameDatabase.stat.Damage:
                _damage += amount;
                break;
            case GameDatabase.stat.Armor:
                _armor += amount;
                break;
            case GameDatabase.stat.Critical:
                _critical += amount;
                break;
            case GameDatabase.stat.LifeSteal:
                _lifeSteal += amount;
                break;
            case GameDatabase.stat.Cooldown:
                _cooldown += amount;
                break;
        }
    }

    /// <summary>
    /// Adds every stat of other to this set; other is left unchanged.
    /// </summary>
    public void AddUpgrade(StatsUpgrade other)
    {
        _health += other._health;
        _damage += other._damage;
        _armor += other._armor;
        _critical += other._critical;
        _lifeSteal += other._lifeSteal;
        _cooldown += other._cooldown;
    }
}

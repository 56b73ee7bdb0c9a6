/*
 * Inspector-set data for one skill: the stat it changes, a flat and a percent amount, and an
 * Ability; SkillController reads it on activate and revert.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkillActivationData : MonoBehaviour
{
    [SerializeField] private GameDatabase.stat stat;
    [SerializeField] private float flatAmount;
    [SerializeField] private float percentAmount;
    [SerializeField] private Ability ability;

    public GameDatabase.stat Stat { get { return stat; } }
    public float FlatAmount { get { return flatAmount; } }
    public float PercentAmount { get { return percentAmount; } }
    public Ability Ability { get { return ability; } }
}

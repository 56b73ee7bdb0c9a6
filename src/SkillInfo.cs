/*
 * Skill-tree node: Activate marks this skill active, unlocks its dependent skills and locks its
 * exclusive ones, with ChangeState keeping the two flags and their overlays in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SkillInfo : MonoBehaviour
{
    public GameObject lockedOverlay;
    public GameObject activatedOverlay;
    // When the skill is selected to be bought
    public GameObject selectedOverlay;
    public SkillInfo[] skillsToUnlock;
    public SkillInfo[] skillsToLock;
    public UnityEvent CallbacksOnActivation;
    public UnityEvent CallbacksOnRevert;

    [HideInInspector]
    public bool isLocked;
    [HideInInspector]
    public bool isActive;
    public int requiredSkillPoint = 10;
    [TextArea]
    public string description = "Great skill, which will make your enemies cry!! ;)";

    public void Activate()
    {
        ChangeState(false, true);

        foreach (SkillInfo s in skillsToUnlock)
        {
            if (!s.isActive)        // DO NOT UNLOCK A ACTIVE SKILL
                s.ChangeState(false, false);
        }

        // Runs after the unlocks, so a skill listed in both arrays ends locked, and an active
        // skill in skillsToLock also loses its active state.
        foreach (SkillInfo s in skillsToLock)
        {
            s.ChangeState(true, false);
        }
    }

    public void ChangeState(bool isLocked, bool isActive)
    {
        // selectedOverlay and the two event callbacks are left untouched here.
        this.isLocked = isLocked;
        this.isActive = isActive;

        if (lockedOverlay)
            lockedOverlay.SetActive(isLocked);
        if (activatedOverlay)
            activatedOverlay.SetActive(isActive);
    }
}

/*
 * Applies skill effects to saved game data: Activate adds a flat and a percent upgrade for one
 * stat, Revert adds the same upgrades with negated amounts, and the other methods forward
 * multipliers and a cooldown cap to SaveManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SkillController : MonoBehaviour
{
    public void Activate(SkillActivationData data)
    {
        // Two separate upgrades because flat and percent amounts go to different save totals,
        // Upgrade and UpgradeBoostPercent.
        StatsUpgrade flat = new StatsUpgrade();
        StatsUpgrade percent = new StatsUpgrade();

        flat.AddUpgrade(data.Stat, data.FlatAmount);
        percent.AddUpgrade(data.Stat, data.PercentAmount);

        SaveManager.Instance.GameData.Upgrade.AddUpgrade(flat);
        SaveManager.Instance.GameData.UpgradeBoostPercent.AddUpgrade(percent);
    }

    public void Revert(SkillActivationData data)
    {
        StatsUpgrade flat = new StatsUpgrade();
        StatsUpgrade percent = new StatsUpgrade();

        // Negation makes revert mirror activate: a flat amount of 5 is passed as -5.
        flat.AddUpgrade(data.Stat, -data.FlatAmount);
        percent.AddUpgrade(data.Stat, -data.PercentAmount);

        SaveManager.Instance.GameData.Upgrade.AddUpgrade(flat);
        SaveManager.Instance.GameData.UpgradeBoostPercent.AddUpgrade(percent);
    }

    public void AddExperienceMultiplier(float amount)
    {
        SaveManager.Instance.AddExperienceMultiplier(amount);
    }

    public void AddGoldMultiplier(float amount)
    {
        SaveManager.Instance.AddGoldMultiplier(amount);
    }

    public void AddGemsMultiplier(float amount)
    {
        SaveManager.Instance.AddGemsMultiplier(amount);
    }

    public void AddCooldownCap(float amount)
    {
        SaveManager.Instance.AddCooldownCap(amount);
    }
}

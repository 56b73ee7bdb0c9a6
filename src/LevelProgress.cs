using System;
using UnityEngine;

/// <summary>
/// The player's experience curve. Levels are 0-based, as SaveManager stores them (it shows them
/// one higher): level 0 starts at 0 experience and level L at BaseExperience × L^Growth, rounded.
/// LevelCap is the highest level shown to the player, so the highest stored level is LevelCap - 1.
/// </summary>
[Serializable]
public class LevelProgress
{
    public enum levelRound { Floor, Round, Ceil }

    /// <summary>
    /// Experience needed to reach level 1 (shown as level 2). Must be above 0.
    /// </summary>
    [SerializeField]
    private int _baseExperience = 100;
    /// <summary>
    /// Exponent of the curve: 1 gives the same experience for every level, above 1 each level
    /// costs more than the one before.
    /// </summary>
    [SerializeField]
    private float _growth = 1.5f;
    [SerializeField]
    private int _levelCap = 50;

    public int LevelCap
    {
        get
        {
            return _levelCap;
        }
    }

    /// <summary>
    /// Experience at which level starts. With capped, levels past the cap give the cap's value.
    /// </summary>
    public int GetExperienceByLevel(int level, bool capped)
    {
        if (capped && level > _levelCap - 1)
        {
            level = _levelCap - 1;
        }
        return (int)Math.Min(ExperienceAt(level), int.MaxValue);
    }

    /// <summary>
    /// Level for a total of experience. Floor gives the level the experience has reached; Round
    /// and Ceil move up to the next level from half way or from any progress into it. With
    /// capped, the result never passes the highest level (LevelCap - 1).
    /// </summary>
    public int GetLevelByExperience(int experience, levelRound rounding, bool capped)
    {
        int level = 0;
        if (_baseExperience > 0 && _growth > 0)
        {
            while (ExperienceAt(level + 1) <= experience)
            {
                level++;
            }

            double start = ExperienceAt(level);
            double progress = (experience - start) / (ExperienceAt(level + 1) - start);
            if (rounding == levelRound.Ceil && progress > 0 || rounding == levelRound.Round && progress >= 0.5)
            {
                level++;
            }
        }

        if (capped && level > _levelCap - 1)
        {
            level = Mathf.Max(_levelCap - 1, 0);
        }
        return level;
    }

    /// <summary>
    /// Levels gained going from previousExperience to newExperience (negative when experience was
    /// taken away).
    /// </summary>
    public int GetLevelIncrease(int previousExperience, int newExperience)
    {
        return GetLevelByExperience(newExperience, levelRound.Floor, true) - GetLevelByExperience(previousExperience, levelRound.Floor, true);
    }

    private double ExperienceAt(int level)
    {
        if (level <= 0)
        {
            return 0;
        }
        return Math.Round(_baseExperience * Math.Pow(level, _growth));
    }
}

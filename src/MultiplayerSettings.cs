/*
 * Holds multiplayer tuning values as a Unity asset and maps an XP total to entries in the rank
 * list. Each lookup scans the whole list by threshold, so the list need not be sorted. When two
 * ranks share a threshold, the earlier one wins.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MultiplayerSettings : ScriptableObject
{

    [System.Serializable]
    public class Rank
    {
        public int xp;
        public Sprite icon;
        public string description;
        public int weeklyReward;
    }

    [Tooltip("Increase every time game versions cannot play against each other (e.g. new units). Use something different for testing once released")]
    public int version = 1;

    [Tooltip("How many seconds we should wait until looking for an opponent of any rank")]
    public int waitForSameRankPlayer = 10;
    public List<Rank> ranks = new List<Rank>();

    public int winPoints;
    public int losePoints = 10;

    public int winPointsBetterOpponent;
    public int losePointsBetterOpponent = 5;

    public int winGems;
    public int winGemsBetterOpponent;

    public int abandonGameXPPenalty = 5;

    public bool debugAI;

    /// <summary>
    /// Returns the rank with the highest threshold not above multiplayerXP. If XP is below every
    /// threshold or the list is empty, it returns null. For example, with thresholds 0, 100 and 50
    /// and 70 XP, it returns the 50 entry.
    /// </summary>
    public Rank GetRankData(int multiplayerXP)
    {
        Rank bestRank = null;

        for (int i = 0; i < ranks.Count; i++)
        {
            Rank rank = ranks[i];
            if (multiplayerXP >= rank.xp)
            {
                if ((bestRank == null) || (rank.xp > bestRank.xp))
                {
                    bestRank = rank;
                }
            }
        }

        return bestRank;
    }

    public int GetRankIndex(int multiplayerXP)
    {
        Rank bestRank = null;
        // Starting at 0 means XP below every threshold, or an empty list, still reports index 0
        // even though GetRankData returns null.
        int bestRankIndex = 0;

        for (int i = 0; i < ranks.Count; i++)
        {
            Rank rank = ranks[i];
            if (multiplayerXP >= rank.xp)
            {
                if ((bestRank == null) || (rank.xp > bestRank.xp))
                {
                    bestRank = rank;
                    bestRankIndex = i;
                }
            }
        }

        return bestRankIndex;
    }

    /// <summary>
    /// Returns the rank with the lowest threshold above multiplayerXP, or null when no threshold is
    /// higher.
    /// </summary>
    public Rank GetNextRankData(int multiplayerXP)
    {
        Rank best = null;

        for(int i = 0; i < ranks.Count; i++)
        {
            Rank rank = ranks[i];
            if(multiplayerXP < rank.xp)
            {
                if((best == null) || (rank.xp < best.xp))
                {
                    best = rank;
                }
            }
        }

        return best;
    }
}

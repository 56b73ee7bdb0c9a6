/*
 * Holds the name text, score text and rect transform of one leaderboard row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
    public Text nameText;
    public Text scoreText;
    public RectTransform rectTransform;
}

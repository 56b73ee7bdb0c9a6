using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up summary on the map. SaveManager queues each level-up reward (already paid) while a match
/// runs; MapManager shows the panel on the return to the map, and closing it clears the queue.
/// </summary>
public class LevelUpPanel : MonoBehaviour
{
    [SerializeField]
    private Text _fromLevelText;
    [SerializeField]
    private Text _toLevelText;
    [SerializeField]
    private Text _goldText;
    [SerializeField]
    private Text _gemsText;
    [SerializeField]
    private Text _skillPointsText;

    private bool _hasReward;
    private int _fromLevel;
    private int _toLevel;
    private int _gold;
    private int _gems;
    private int _skillPoints;

    public bool HasReward
    {
        get
        {
            return _hasReward;
        }
    }

    /// <summary>
    /// Queues a level-up. Several level-ups before the panel is shown add up into one summary, from
    /// the first level to the last one reached. Levels are 1-based as shown to the player.
    /// </summary>
    public void AddReward(int fromLevel, int toLevel, int gold, int gems, int skillPoints)
    {
        if (!_hasReward)
        {
            _fromLevel = fromLevel;
            _gold = 0;
            _gems = 0;
            _skillPoints = 0;
        }
        _hasReward = true;
        _toLevel = toLevel;
        _gold += gold;
        _gems += gems;
        _skillPoints += skillPoints;
    }

    public void Show()
    {
        if (_fromLevelText)
        {
            _fromLevelText.text = _fromLevel.ToString();
        }
        if (_toLevelText)
        {
            _toLevelText.text = _toLevel.ToString();
        }
        if (_goldText)
        {
            _goldText.text = _gold.ToString();
        }
        if (_gemsText)
        {
            _gemsText.text = _gems.ToString();
        }
        if (_skillPointsText)
        {
            _skillPointsText.text = _skillPoints.ToString();
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The panel's close button: the summary has been seen, so the queue is cleared.
    /// </summary>
    public void Close()
    {
        _hasReward = false;
        Hide();
    }
}

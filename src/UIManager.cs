using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene's UI flow: keeps track of the open UI panels (the map ignores input while one is
/// open), the map HUD, and the ways out of a finished match (back to the map, next endless fight).
/// </summary>
public class UIManager : MonoBehaviour
{
    private static UIManager _instance;
    public static UIManager Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    private WinPanel _winPanel;

    [Header("Map HUD")]
    [SerializeField]
    private GameObject _nextStageButton;
    [SerializeField]
    private GameObject _previousStageButton;

    private List<UIPanel> _openPanels = new List<UIPanel>();

    /// <summary>
    /// True while any registered panel is open.
    /// </summary>
    public bool PanelOpen
    {
        get
        {
            return _openPanels.Count > 0;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Registers a panel opening or closing; a panel counts once however often it opens.
    /// </summary>
    public void OpenPanel(UIPanel panel, bool open)
    {
        if (open)
        {
            if (!_openPanels.Contains(panel))
            {
                _openPanels.Add(panel);
            }
        }
        else
        {
            _openPanels.Remove(panel);
        }
    }

    /// <summary>
    /// Shows the stage arrows only where there is a stage to go to.
    /// </summary>
    public void RefreshMapUI()
    {
        if (_nextStageButton)
        {
            _nextStageButton.SetActive(MapManager.Instance.NextStage != null);
        }
        if (_previousStageButton)
        {
            _previousStageButton.SetActive(MapManager.Instance.PreviousStage != null);
        }
    }

    /// <summary>
    /// Returns to the map with the post-match display (unlocks, level-up summary, offers).
    /// </summary>
    public void BackToMap()
    {
        MapManager.Instance.BackToMap(true);
    }

    /// <summary>
    /// Tears down the finished match: ends the engine's game and hides the result screen. With
    /// backToMap it then returns to the map, showing the post-match display when displayLevelUp.
    /// </summary>
    public void EndGameSetup(bool backToMap, bool displayLevelUp)
    {
        UFE.EndGame(true);
        _winPanel.gameObject.SetActive(false);
        if (backToMap)
        {
            MapManager.Instance.BackToMap(displayLevelUp);
        }
    }

    /// <summary>
    /// From an endless-mode result: true starts the next endless fight, false goes back to the map.
    /// </summary>
    public void ContinueInfinite(bool nextFight)
    {
        if (nextFight)
        {
            EndGameSetup(false, false);
            GameManager.Instance.SetupInfiniteMode(true);
        }
        else
        {
            EndGameSetup(true, true);
        }
    }

    /// <summary>
    /// Leaves a match that has no follow-up (no next level): back to the map with the post-match
    /// display.
    /// </summary>
    public void ExitGame()
    {
        _winPanel.gameObject.SetActive(false);
        MapManager.Instance.BackToMap(true);
    }
}

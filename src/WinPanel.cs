/*
 * Fills and drives the end-of-match panel. Win resets the counters, picks win or lose colours and
 * text, shows stars and mode-specific objects, counts losses for tips and stores the gold and gems
 * for a possible bonus. Each frame, Update refreshes the bonus-ad timer and button and applies a
 * successful ad result, which RewardSuccess credits once. Continue, Replay and NextLevel share one
 * guard, so only the first one pressed acts for each Win call.
 */
using UnityEngine;
using UnityEngine.UI;
using AppAdvisory.Ads;

/// <summary>
/// Manages the different configurations of the whin panel. This includes the reward ad for doubling the bonus
/// </summary>
public class WinPanel : MonoBehaviour
{

    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private NumberText _experience;
    [SerializeField]
    private NumberText _gold;
    [SerializeField]
    private NumberText _gems;
    [SerializeField]
    private Text _titleMessage;
    private Outline _titleMessageOutline;
    [SerializeField]
    private GameObject[] _stars;
    [SerializeField]
    private GameObject _levelUp;

    [Space]
    [SerializeField]
    private Color _winBackgroundColor;
    [SerializeField]
    private Color _loseBackgroundColor;
    [SerializeField]
    private string _winMessage;
    [SerializeField]
    private Color _winMessageColor;
    [SerializeField]
    private Color _winMessageOutlineColor;
    [SerializeField]
    private string _loseMessage;
    [SerializeField]
    private Color _loseMessageColor;
    [SerializeField]
    private Color _loseMessageOutlineColor;

    [SerializeField]
    private CanvasGroup _rewardButton;

    [Space]
    [Header("Crystals")]
    [SerializeField]
    private GameObject _crystalPanel;
    [SerializeField]
    private Image _crystalIcon;
    [SerializeField]
    private Text _crystalText;

    [Space]
    [Header("Tips")]
    [SerializeField]
    GameObject _tipContainer;
    [SerializeField]
    private Text _tipText;
    /// <summary>
    /// Losses since the last win or the last tip shown; kept across Win calls.
    /// </summary>
    int _loses;

    [Space]
    [SerializeField]
    private GameObject[] _displayWin;
    [SerializeField]
    private GameObject[] _hideInLastLevel;
    [SerializeField]
    private GameObject[] _hideInInfinite;
    [SerializeField]
    private GameObject[] _showInInfinite;


    #region Reward timer
    [SerializeField]
    private GameObject _rewardTimerContainer;
    [SerializeField]
    private Text _rewardTimer;
    #endregion

    private MapPoint.MapPointInfo.levelType _gameMode;

    /// <summary>
    /// Amounts from the last Win call, added again by RewardSuccess and then zeroed so a second
    /// success adds nothing.
    /// </summary>
    private int _lastGoldReward;
    private int _lastGemsReward;

    private int _starsWon;


    /// <summary>
    /// Set by the first of Continue, Replay or NextLevel and cleared by Win, so one result screen
    /// acts on one choice.
    /// </summary>
    private bool _optionChosen;


    void Awake()
    {
        _titleMessageOutline = _titleMessage.GetComponent<Outline>();    
    }

    public void Win(bool win, int experience, int gold, int gems, int stars, bool levelUp, MapPoint.MapPointInfo.levelType gameMode)
    {
        _optionChosen = false;
        _lastGemsReward = gems;
        _lastGoldReward = gold;
        _gameMode = gameMode;
        gameObject.SetActive(true);

        _experience.ResetValue();
        _gold.ResetValue();
        _gems.ResetValue();

        _experience.SetValue(experience);
        _gold.SetValue(gold);
        _gems.SetValue(gems);
       
        // Every last-level object is turned back on first, so the check further down hides them
        // only for this call and a previous final level cannot leave them hidden.
        for (int i = 0; i < _hideInLastLevel.Length; i++)
        {
            _hideInLastLevel[i].SetActive(true);
        }


        // Multiplayer counts as infinite here for visibility and the last-level check, though
        // Continue only treats Infinite specially.
        bool inInfinite = _gameMode == MapPoint.MapPointInfo.levelType.Infinite || 
                           _gameMode == MapPoint.MapPointInfo.levelType.Multiplayer;
        for (int i = 0; i < _hideInInfinite.Length; i++)
        {
            _hideInInfinite[i].SetActive(!inInfinite);
        }

        for (int i = 0; i < _showInInfinite.Length; i++)
        {
            _showInInfinite[i].SetActive(inInfinite);
        }

        if (win)
        {
            _backgroundImage.color = _winBackgroundColor;
            _titleMessage.text = _winMessage;
            _titleMessage.color = _winMessageColor;
            _titleMessageOutline.effectColor = _winMessageOutlineColor;
        } else
        {
            _backgroundImage.color = _loseBackgroundColor;
            _titleMessage.text = _loseMessage;
            _titleMessage.color = _loseMessageColor;
            _titleMessageOutline.effectColor = _loseMessageOutlineColor;
        }


        // The current level counts as last when its id reaches the final database index; with 10
        // levels, ids 9 and up hide these objects.
        if (GameManager.Instance.CurrentLevel.LevelId >= GameManager.Instance.GameSetup.Database.Levels.Length-1 && !inInfinite)
        {
            for (int i = 0; i < _hideInLastLevel.Length; i++)
            {
                _hideInLastLevel[i].SetActive(false);
            }
        }

        _starsWon = stars;
        // Stars below the won count are shown: with stars 2 and three star objects, the first two
        // are active and the third is hidden.
        for (int i = 0; i < _stars.Length; i++)
        {
            bool won = false;
            if (stars > i)
            {
                won = true;
            }
            _stars[i].SetActive(won);
        }

        for (int i = 0; i < _displayWin.Length; i++)
        {
            _displayWin[i].SetActive(win);
        }
        _levelUp.SetActive(levelUp);


       


        // Sets the bonus button from the timer alone; Update runs the full check, including ad
        // availability, on following frames.
        if (GameManager.Instance.VideoDoubleRewardTimeLeft == 0)
        {
            _rewardButton.interactable = true;
            _rewardButton.blocksRaycasts = true;
            _rewardButton.alpha = 1;
        } else
        {
            _rewardButton.interactable = false;
            _rewardButton.blocksRaycasts = false;
            _rewardButton.alpha = 0.5f;
        }

        // Only losses in a row count: with TipLoses 3, the third straight loss shows a random tip
        // and restarts the count, and any win clears it.
        if (!win)
        {
            _loses++;
            if (_loses >= GameManager.Instance.GameSetup.TipLoses)
            {
                _loses = 0;
                // Random.Range with int bounds excludes the upper one, so any tip index can be
                // picked.
                _tipText.text = GameManager.Instance.GameSetup.Tips[Random.Range(0, GameManager.Instance.GameSetup.Tips.Length)];
                _tipContainer.SetActive(true);
            } else
            {
                _tipContainer.SetActive(false);
            }
        } else
        {
            _loses = 0;
            _tipContainer.SetActive(false);
        }
       
        // Any crystal panel from a previous result is hidden, so DisplayCrystalReward must be
        // called after Win to show one.
        CloseCrystal();
    }

    public void DisplayCrystalReward(Crystal crystal)
    {
        // With no crystal, nothing is shown.
        if (!crystal)
            return;
        
        _crystalPanel.SetActive(true);
        if (_crystalIcon)
        {
            _crystalIcon.sprite = crystal.Icon;
        }

        if (_crystalText)
        {
            _crystalText.text = "You got " + crystal.Name + "!!";
        }
    }

    public void CloseCrystal()
    {
        _crystalPanel.SetActive(false);
    }

    public void Continue()
    {
        if (_optionChosen)
            return;
        _optionChosen = true;

        // Infinite mode continues the run; every other mode, multiplayer included, goes through
        // the end-of-game setup.
        if (_gameMode == MapPoint.MapPointInfo.levelType.Infinite)
        {
            UIManager.Instance.ContinueInfinite(true);
        }
        else
        {
            UIManager.Instance.EndGameSetup(true, true);
        }
    }

    public void Replay()
    {
        if (_optionChosen)
            return;
        _optionChosen = true;

        GameManager.Instance.RestartGame();
    }

    public void NextLevel()
    {
        if (_optionChosen)
            return;
        _optionChosen = true;
        //go to next level
        UIManager.Instance.EndGameSetup(false, false);
        // When no next level can be selected, the game is exited instead.
        if (!MapManager.Instance.SelectNextLevel())
        {
            UIManager.Instance.ExitGame();
        }
    }


    void Update()
    {
        if (_rewardTimer)
        {
            // The timer shows minutes unpadded and seconds to two digits: 125.7 seconds left gives
            // 2 and 5, displayed as 2:05.
            float time = (float)GameManager.Instance.VideoDoubleRewardTimeLeft;
            int minutes = Mathf.FloorToInt(time / 60F);
            int seconds = Mathf.FloorToInt(time - minutes * 60);
            string text = string.Format("{0:0}:{1:00}", minutes, seconds);
            _rewardTimer.text = text;
        }

        if (GameManager.Instance.VideoDoubleRewardTimeLeft == 0 && GameManager.Instance.AdsAvailable())
        {
            _rewardButton.interactable = true;
            _rewardButton.blocksRaycasts = true;
            _rewardButton.alpha = 1;
            if (_rewardTimerContainer)
            {
                _rewardTimerContainer.SetActive(false);
            }
        } else
        {
            _rewardButton.interactable = false;
            _rewardButton.blocksRaycasts = false;
            _rewardButton.alpha = 0.5f;
            if (_rewardTimerContainer)
            {
                _rewardTimerContainer.SetActive(true);
            }
        }


        // The ad callback only records its result; the reward is applied here, and the state goes
        // back to None so it is credited once.
        if (_adRewardState == adRewardState.Success)
        {
            _adRewardState = adRewardState.None;
            RewardSuccess();
        } else if (_adRewardState == adRewardState.Completed)
        {
            _adRewardState = adRewardState.None;
        }
    }

    /// <summary>
    /// Displays the reward ad
    /// </summary>
    public void DisplayRewardAd()
    {
        // Nothing happens when no rewarded video is ready; music is stopped only when one will
        // show.
        if (AdsManager.instance.IsReadyRewardedVideo())
        {
            UFE.StopMusic();
            AdsManager.instance.ShowRewardedVideo(AdRewardComplete);
        }
    }

    public enum adRewardState
    {
        None, Showing, Completed, Success
    }

    adRewardState _adRewardState;

    private void AdRewardComplete(bool success)
    {
        // Completed is set first and overridden on success, so a failed ad ends as Completed,
        // which Update clears without any reward.
        _adRewardState = adRewardState.Completed;
        if (success)
        {
            _adRewardState = adRewardState.Success;
        }
    }
    /// <summary>
    /// Plays a star sound
    /// </summary>
    public void StarSound()
    {
        // Plays at most one sound per star won in the last Win call; further calls are ignored.
        if (_starsWon <= 0)
            return;

        _starsWon--;
        GameManager.Instance.GameSetup.StarSound.Play();
    }

    /// <summary>
    /// Sets the reward
    /// </summary>
    private void RewardSuccess()
    {
        SaveManager.Instance.GameData.Gold += _lastGoldReward;
        SaveManager.Instance.GameData.Gems += _lastGemsReward;

        _gold.AddValue(_lastGoldReward);
        _gems.AddValue(_lastGemsReward);

        _gold.StartCounter();

        // The button is greyed out here at once; from the next frame Update sets it from the
        // double-reward timer again.
        _rewardButton.interactable = false;
        _rewardButton.blocksRaycasts = false;
        _rewardButton.alpha = 0.5f;

        SaveManager.Instance.GameData.LastDoubleRewardAd = System.DateTime.Now;
        SaveManager.Instance.Save(false);

        print("Adding Bonus Reward. Gold: " + _lastGoldReward + ", Gems: " + _lastGemsReward);
        _lastGemsReward = 0;
        _lastGoldReward = 0;

    }


}

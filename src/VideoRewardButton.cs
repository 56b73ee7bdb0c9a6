using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component is attached to the button that shows the ad
/// It also displays the timer for the next reward
/// and disables the button while the reward is not available
/// </summary>
public class VideoRewardButton : MonoBehaviour
{

    [SerializeField]
    private Text _counter;

    [SerializeField]
    private Text _rewardAmount;

    private Button _button;

    private string _text;

    private int _previousSec;

    [SerializeField]
    private GameObject _counterContainer;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    void Start()
    {
        if (_rewardAmount)
        {
            _rewardAmount.text = GameManager.Instance.GameSetup.VideoRewardAmount.Cost.ToString();
        }
    }

    //sets the counter to the timer on the game manager and update the button
    void Update()
    {
        if (_counter)
        {
            float time = (float)GameManager.Instance.VideoRewardTimeLeft;
          
            // Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as "02:05".
            int minutes = Mathf.FloorToInt(time / 60F);
            int seconds = Mathf.FloorToInt(time - minutes * 60);


            // The text is rebuilt only when the seconds value changes, not every frame.
            if (_previousSec != seconds)
            {
                if (minutes < 10 && seconds < 10)
                {
                    _text = "0" + minutes + ":0" + seconds;
                } else if (minutes < 10)
                {
                    _text = "0" + minutes + ":" + seconds;
                } else if (seconds < 10)
                {
                    _text = minutes + ":0" + seconds;
                } else
                {
                    _text = minutes + ":" + seconds;
                }
				
                _counter.text = _text;
                _previousSec = seconds;
            }
        }
        // The button is enabled only when the cooldown is exactly zero and ads can be shown.
        if (GameManager.Instance.VideoRewardTimeLeft == 0 && GameManager.Instance.AdsAvailable())
        {
            _button.interactable = true;
            if (_counterContainer)
            {
                _counterContainer.SetActive(false);
            }
        } else
        {
            _button.interactable = false;
            if (_counterContainer)
            {
                _counterContainer.SetActive(true);
            }
        }
    }

    public void WatchAd()
    {
        GameManager.Instance.DisplayRewardAd();
    }
}

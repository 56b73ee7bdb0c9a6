/*
 * Displays one boost choice, read from the game setup's BoostOptions entry at Id, and lets the
 * player take it either by paying its price or by watching a rewarded video. Setup must run first,
 * because both paths end in the owning BoostPanel's SelectOption, which applies the boost.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostOption : MonoBehaviour
{
    private BoostPanel _boostPanel;
    [SerializeField]
    private int _id;
    public int Id
    {
        get
        {
            return _id;
        }
    }
    [SerializeField]
    private Text _boostAmountText;
    [SerializeField]
    private Text _boostPrice;
    private static bool _selected;

    private bool _adSuccess;


    public void Setup(BoostPanel boostPanel)
    {
        _boostPanel = boostPanel;

        GameSetup.BoostOption boostOption = GameManager.Instance.GameSetup.BoostOptions[this.Id];

        if (_boostAmountText)
        {
            // A BoostAmount of 0.25 shows as "+25%".
            _boostAmountText.text = "+" + boostOption.BoostAmount * 100 + "%";
        }

        if (_boostPrice)
        {
            _boostPrice.text = boostOption.Price.Cost.ToString();
        }
    }

    private void OnEnable()
    {
        _selected = false;
    }
    public void Select()
    {
        _selected = true;
        GameSetup.BoostOption boostOption = GameManager.Instance.GameSetup.BoostOptions[this.Id];

        // When CanBuy fails, nothing is charged and the panel is not told.
        if (SaveManager.Instance.CanBuy(boostOption.Price))
        {
            SaveManager.Instance.Buy(boostOption.Price);
            _boostPanel.SelectOption(this);
        }
    }

    public void SelectAds()
    {
        if (AppAdvisory.Ads.AdsManager.instance.IsReadyRewardedVideo())
        {
            _selected = true;
            AppAdvisory.Ads.AdsManager.instance.ShowRewardedVideo(AdRewardComplete);
        }
    }

    /// <summary>
    /// Only records success; Update applies the boost on a later frame.
    /// </summary>
    void AdRewardComplete(bool success)
    {
        if (success)
        {
            _adSuccess = true;
        }
    }

    private void Update()
    {
        if (_adSuccess)
        {
            // Cleared before SelectOption, so one ad success applies the boost once.
            _adSuccess = false;
            _boostPanel.SelectOption(this);
        }
    }
}

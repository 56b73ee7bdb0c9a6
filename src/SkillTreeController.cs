/*
 * Drives a skill tree UI whose child SkillInfo components are loaded from and saved to
 * SaveManager's SkillsStateArray as (locked, active) pairs. Selecting a skill shows its
 * description and price and decides whether the buy and revert buttons appear. Buying spends skill
 * points, runs the skill's activation callbacks and saves. Reverting goes through a rewarded
 * video: the ad callback only sets _adRewardState, and Update runs RewardSuccess on a later frame,
 * which changes the states of the skill and its linked skills, refunds the points and saves. The
 * tree is shown and hidden through its CanvasGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeController : MonoBehaviour
{
    /// <summary>
    /// The first controller to start keeps this; later ones do not replace it.
    /// </summary>
    public static SkillTreeController instance;
    public Text skillPointCountText;

    //Skill popup info
    public Text skillDescriptionText;
    public Text skillPriceText;
    public string skillPricePrefix = "Price:";
    public GameObject buyButton;
    public GameObject revertButton;
    public GameObject rewardedAdWindow;

    //Audios
    public GameSetup.AudioAsset boughtSound;
    public GameSetup.AudioAsset revertSound;
    public GameSetup.AudioAsset lowPointsSound;

    public CanvasGroup lowPointsWarning;
    public float warningVisibleTime = 2;
    public float warningFadeTime = 1;
    private Coroutine warningFadeCoroutine;

    //Object references
    private SkillInfo[] skillInfos;
    private SkillInfo currentSkillInfo;
    private CanvasGroup skillTree;
    private GameObject lastSelectedOverlay;

    private adRewardState _adRewardState;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        skillTree = GetComponent<CanvasGroup>();

        // Hierarchy order sets each skill's row in the saved array, so reordering children changes
        // which saved state each skill gets.
        skillInfos = GetComponentsInChildren<SkillInfo>();

        CheckSkillsState();
    }

    public SkillInfo[] GetActiveSkills()
    {
        List<SkillInfo> skills = new List<SkillInfo>();

        for (int i = 0; i < skillInfos.Length; i++)
        {
            if (skillInfos[i].isActive)
            {
                skills.Add(skillInfos[i]);
            }
        }

        return skills.ToArray();
    }

    public void RefreshUI()
    {
        skillPointCountText.text = "技能点: " + SaveManager.Instance.GameData.SkillPoints.ToString();
    }

    public void CheckSkillsState()
    {
        // Length counts every element, so Length / 2 is the row count of the [n, 2] array. Five
        // saved rows give Length 10, which restores skills 0–4.
        bool[,] skillsStateArray = SaveManager.Instance.GameData.SkillsStateArray;

        int lastActiveSkill = 0;

        for (int i = 0; i < skillInfos.Length; i++)
        {
            if (skillsStateArray.Length / 2 > i)
            {
                skillInfos[i].ChangeState(skillsStateArray[i, 0], skillsStateArray[i, 1]);
                // The highest-index active skill is shown first; with none active, skill 0 is
                // shown.
                if (skillsStateArray[i, 1])
                    lastActiveSkill = i;
            }
            else
            {
                // A skill with no saved row gets the (true, false) pair that SaveSkillsData writes
                // for a locked, inactive skill.
                skillInfos[i].ChangeState(true, false);
            }
        }

        ShowSkillDescription(skillInfos[lastActiveSkill]);

        RefreshUI();
    }

    public void OpenSkillTree()
    {
        skillTree.interactable = true;
        skillTree.blocksRaycasts = true;
        skillTree.alpha = 1;
    }

    public void CloseSkillTree()
    {
        skillTree.interactable = false;
        skillTree.blocksRaycasts = false;
        skillTree.alpha = 0;

        CloseRewardedAdWindow();
    }

    public void ShowSkillDescription(UnityEngine.Object skill)
    {
        currentSkillInfo = (SkillInfo)skill;
        skillDescriptionText.text = currentSkillInfo.description;
        skillPriceText.text = skillPricePrefix + " " + currentSkillInfo.requiredSkillPoint;

        // Keeps only one selection overlay visible.
        if (lastSelectedOverlay)
        {
            lastSelectedOverlay.SetActive(false);
        }
        currentSkillInfo.selectedOverlay.SetActive(true);
        lastSelectedOverlay = currentSkillInfo.selectedOverlay;

        if (currentSkillInfo.isActive || currentSkillInfo.isLocked)
        {
            buyButton.SetActive(false);
        }
        else
        {
            buyButton.SetActive(true);
        }

        bool canRevert = false;
        // An active skill can be reverted only when none of its skillsToUnlock is active; the
        // first active one sets false and stops the loop. An empty list allows the revert through
        // the check after the loop.
        if (currentSkillInfo.isActive)
        {
            foreach (var unlockSkill in currentSkillInfo.skillsToUnlock)
            {
                if (!unlockSkill.isActive)
                {
                    canRevert = true;
                }
                else
                {
                    canRevert = false;
                    break;
                }
            }

            canRevert = canRevert || currentSkillInfo.skillsToUnlock.Length == 0;
        }

        // The revert button also needs a rewarded video ready at this moment.
        if (canRevert && AppAdvisory.Ads.AdsManager.instance.IsReadyRewardedVideo())
        {
            revertButton.SetActive(true);
        }
        else
        {
            revertButton.SetActive(false);
        }
    }

    public void BuySkill()
    {
        if (SaveManager.Instance.GameData.SkillPoints < currentSkillInfo.requiredSkillPoint)
        {
            lowPointsWarning.alpha = 1;
            lowPointsWarning.blocksRaycasts = true;

            // Stops an earlier fade so that two coroutines do not lower alpha together.
            if (warningFadeCoroutine != null)
            {
                StopCoroutine(warningFadeCoroutine);
            }
            warningFadeCoroutine = StartCoroutine(FadeOutWarning());

            lowPointsSound.Play();
        }
        else
        {
            // Points are deducted before the callbacks and activation run, and the new state is
            // saved afterward.
            SaveManager.Instance.GameData.SkillPoints -= currentSkillInfo.requiredSkillPoint;
            boughtSound.Play();

            currentSkillInfo.CallbacksOnActivation.Invoke();
            currentSkillInfo.Activate();

            buyButton.SetActive(false);
            // Shown only if an ad is ready now; selecting the skill again re-checks.
            if (AppAdvisory.Ads.AdsManager.instance.IsReadyRewardedVideo())
            {
                revertButton.SetActive(true);
            }

            SaveSkillsData();
            RefreshUI();
        }
    }

    private void SaveSkillsData()
    {
        // Row i matches skillInfos[i], with column 0 locked and column 1 active, which is the
        // layout CheckSkillsState reads.
        bool[,] skillsStateArray = new bool[skillInfos.Length, 2];

        for (int i = 0; i < skillInfos.Length; i++)
        {
            skillsStateArray[i, 0] = skillInfos[i].isLocked;
            skillsStateArray[i, 1] = skillInfos[i].isActive;
        }

        SaveManager.Instance.GameData.SkillsStateArray = skillsStateArray;

        SaveManager.Instance.Save();
    }

    public void RevertSkill()
    {
        // Only opens the ad window; the revert itself waits for a successful rewarded video.
        rewardedAdWindow.SetActive(true);
    }

    public void CloseRewardedAdWindow()
    {
        rewardedAdWindow.SetActive(false);
    }

    public void ShowRewardedAd()
    {
        if (AppAdvisory.Ads.AdsManager.instance.IsReadyRewardedVideo())
        {
            UFE.StopMusic();
            AppAdvisory.Ads.AdsManager.instance.ShowRewardedVideo(AdRewardComplete);
            _adRewardState = adRewardState.Showing;
        }
    }

    private void AdRewardComplete(bool success)
    {
        // Completed is set first and overwritten on success, so a failed view still leaves a state
        // that Update clears.
        _adRewardState = adRewardState.Completed;
        if (success)
        {
            _adRewardState = adRewardState.Success;
        }
    }

    /// <summary>
    /// Undoes a purchase: it refunds the full requiredSkillPoint, runs the revert callbacks and
    /// saves the new states.
    /// </summary>
    void RewardSuccess()
    {
        CloseRewardedAdWindow();
        revertButton.SetActive(false);
        buyButton.SetActive(true);

        //Close active skill and lock all skills to unlock
        currentSkillInfo.ChangeState(false, false);
        foreach (var skill in currentSkillInfo.skillsToUnlock)
        {
            skill.ChangeState(true, false);
        }

        //Unlock all skills that were locked
        foreach (var skill in currentSkillInfo.skillsToLock)
        {
            skill.ChangeState(false, false);
        }

        SaveManager.Instance.GameData.SkillPoints += currentSkillInfo.requiredSkillPoint;
        revertSound.Play();

        currentSkillInfo.CallbacksOnRevert.Invoke();
        SaveSkillsData();
        RefreshUI();
    }

    private IEnumerator FadeOutWarning()
    {
        lowPointsWarning.alpha = 1;
        yield return new WaitForSeconds(warningVisibleTime);
        while (lowPointsWarning.alpha > 0)
        {
            // With warningFadeTime 1, alpha falls by about one per second of scaled time, so the
            // fade takes about a second.
            lowPointsWarning.alpha -= Time.deltaTime / warningFadeTime;

            yield return new WaitForEndOfFrame();
        }

        // Turned off only after the fade, so the hidden warning no longer catches clicks.
        lowPointsWarning.blocksRaycasts = false;
    }

    private void Update()
    {
        // Success runs RewardSuccess once; Completed is simply cleared, and Showing waits for the
        // callback.
        if (_adRewardState == adRewardState.Success)
        {
            _adRewardState = adRewardState.None;
            RewardSuccess();
        }
        else if (_adRewardState == adRewardState.Completed)
        {
            _adRewardState = adRewardState.None;
        }
    }

    public enum adRewardState
    {
        None = 0,
        Showing = 1,
        Completed = 2,
        Success = 3
    }
}

/*
 * A UI window for placing crystals into weapons. The main panel shows how many of each of four
 * crystal kinds the player owns. Choosing a crystal switches to the weapon panel, which lists the
 * weapons the player has unlocked for their class, sorted by rank. There the chosen crystal can be
 * added to the selected weapon for the cost of one crystal. Removing a crystal goes through a
 * rewarded ad: the ad callback only sets a flag, and Update then puts the crystal back in stock,
 * clears the weapon's slot and saves.
 */
using System.Collections;
using System.Collections.Generic;
using AppAdvisory.Ads;
using UnityEngine;
using UnityEngine.UI;
using static GameSetup;

public class CrystalCanvas : MonoBehaviour
{
    /// <summary>
    /// Only the first CrystalCanvas to run Start sets this. Later instances leave it pointing at
    /// the first one.
    /// </summary>
    public static CrystalCanvas instance;

    private CanvasGroup canvasGroup;

    private Crystal chosenCrystal;

    public Text windowTitle;
    public Image titleCrystalIcon;

    public GameObject mainPanel;
    public GameObject weaponPanel;

    public GameObject rewardedAdWindow;

    public CanvasGroup lowCrystalsWarning;
    public Text warningText;
    public float warningVisibleTime = 2f;
    public float warningFadeTime = 1f;
    private Coroutine warningFadeCoroutine;

    [Header("Main Panel")]
    public Button fireCrystalButton;
    public Button iceCrystalButton;
    public Button poisonCrystalButton;
    public Button lightCrystalButton;
    
    public Text fireCrystalAmount;
    public Text iceCrystalAmount;
    public Text poisonCrystalAmount;
    public Text lightCrystalAmount;

    [Header("Weapon Panel")]
    public Button addCrystalButton;
    public Button removeCrystalButton;
    public GameObject crystalContainer;
    public Image crystalIcon;
    public Transform weaponsContainer;
    public InventoryUIItem itemTemplate;
    private EquipmentData selectedWeapon;
    private List<InventoryUIItem> weapons = new List<InventoryUIItem>();

    public EquipmentStatsDisplayer equipmentStats;

    [Header("Sounds")]
    public AudioAsset lowCrystalsSound;
    public AudioAsset chooseCrystalSound;
    public AudioAsset chooseWeaponSound;
    public AudioAsset addCrystalSound;
    public AudioAsset removeCrystalSound;
    public AudioAsset openWindowSound;
    public AudioAsset closeWindowSound;
    /// <summary>
    /// Passes a successful ad result from AdRewardComplete to Update, so the removal runs in the
    /// next Update instead of inside the ad callback.
    /// </summary>
    private bool _adsSuccess = false;

    private UIPanel _uiPanel;

    void Awake()
    {
        _uiPanel = GetComponent<UIPanel>();
    }

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        canvasGroup = GetComponent<CanvasGroup>();
        RefreshMainPanel();
        SpawnWeapons();
    }

    public void RefreshMainPanel()
    {
        fireCrystalAmount.text = SaveManager.Instance.GameData.fireCrystalAmount.ToString();
        iceCrystalAmount.text = SaveManager.Instance.GameData.iceCrystalAmount.ToString();
        poisonCrystalAmount.text = SaveManager.Instance.GameData.poisonCrystalAmount.ToString();
        lightCrystalAmount.text = SaveManager.Instance.GameData.lightCrystalAmount.ToString();
    }

    private void RefreshTitle()
    {
        if (chosenCrystal == null)
        {
            windowTitle.text = "水晶";
            titleCrystalIcon.gameObject.SetActive(false);
        }
        else
        {
            windowTitle.text = SaveManager.Instance.GameData.GetCrystalAmount(chosenCrystal).ToString() + " " + chosenCrystal.Name;
            titleCrystalIcon.sprite = chosenCrystal.Icon;
            titleCrystalIcon.gameObject.SetActive(true);
        }
    }

    private void SpawnWeapons()
    {
        // From here on, every SaveManager save refreshes the selected weapon's crystal display and
        // every weapon item.
        SaveManager.Instance.OnSave += RefreshWeapons;

        var itemList = new List<EquipmentData>(GameManager.Instance.GameSetup.Database.Equipments);
        // Sorting by rank gives the list its display order. It also decides which unlocked weapon
        // is preselected below.
        itemList.Sort((EquipmentData item1, EquipmentData item2) => item1.Rank.CompareTo(item2.Rank));
        var toggleGroup = weaponsContainer.GetComponentInChildren<ToggleGroup>();
        for (int i = 0; i < itemList.Count; i++)
        {
            var item = itemList[i];
            // Class is a flag mask. The item must contain every bit of the player's class to be
            // listed.
            if ((item.Class & SaveManager.Instance.GameData.Class) != SaveManager.Instance.GameData.Class)
                continue;

            if (item.Type != EquipmentData.type.Weapon)
                continue;

            // Weapons whose own Crystal field is already set are left out of the list.
            if (item.Crystal)
                continue;

            // Locked weapons still get an item, but it is hidden. The first unlocked weapon in
            // rank order is switched on and selected. If none is unlocked, selectedWeapon stays
            // null.
            var uiItem = Instantiate(itemTemplate, weaponsContainer);
            uiItem.crystalCanvas = this;
            uiItem.Setup(null, item);
            uiItem.Toggle.group = toggleGroup;
            uiItem.Toggle.isOn = false;
            weapons.Add(uiItem);

            if (!SaveManager.Instance.GameData.EquipmentUnlocked(item))
            {
                uiItem.gameObject.SetActive(false);
            }
            else if (selectedWeapon == null)
            {
                uiItem.Toggle.isOn = true;
                SelectWeapon(uiItem);
            }
        }
    }

    private void RefreshWeapons()
    {
        RefreshSelectedWeapon();
        for (int i = 0; i < weapons.Count; i++)
        {
            weapons[i].Refresh();
        }
    }

    public void SelectWeapon(InventoryUIItem item)
    {
        selectedWeapon = item.Equipment;
        equipmentStats.Show(selectedWeapon, SaveManager.Instance.GameData.GetEquipmetLevel(selectedWeapon));
        RefreshSelectedWeapon();
        // The sound only plays while the weapon panel is visible, so the preselection made during
        // SpawnWeapons is normally silent.
        if (weaponPanel.activeSelf)
        {
            chooseWeaponSound.Play();
        }
    }

    private void RefreshSelectedWeapon()
    {
        var crystal = SaveManager.Instance.GameData.GetEquipmentCrystal(selectedWeapon);
        if (crystal == null)
        {
            crystalContainer.SetActive(false);
            removeCrystalButton.gameObject.SetActive(false);
            addCrystalButton.gameObject.SetActive(true);
        }
        else
        {
            crystalContainer.SetActive(true);
            crystalIcon.sprite = crystal.Icon;
            // The remove button is shown only while a rewarded video is ready, because removal
            // only happens after an ad succeeds.
            removeCrystalButton.gameObject.SetActive(AdsManager.instance.IsReadyRewardedVideo());
            addCrystalButton.gameObject.SetActive(false);
        }
    }

    public void ChooseCrystal(UnityEngine.Object crystal)
    {
        // The cast to Crystal throws an exception if any other kind of object is passed in.
        chosenCrystal = (Crystal)crystal;
        RefreshTitle();
        ShowWeaponPanel();
        chooseCrystalSound.Play();
    }

    public void AddCrystal()
    {
        // With a stock of zero or less, nothing is placed. Instead the warning is shown and its
        // fade is restarted.
        if (SaveManager.Instance.GameData.GetCrystalAmount(chosenCrystal) <= 0)
        {
            warningText.text = "你已经把所有 " + chosenCrystal.Name + " 用光了!!";
            lowCrystalsWarning.alpha = 1;
            lowCrystalsWarning.blocksRaycasts = true;
            // Stopping the previous fade first keeps two coroutines from lowering the alpha at the
            // same time.
            if (warningFadeCoroutine != null)
            {
                StopCoroutine(warningFadeCoroutine);
            }
            warningFadeCoroutine = StartCoroutine(FadeOutWarning());
            lowCrystalsSound.Play();
        }
        else
        {
            // Places the crystal, takes one from stock, and saves before refreshing the title, the
            // weapon list and the stats, so they show the new counts.
            SaveManager.Instance.GameData.SetCrystalEquipment(selectedWeapon, chosenCrystal);
            SaveManager.Instance.GameData.ChangeCrystalAmount(chosenCrystal, -1);
            SaveManager.Instance.Save(false);

            RefreshTitle();
            RefreshWeapons();
            equipmentStats.Refresh();
            addCrystalSound.Play();
        }
    }

    public void OpenRewardedAdWindow()
    {
        rewardedAdWindow.SetActive(true);
        openWindowSound.Play();
    }

    public void CloseRewardedAdWindow()
    {
        rewardedAdWindow.SetActive(false);
        closeWindowSound.Play();
    }

    public void ShowRewardedAd()
    {
        // Does nothing when no video is ready. Music is stopped before the ad plays.
        if (AdsManager.instance.IsReadyRewardedVideo())
        {
            UFE.StopMusic();
            AdsManager.instance.ShowRewardedVideo(AdRewardComplete);
        }
    }

    void AdRewardComplete(bool success)
    {
        if (success)
        {
            _adsSuccess = true;
        }
    }

    /// <summary>
    /// Every time the canvas opens, it returns to the main panel with no crystal chosen.
    /// </summary>
    public void ShowCanvas()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1;
        _uiPanel.Open(true);

        ShowMainPanel();
    }

    public void HideCanvas()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
        closeWindowSound.Play();
        _uiPanel.Open(false);
    }

    public void ShowMainPanel()
    {
        chosenCrystal = null;
        RefreshTitle();
        RefreshMainPanel();
        weaponPanel.SetActive(false);
        mainPanel.SetActive(true);
        openWindowSound.Play();
    }

    public void ShowWeaponPanel()
    {
        mainPanel.SetActive(false);
        weaponPanel.SetActive(true);
    }

    /// <summary>
    /// Keeps the warning fully visible for warningVisibleTime seconds, then lowers the alpha by
    /// deltaTime / warningFadeTime each frame. With a fade time of 1 it takes about one second.
    /// Raycasts stay blocked until the alpha reaches zero.
    /// </summary>
    IEnumerator FadeOutWarning()
    {
        lowCrystalsWarning.alpha = 1;
        yield return new WaitForSeconds(warningVisibleTime);
        while (lowCrystalsWarning.alpha > 0)
        {
            lowCrystalsWarning.alpha -= Time.deltaTime / warningFadeTime;
            yield return new WaitForEndOfFrame();
        }
        lowCrystalsWarning.blocksRaycasts = false;
    }

    void Update()
    {
        if (_adsSuccess)
        {
            _adsSuccess = false;
            print("Ad reward success. Removing crystal...");
            CloseRewardedAdWindow();

            // The crystal currently in the weapon is returned to stock before the slot is cleared.
            // Reversing these two calls would read the slot after it had already been emptied.
            SaveManager.Instance.GameData.ChangeCrystalAmount(SaveManager.Instance.GameData.GetEquipmentCrystal(selectedWeapon), 1);
            SaveManager.Instance.GameData.SetCrystalEquipment(selectedWeapon, 0);
            SaveManager.Instance.Save(false);

            RefreshTitle();
            RefreshWeapons();
            equipmentStats.Refresh();
            removeCrystalSound.Play();
        }
    }
}

/*
 * Runs the in-game shop: panels and tabs, chest rewards with a fall-and-open animation, an
 * ad-gated free chest, and in-app purchases through Unity Purchasing. A reward flows from
 * ChestButton.Buy into DisplayReward, which saves an item level or a crystal, sets _gotCrystal and
 * starts the fall animation; OpenChest then plays the open animation and, one second later,
 * reveals whichever result view _gotCrystal selects. Store buttons are first built from cached or
 * database prices at Start, then rebuilt with live localized prices once the store reports it is
 * initialized. ProcessPurchase credits currency, gift chests and offer timestamps, and each reward
 * path saves through SaveManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppAdvisory.Ads;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ShopManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Assigned in Awake and read through Instance; if several shops wake, the last assignment
    /// wins.
    /// </summary>
    private static ShopManager _instance;

    [SerializeField] private GameObject _shopContainer;
    [SerializeField] private GameObject _chestsPanel;
    [SerializeField] private GameObject _iapPanel;

    [Header("Reward")]
    [SerializeField] private GameObject _rewardBackground;
    [SerializeField] private EquipmentStatsDisplayer _rewardDisplayer;
    [SerializeField] private Animator _chestAnimation;
    private const string _chestFallAnim = "ChestFall";
    private const string _chestOpenAnim = "ChestOpen";
    [SerializeField] private SpriteSheet _chestSprites;

    [Space]
    [SerializeField] private Text _freeChestTimer;
    [SerializeField] private CanvasGroup _freeChestButton;
    [SerializeField] private ChestButton _freeChest;
    private TimeSpan freeChestTimeSpan;
    /// <summary>
    /// Set by the rewarded-ad callback and consumed by Update, which grants the chest on the next
    /// frame the shop is open.
    /// </summary>
    private bool _freeChestGotten;
    [SerializeField] private GameObject _freeChestTimerContainer;

    [SerializeField] private ChestButton[] _chestButtons;

    [Space]
    [SerializeField] private Image _crystalRewardIcon;
    [SerializeField] private Text _crystalRewardName;
    [SerializeField] private GameObject _crystalRewardContainer;
    /// <summary>
    /// True when the last reward was a crystal; closeChestAnimation uses it to choose between the
    /// crystal view and the item view.
    /// </summary>
    private bool _gotCrystal;

    /// <summary>
    /// Last item granted by RewardItem; EquipBestReward starts its search from it and does nothing
    /// while it is unset.
    /// </summary>
    private EquipmentData _rewardedItem;

    [Space]
    [SerializeField, TextArea] private string _cannotBuyMessage;

    private bool _opened;

    [Space, Header("IAP")]
    [SerializeField] private Transform _iapParent;
    [SerializeField] private Transform _defaultIapParent;
    private GameObject _loadingPanel;

    public static ShopManager Instance{
        get{return _instance;}
    }
    public ChestButton[] ChestButtons{
        get{return _chestButtons;}
    }

    #region IAP
	/// <summary>
	/// Static so the store connection outlives this component; Start only begins a new
	/// initialization while it is still null.
	/// </summary>
	private static IStoreController _storeController;          // The Unity Purchasing system.
    private static IExtensionProvider _storeExtension; // The store-specific Purchasing subsystems.
    #endregion

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Starting closed also hides the reward displayer, chest animation and reward background.
        Open(false);

        // If we haven't set up the Unity Purchasing reference
        if( _storeController == null )
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        }

        // Chests tab first; GenerateCacheIAP then fills the default IAP parent so prices show
        // before the store answers.
        SelectTab(0);
        GenerateCacheIAP();
    }

    public void Open(bool open)
    {
        _opened = open;
        _shopContainer.SetActive(_opened);
        if (!_opened)
        {
            // Closing mid-reward hides every reward view so reopening does not show a stale
            // result.
            _rewardDisplayer.gameObject.SetActive(false);
            _chestAnimation.gameObject.SetActive(false);
            _rewardBackground.SetActive(false);
        }
    }

    public void Switch()
    {
        Open(!_opened);
    }

    public void CloseReward()
    {
        _rewardDisplayer.gameObject.SetActive(false);
        _crystalRewardContainer.SetActive(false);
        _rewardBackground.SetActive(false);

        // Check for option to always equip best gear
        if (SaveManager.Instance.GlobalData.BestAllCategories)
        {
            Inventory.Instance.EquipBestAllCategories();
        }
    }

    public void OpenChest()
    {
        GameManager.Instance.GameSetup.ChestOpen.Play();
        _chestAnimation.Play(_chestOpenAnim);

        // Meant to follow DisplayReward: the coroutine reveals the view chosen by _gotCrystal,
        // which the reward step set.
        StartCoroutine(closeChestAnimation());
    }

    public void OpenFreeChest()
    {
        // Acts only when the cooldown is exactly zero and a rewarded video is loaded; otherwise
        // the press does nothing.
        if (GameManager.Instance.ChestRewardTimeLeft == 0 && AdsManager.instance.IsReadyRewardedVideo())
        {
            UFE.StopMusic();
            AdsManager.instance.ShowRewardedVideo(AdRewardComplete);
        }
    }

    void AdRewardComplete(bool success)
    {
        // On success this records the PlayFabManager time as the last chest reward and only raises
        // _freeChestGotten; Update grants the chest.
        if (success)
        {
            _freeChestGotten = true;
            print("Saving last chest reward time: " + PlayFabManager.Instance.Time);
            SaveManager.Instance.GameData.LastChestRewardAd = PlayFabManager.Instance.Time;
        }
    }
    
    IEnumerator closeChestAnimation()
    {
        // One second after the open animation starts, the chest is swapped for the result view;
        // exactly one of the two views ends active.
        yield return new WaitForSeconds(1f);
        _rewardDisplayer.gameObject.SetActive(!_gotCrystal);
        _crystalRewardContainer.SetActive(_gotCrystal);
        _chestAnimation.gameObject.SetActive(false);
    }

    public void DisplayReward(EquipmentData item, int level, Sprite[] chestSprites, Crystal crystal)
    {
        if (item)
            print("Displaying reward: " + item);
        else if (crystal)    
            print("Displaying reward: " + crystal);

        // Neither an item nor a crystal shows _cannotBuyMessage with a "Buy Gems" action wired to
        // OpenGemsTab, and no animation or save happens.
        if (!item && !crystal)
        {
            MessagesManager.Instance.ShowMessage(_cannotBuyMessage, OpenGemsTab, "Buy Gems");
            return;
        }

        _rewardBackground.SetActive(true);
        // Loads this chest's sprite frames into the sprite sheet before the animator is shown.
        _chestSprites.Sprites(chestSprites);
        _chestSprites.Begin();
        _chestAnimation.gameObject.SetActive(true);
        // Rebind resets the animator so the fall clip restarts from its first frame even if a
        // previous chest left it mid-state.
        _chestAnimation.Rebind();
        _chestAnimation.Play(_chestFallAnim);

        GameManager.Instance.GameSetup.ChestFall.Play();

        // The item wins when both are set, so a crystal is granted only for item-less rewards.
        if (item)
            RewardItem(item, level);
        else if (crystal)
            RewardCrystal(crystal); 
    }

    void RewardItem(EquipmentData item, int level)
    {
        _rewardBackground.SetActive(true);

        // Level is player level + 1 + the chest's level offset, capped at LevelCap: player level 4
        // with offset 2 gives 7, or 6 if the cap is 6.
        int equipmentLevel = SaveManager.Instance.GameData.PlayerLevel + 1 + level;
        if (equipmentLevel > GameManager.Instance.GameSetup.PlayerLevelProgress.LevelCap)
            equipmentLevel = GameManager.Instance.GameSetup.PlayerLevelProgress.LevelCap;

        // Only raises the stored level, so a duplicate at a lower level leaves the inventory
        // unchanged while the displayer still shows the rolled level.
        if (equipmentLevel > SaveManager.Instance.GameData.Inventory[item.Id])
        {
            print("Saving item: " + item + ", LV." + equipmentLevel);
            SaveManager.Instance.GameData.Inventory[item.Id] = equipmentLevel;            
        }

        SaveManager.Instance.Save();

        // False here makes closeChestAnimation reveal the item view instead of the crystal view.
        _gotCrystal = false;
        _rewardDisplayer.Show(item, equipmentLevel);
        _crystalRewardContainer.SetActive(false);

        _rewardedItem = item;
    }

    void RewardCrystal(Crystal crystal)
    {
        // Adds one of this crystal and saves at once, before the open animation plays.
        SaveManager.Instance.GameData.ChangeCrystalAmount(crystal, 1);

        SaveManager.Instance.Save();

        _gotCrystal = true;
        _crystalRewardIcon.sprite = crystal.Icon;
        _crystalRewardName.text = crystal.Name;
    }

    public void EquipBestReward()
    {
        if (!_rewardedItem)
            return;

        // Starting from the rewarded item means a tie keeps it; a candidate must be strictly
        // stronger.
        EquipmentData bestEquip = _rewardedItem;
        for (int i = 0; i < SaveManager.Instance.Database.Equipments.Length; i++)
        {
            EquipmentData d = SaveManager.Instance.Database.Equipments[i];

            // Class is a bit mask and the candidate must contain every bit of the player's class:
            // with player class 0b010, an item of 0b011 is kept and one of 0b001 is skipped.
            if ((d.Class & SaveManager.Instance.GameData.Class) != SaveManager.Instance.GameData.Class)
                continue;

            // Strength is compared at the level the player owns each item, and only unlocked items
            // of the same type qualify.
            if (d.GetStrenghtByLevel(SaveManager.Instance.GameData.GetEquipmetLevel(d), true) > bestEquip.GetStrenghtByLevel(SaveManager.Instance.GameData.GetEquipmetLevel(bestEquip), true)
            && d.Type == bestEquip.Type && SaveManager.Instance.GameData.EquipmentUnlocked(d))
            {
                bestEquip = d;
            }
        }

        print("Best item: " + bestEquip.Name);

        // Each type maps to one inventory slot and one save field; a type not listed here is found
        // but not equipped, though the save and refresh below still run.
        if (bestEquip.Type == EquipmentData.type.Weapon)
        {
            Inventory.Instance.SetEquipment(Inventory.inventoryGroup.RightWeapon, bestEquip, true);
            SaveManager.Instance.GameData.RightWeapon = bestEquip.Id;
        }
        else if (bestEquip.Type == EquipmentData.type.Shield)
        {
            Inventory.Instance.SetEquipment(Inventory.inventoryGroup.Shield, bestEquip, true);
            SaveManager.Instance.GameData.LeftWeapon = bestEquip.Id;
        }
        else if (bestEquip.Type == EquipmentData.type.Helmet)
        {
            Inventory.Instance.SetEquipment(Inventory.inventoryGroup.Helmet, bestEquip, true);
            SaveManager.Instance.GameData.Helmet = bestEquip.Id;
        }
        else if (bestEquip.Type == EquipmentData.type.Armor)
        {
            Inventory.Instance.SetEquipment(Inventory.inventoryGroup.Armor, bestEquip, true);
            SaveManager.Instance.GameData.Armor = bestEquip.Id;
        }
        else if (bestEquip.Type == EquipmentData.type.Accessory)
        {
            Inventory.Instance.SetEquipment(Inventory.inventoryGroup.Accessory, bestEquip, true);
            SaveManager.Instance.GameData.Accessory = bestEquip.Id;
        }

        SaveManager.Instance.Save();

        Inventory.Instance.Refresh();
    }

    #region IAP
    // --- IAP

    public void InitializePurchasing() 
    {
		if (IsInitialized())
        {
            print ("Purchasing already initialized");
            return;
        }

		// Every database product is registered as a consumable, with its Apple and Google store
		// ids mapped to the shared product id.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < GameManager.Instance.GameSetup.Database.IapProducts.Length; i++)
        {
            GameDatabase.IAPProduct p = GameManager.Instance.GameSetup.Database.IapProducts[i];
            builder.AddProduct(p.Id, ProductType.Consumable, new IDs{
                {
                    p.AppleId, AppleAppStore.Name
                },
                {
                    p.GoogleId, GooglePlay.Name
                },
            });
		}

		// Initialization is asynchronous; the result arrives in OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so either being null means the store
        // is not ready.
        return _storeController != null && _storeExtension != null;
    }

    public void BuyConsumable(int productindex)
    {
        // Buy the consumable product using its general identifier.
        // eg. "com.companyname.testapp.gems"
        GameDatabase.IAPProduct p = GameManager.Instance.GameSetup.Database.IapProducts[productindex];
        // productindex is the position in the full IapProducts array, offers included, as passed
        // to IAPButton.Setup.
        BuyProductID(p.Id);
    }

    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                // WithID gives null for an id the store did not register, which the next check
                // covers.
                Product product = _storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // Returns immediately; the outcome arrives later in ProcessPurchase or
                    // OnPurchaseFailed.
                    _storeController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }


    // --- IStoreListener

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Matches the purchased id ordinally against the database and handles only the first match;
    /// the result is Complete even when nothing matches, so the store treats the transaction as
    /// finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        for (int i = 0; i < GameManager.Instance.GameSetup.Database.IapProducts.Length; i++)
        {
            GameDatabase.IAPProduct p = GameManager.Instance.GameSetup.Database.IapProducts[i];
            if (String.Equals(args.purchasedProduct.definition.id, p.Id, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // Currency is credited for every match; the message appears only for a positive
                // cost and names Gold or Gems by currency.
                SaveManager.Instance.AddCurrency(p.Price);
                if (p.Price.Cost > 0)
                {
                    string message = "You got " + p.Price.Cost + " ";
                    if (p.Price.Currency == GameSetup.currency.Gold)
                        message += "Gold";
                    else if (p.Price.Currency == GameSetup.currency.Gem)
                        message += "Gems";
                    message += "!";
                    MessagesManager.Instance.ShowMessage(message);
                }

                // A gift chest is opened through every chest button holding that chest, with price
                // option 2; with no such button an item is rolled and shown directly, without the
                // chest animation.
                if (p.ChestGift)
                {
                    bool foundChest = false;
                    for (int c = 0; c < ChestButtons.Length; c++)
                    {
                        ChestButton chestButton = ChestButtons[c];
                        if (chestButton.Chest == p.ChestGift)
                        {
                            foundChest = true;
                            chestButton.Buy(2);
                        }
                    }
                    if (!foundChest)
                    {
                        //Backup solution, in case didnt found any Chest, may throw exception. May be someday deprecated
                        ChestReward.ItemReward reward = p.ChestGift.GetRandomItem(2);
                        RewardItem(reward.Item, reward.Level);
                        _rewardDisplayer.gameObject.SetActive(true);
                    }
                }

                if (p.IsOffer)
                {
                    // Offers store local clock time, unlike the free chest, which stores the
                    // PlayFabManager time.
                    SaveManager.Instance.GameData.LastOfferPurchase = DateTime.Now;
                    SaveManager.Instance.Save();
                }

                break;
            }
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Purchase failed to complete, check failureReason for the reason.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // InitializePurchasing returns at once if the store is already initialized.
        InitializePurchasing();
    }
    
    // --- IStoreController callbacks
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _storeExtension = extensions;

        // Live buttons are built only after both store references are set, since GenerateItems
        // reads prices from the controller.
        GenerateItems();
    }

    public Product GetProductById(string id)
    {
        if (_storeController == null)
            return null;
            
        return _storeController.products.WithID(id);
    }

    void GenerateItems()
    {
        Transform iapParent = _iapParent;
        List<string> priceCache = new List<string>();
        for (int i = 0; i < GameManager.Instance.GameSetup.Database.IapProducts.Length; i++)
        {
            GameDatabase.IAPProduct p = GameManager.Instance.GameSetup.Database.IapProducts[i];

            // Offers get no button; the same skip in GenerateCacheIAP keeps cached prices aligned
            // by position.
            if (p.IsOffer)
                continue;

            Product product = GetProductById(p.Id);
            
            IAPButton button = Instantiate(GameManager.Instance.GameSetup.IapTemplate, iapParent);
            button.Setup(i, p.Id, p.Name, p.Description, product.metadata.localizedPriceString, p.Icon);

            // Prices are saved in button order, so entry n of CachedIAPs belongs to the nth
            // non-offer product.
            priceCache.Add(product.metadata.localizedPriceString);
        }

        SaveManager.Instance.GlobalData.CachedIAPs = priceCache.ToArray();
        SaveManager.Instance.GlobalData.IapCached = true;
        SaveManager.Instance.Save();

        // Hides the cached-price buttons now that live ones exist under _iapParent.
        if (_defaultIapParent)
            _defaultIapParent.gameObject.SetActive(false);

        if (_loadingPanel)
            _loadingPanel.SetActive(false);
    }

    public Product GetOnlineProduct(string id)
    {
        return _storeController.products.WithID(id);
    }
    
    void GenerateCacheIAP()
    {
        Transform iapParent = _defaultIapParent;
        // cacheIndex counts only non-offer products, matching the order GenerateItems saved prices
        // in, while i stays the full database index used for purchases.
        int cacheIndex = 0;
        for (int i = 0; i < GameManager.Instance.GameSetup.Database.IapProducts.Length; i++)
        {
            GameDatabase.IAPProduct p = GameManager.Instance.GameSetup.Database.IapProducts[i];

            if (p.IsOffer)
                continue;

            IAPButton button = Instantiate(GameManager.Instance.GameSetup.IapTemplate, iapParent);

            // PurchaseCost as text is the fallback; a saved localized price replaces it when the
            // cache exists and covers this position, so with three cached prices the fourth
            // non-offer product keeps its PurchaseCost.
            string price = p.PurchaseCost.ToString();
            print("Display price: " + price);

            string[] cachedPrices = SaveManager.Instance.GlobalData.CachedIAPs;
            if (SaveManager.Instance.GlobalData.IapCached && cachedPrices != null && cacheIndex < cachedPrices.Length)
            {
                price = cachedPrices[cacheIndex];
                print("Is cached. New display price: " + price);
            }
            cacheIndex++;

            button.Setup(i, p.Id, p.Name, p.Description, price, p.Icon);
        }
    }
    #endregion

    public void OpenGemsTab()
    {
        // Opens the shop straight on the IAP tab; this is the action behind the cannot-buy
        // message.
        Open(true);
        SelectTab(1);
    }

    public void SelectTab(int tabId)
    {
        // All panels are hidden first; a tab id other than 0 or 1 leaves them all hidden.
        _chestsPanel.SetActive(false);
        _iapPanel.SetActive(false);
        if (_defaultIapParent)
            _defaultIapParent.gameObject.SetActive(false);

        switch(tabId)
        {
            case 0:
                _chestsPanel.SetActive(true);
                break;
            case 1:
                _iapPanel.SetActive(true);
                if (_defaultIapParent)
                    _defaultIapParent.gameObject.SetActive(true);
                break;
        }
    }

    void Update()
    {
        // Nothing runs while closed, including the free chest grant, so an earned chest waits
        // until the shop is next open.
        if (!_opened)
            return;

        if (_freeChestTimer)
        {
            float secondsLeft = (float) GameManager.Instance.ChestRewardTimeLeft;
            // The timer shows hours, minutes and seconds: 3725 seconds reads 01:02:05.
            freeChestTimeSpan = TimeSpan.FromSeconds(secondsLeft);

            string timerString = string.Format("{0:D2}:{1:D2}:{2:D2}",freeChestTimeSpan.Hours, freeChestTimeSpan.Minutes, freeChestTimeSpan.Seconds); 

            _freeChestTimer.text = timerString;
        }

        // The button is usable only at exactly zero time left with ads available, and then the
        // countdown container is hidden.
        if (GameManager.Instance.ChestRewardTimeLeft == 0 && GameManager.Instance.AdsAvailable())
        {
            _freeChestButton.interactable = true;
            _freeChestButton.blocksRaycasts = true;
            _freeChestButton.alpha = 1f;
            if (_freeChestTimerContainer)
                _freeChestTimerContainer.SetActive(false);
        }
        else
        {
            _freeChestButton.interactable = false;
            _freeChestButton.blocksRaycasts = false;
            _freeChestButton.alpha = .5f;
            if (_freeChestTimerContainer)
                _freeChestTimerContainer.SetActive(true);
        }

        if (_freeChestGotten)
        {
            // Clearing the flag before granting gives one chest per successful ad.
            _freeChestGotten = false;
            _freeChest.Buy(2);
        }
    }
}

/*
 * Sets up the shop's data and screens for the game scene. CreateShopAssets runs while assets are
 * created, after Database and Setup exist. It makes the two chest assets, replaces the database's
 * empty IAP product list with three products and fills the store's price table under the same ids.
 * BuildShopScreens runs during the scene build and adds the shop, the crystal screen and the skill
 * tree under the shared canvas, each ending with the map button that opens it. The chest assets
 * made first are reused by the starter offer, the shop's chest buttons and the free chest.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The shop (chests, free chest, gems tab with the store's products), the crystal screen and the
/// skill tree, with the map buttons that open them.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Made in CreateShopAssets and read in BuildShop, so they are null until assets are created;
    /// WoodenChest also backs the starter offer's gift and the free chest.
    /// </summary>
    public ChestReward WoodenChest;
    public ChestReward CrystalChest;

    partial void CreateShopAssets()
    {
        // The rank odds 0.6, 0.25, 0.1 and 0.05 add up to 1, as do the chances 0.6, 0.3 and 0.1
        // for level offsets 0, 1 and 2. Price and Price2 are in different currencies, so ShopChest
        // gives this chest two buy buttons.
        WoodenChest = Asset<ChestReward>("Wooden Chest", "_price", new GameSetup.Price(GameSetup.currency.Gold, 500),
            "_price2", new GameSetup.Price(GameSetup.currency.Gem, 10),
            "_rewards", new ChestReward.RewardType[] { ChestOdds(EquipmentData.rank.Standard, 0.6f), ChestOdds(EquipmentData.rank.Rare, 0.25f),
                ChestOdds(EquipmentData.rank.Epic, 0.1f), ChestOdds(EquipmentData.rank.Mythic, 0.05f) },
            "_itemLevels", new ChestReward.RewardLevel[] { ChestLevelOffset(0, 0.6f), ChestLevelOffset(1, 0.3f), ChestLevelOffset(2, 0.1f) },
            "_crystalChance", 0f);
        // Only Standard has any chance, there are no level offsets and the crystal chance is 1.
        // Both prices are 20 gems in the same currency, so ShopChest adds only the first buy
        // button.
        CrystalChest = Asset<ChestReward>("Crystal Chest", "_price", new GameSetup.Price(GameSetup.currency.Gem, 20),
            "_price2", new GameSetup.Price(GameSetup.currency.Gem, 20),
            "_rewards", new ChestReward.RewardType[] { ChestOdds(EquipmentData.rank.Standard, 1f), ChestOdds(EquipmentData.rank.Rare, 0f),
                ChestOdds(EquipmentData.rank.Epic, 0f), ChestOdds(EquipmentData.rank.Mythic, 0f) },
            "_itemLevels", new ChestReward.RewardLevel[0], "_crystalChance", 1f);

        // Overwrites the empty product list set when Database was made, so it must run after
        // CreateAssets has built Database. WoodenChest must already exist as the starter offer's
        // gift, and the last argument becomes _purchaseCost.
        Inspector.Set(Database, "_iapProducts", new GameDatabase.IAPProduct[]
        {
            IapProduct("Bag of Gems", "gems_100", new GameSetup.Price(GameSetup.currency.Gem, 100), false, null, 1),
            IapProduct("Sack of Gold", "gold_5000", new GameSetup.Price(GameSetup.currency.Gold, 5000), false, null, 2),
            IapProduct("Starter Offer", "starter_offer", new GameSetup.Price(GameSetup.currency.Gem, 50), true, WoodenChest, 3),
        });
        // The store's price list, as its console holds the products.
        UnityPurchasing.Prices["gems_100"] = "$0.99";
        UnityPurchasing.Prices["gold_5000"] = "$1.99";
        UnityPurchasing.Prices["starter_offer"] = "$2.99";
        // The IAP button template is a prefab whose click calls its own Buy. It is stored on
        // Setup, so Setup must exist before this runs.
        IAPButton iapTemplate = (IAPButton)Inspector.Prefab(typeof(IAPButton), "IAP Button");
        AddButton(iapTemplate.gameObject, iapTemplate.Buy);
        Inspector.Set(Setup, "_iapTemplate", iapTemplate);
    }

    /// <summary>
    /// Inspector.Set hands back the object it set, so the second call's result is the filled entry.
    /// </summary>
    private static ChestReward.RewardType ChestOdds(EquipmentData.rank rank, float chance)
    {
        ChestReward.RewardType odds = new ChestReward.RewardType();
        Inspector.Set(odds, "_rank", rank);
        return Inspector.Set(odds, "_chance", chance);
    }

    private static ChestReward.RewardLevel ChestLevelOffset(int level, float chance)
    {
        ChestReward.RewardLevel offset = new ChestReward.RewardLevel();
        Inspector.Set(offset, "_level", level);
        return Inspector.Set(offset, "_chance", chance);
    }

    /// <summary>
    /// Each pair is a serialized field name and its value. The store ids are derived from id:
    /// "gems_100" gives "ios.gems_100" and "android.gems_100", and the description is the name
    /// followed by "!".
    /// </summary>
    private static GameDatabase.IAPProduct IapProduct(string name, string id, GameSetup.Price price, bool offer, ChestReward gift, int cost)
    {
        GameDatabase.IAPProduct product = new GameDatabase.IAPProduct();
        foreach (object[] field in new object[][] { new object[] { "_name", name }, new object[] { "_id", id }, new object[] { "_appleId", "ios." + id },
            new object[] { "_googleId", "android." + id }, new object[] { "_price", price }, new object[] { "_description", name + "!" },
            new object[] { "_isOffer", offer }, new object[] { "_chestGift", gift }, new object[] { "_purchaseCost", cost } })
        {
            Inspector.Set(product, (string)field[0], field[1]);
        }
        return product;
    }

    /// <summary>
    /// Each screen adds its open button to the canvas last, so the three map buttons follow this
    /// order: shop, crystals, skills.
    /// </summary>
    partial void BuildShopScreens(Canvas canvas)
    {
        BuildShop(canvas);
        BuildCrystalScreen(canvas);
        BuildSkillTree(canvas);
    }

    /// <summary>
    /// ShopManager's sub-objects are read from its fields and reparented into one hierarchy. The
    /// chest and IAP panels, the reward background and the crystal reward go under the shop
    /// container, and both IAP parents go under the IAP panel.
    /// </summary>
    private void BuildShop(Canvas canvas)
    {
        ShopManager shop = Inspector.Add<ShopManager>("Shop", canvas.transform);
        Transform container = ((GameObject)Inspector.Get(shop, "_shopContainer")).transform;
        foreach (string part in new string[] { "_chestsPanel", "_iapPanel", "_rewardBackground", "_crystalRewardContainer" })
        {
            ((GameObject)Inspector.Get(shop, part)).transform.SetParent(container);
        }
        Transform chests = ((GameObject)Inspector.Get(shop, "_chestsPanel")).transform;
        Transform iap = ((GameObject)Inspector.Get(shop, "_iapPanel")).transform;
        ((Transform)Inspector.Get(shop, "_iapParent")).SetParent(iap);
        ((Transform)Inspector.Get(shop, "_defaultIapParent")).SetParent(iap);

        AddButton("Close", container, () => shop.Open(false));
        // Tab 0 shows the chests and tab 1 the gems products.
        AddButton("Chests Tab", container, () => shop.SelectTab(0));
        AddButton("Gems Tab", container, () => shop.SelectTab(1));

        // The array order, wooden then crystal, is the order the shop gets in _chestButtons.
        ChestButton[] chestButtons = { ShopChest(shop, chests, WoodenChest), ShopChest(shop, chests, CrystalChest) };
        Inspector.Set(shop, "_chestButtons", chestButtons);

        // The free chest's button object sits under the chests panel, with the timer text and
        // timer container as its children; clicking it calls OpenFreeChest.
        CanvasGroup freeChestButton = (CanvasGroup)Inspector.Get(shop, "_freeChestButton");
        freeChestButton.transform.SetParent(chests);
        AddButton(freeChestButton.gameObject, shop.OpenFreeChest);
        ((Text)Inspector.Get(shop, "_freeChestTimer")).transform.SetParent(freeChestButton.transform);
        ((GameObject)Inspector.Get(shop, "_freeChestTimerContainer")).transform.SetParent(freeChestButton.transform);
        // A separate ChestButton with no buy buttons, under the shop rather than the chests panel.
        // It gives the free chest the wooden chest's data and two sprites, where the shop chests
        // get three.
        ChestButton freeChest = Inspector.Add<ChestButton>("Free Chest", shop.transform);
        Inspector.Set(freeChest, "_shop", shop);
        Inspector.Set(freeChest, "_chest", WoodenChest);
        Inspector.Set(freeChest, "_chestSprites", new Sprite[] { new Sprite(), new Sprite() });
        Inspector.Set(shop, "_freeChest", freeChest);

        // The reward view: clicking the chest animation opens the chest, and the reward displayer
        // shows the result, with buttons to equip the best item or close the view.
        Transform reward = ((GameObject)Inspector.Get(shop, "_rewardBackground")).transform;
        Animator chestAnimation = (Animator)Inspector.Get(shop, "_chestAnimation");
        chestAnimation.transform.SetParent(reward);
        AddButton(chestAnimation.gameObject, shop.OpenChest);
        SpriteSheet chestSprites = Inspector.Add<SpriteSheet>("Chest Sprites", chestAnimation.transform);
        Inspector.Set(shop, "_chestSprites", chestSprites);
        EquipmentStatsDisplayer rewardDisplayer = Inspector.Add<EquipmentStatsDisplayer>("Reward", reward);
        Inspector.Set(shop, "_rewardDisplayer", rewardDisplayer);
        AddButton("Equip Best", rewardDisplayer.transform, shop.EquipBestReward);
        AddButton("Close Reward", reward, shop.CloseReward);
        Inspector.Set(shop, "_cannotBuyMessage", "You don't have enough to buy this chest.");

        AddButton("Shop Button", canvas.transform, shop.Switch);
    }

    /// <summary>
    /// Names the button after the chest and wires Buy(0) to Price. Buy(1) gets a button only when
    /// Price2 is in another currency: the wooden chest (Gold, Gem) gets "Buy Gold" and "Buy Gem",
    /// while the crystal chest (Gem, Gem) gets only "Buy Gem".
    /// </summary>
    private static ChestButton ShopChest(ShopManager shop, Transform parent, ChestReward chest)
    {
        ChestButton button = Inspector.Add<ChestButton>(chest.name, parent);
        Inspector.Set(button, "_shop", shop);
        Inspector.Set(button, "_chest", chest);
        Inspector.Set(button, "_chestSprites", new Sprite[] { new Sprite(), new Sprite(), new Sprite() });
        AddButton("Buy " + chest.Price.Currency, button.transform, () => button.Buy(0));
        if (chest.Price2.Currency != chest.Price.Currency)
        {
            AddButton("Buy " + chest.Price2.Currency, button.transform, () => button.Buy(1));
        }
        return button;
    }

    /// <summary>
    /// The screen starts hidden, with alpha 0, not interactable and letting raycasts through, until
    /// the map button calls ShowCanvas. Each sound field is set by its own name and holds a blank
    /// clip of that name.
    /// </summary>
    private void BuildCrystalScreen(Canvas canvas)
    {
        GameObject screen = Child(canvas.transform, "Crystal Canvas");
        CanvasGroup group = screen.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
        screen.AddComponent<UIPanel>();
        CrystalCanvas crystals = Inspector.Wire(screen.AddComponent<CrystalCanvas>());
        foreach (string sound in new string[] { "lowCrystalsSound", "chooseCrystalSound", "chooseWeaponSound", "addCrystalSound", "removeCrystalSound",
            "openWindowSound", "closeWindowSound" })
        {
            Inspector.Set(crystals, sound, Sound(sound));
        }

        // The prefixes follow the order of Crystals, so index 0 pairs the fire button with the
        // Fire Crystal asset, and so on. Each prefix names two fields: the button and its amount
        // text.
        string[] buttons = { "fire", "ice", "poison", "light" };
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copied to a local inside the loop so each listener keeps its own crystal; a lambda
            // capturing i would read 4 after the loop and index past the array.
            Crystal crystal = Crystals[i];
            Button button = (Button)Inspector.Get(crystals, buttons[i] + "CrystalButton");
            button.transform.SetParent(crystals.mainPanel.transform);
            button.onClick.AddListener(() => crystals.ChooseCrystal(crystal));
            ((Text)Inspector.Get(crystals, buttons[i] + "CrystalAmount")).transform.SetParent(button.transform);
        }
        AddButton("Close", crystals.mainPanel.transform, crystals.HideCanvas);

        // The weapon panel holds the add and remove buttons, the weapons list, the crystal
        // container with its icon and a stats displayer. Weapon items come from a prefab and share
        // one toggle group.
        Transform weaponPanel = crystals.weaponPanel.transform;
        foreach (Component part in new Component[] { crystals.addCrystalButton, crystals.removeCrystalButton, crystals.weaponsContainer })
        {
            part.transform.SetParent(weaponPanel);
        }
        crystals.crystalContainer.transform.SetParent(weaponPanel);
        crystals.crystalIcon.transform.SetParent(crystals.crystalContainer.transform);
        crystals.weaponsContainer.gameObject.AddComponent<ToggleGroup>();
        crystals.itemTemplate = (InventoryUIItem)Inspector.Prefab(typeof(InventoryUIItem), "Weapon Item");
        crystals.equipmentStats = Inspector.Add<EquipmentStatsDisplayer>("Weapon Stats", weaponPanel);
        crystals.addCrystalButton.onClick.AddListener(crystals.AddCrystal);
        // The remove button opens the rewarded ad window instead of removing directly. That window
        // starts inactive and has its own watch and close buttons.
        crystals.removeCrystalButton.onClick.AddListener(crystals.OpenRewardedAdWindow);
        AddButton("Back", weaponPanel, crystals.ShowMainPanel);
        AddButton("Watch Ad", crystals.rewardedAdWindow.transform, crystals.ShowRewardedAd);
        AddButton("Close", crystals.rewardedAdWindow.transform, crystals.CloseRewardedAdWindow);
        crystals.rewardedAdWindow.SetActive(false);
        crystals.lowCrystalsWarning.alpha = 0;
        crystals.warningText.transform.SetParent(crystals.lowCrystalsWarning.transform);

        AddButton("Crystals Button", canvas.transform, crystals.ShowCanvas);
    }

    /// <summary>
    /// Hidden at start, like the crystal screen, until OpenSkillTree runs from the map button.
    /// </summary>
    private void BuildSkillTree(Canvas canvas)
    {
        SkillTreeController tree = Inspector.Add<SkillTreeController>("Skill Tree", canvas.transform);
        CanvasGroup group = tree.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
        tree.boughtSound = Sound("Bought");
        tree.revertSound = Sound("Revert");
        tree.lowPointsSound = Sound("Low Points");
        tree.lowPointsWarning.alpha = 0;
        tree.rewardedAdWindow.SetActive(false);
        // The SkillController on the tree object is what the skills' activation and revert
        // listeners call.
        SkillController controller = tree.gameObject.AddComponent<SkillController>();

        SkillInfo toughSkin = ShopSkill(tree, controller, "Tough Skin", 2, GameDatabase.stat.Health, 50f, 0f);
        SkillInfo sharpBlade = ShopSkill(tree, controller, "Sharp Blade", 3, GameDatabase.stat.Damage, 5f, 0.1f);
        // Golden Touch has zero flat and percent amounts, so ShopSkill adds no stat listeners. Its
        // effect is a gold multiplier raised by 0.5 on activation and lowered by 0.5 on revert, so
        // the two cancel out.
        SkillInfo goldenTouch = ShopSkill(tree, controller, "Golden Touch", 3, GameDatabase.stat.Critical, 0f, 0f);
        goldenTouch.CallbacksOnActivation.AddListener(() => controller.AddGoldMultiplier(0.5f));
        goldenTouch.CallbacksOnRevert.AddListener(() => controller.AddGoldMultiplier(-0.5f));
        // Tough Skin lists the other two to unlock, and Sharp Blade and Golden Touch each list the
        // other to lock.
        toughSkin.skillsToUnlock = new SkillInfo[] { sharpBlade, goldenTouch };
        sharpBlade.skillsToLock = new SkillInfo[] { goldenTouch };
        goldenTouch.skillsToLock = new SkillInfo[] { sharpBlade };

        // tree.buyButton and tree.revertButton are objects already on the tree; here they only get
        // Button components wired to BuySkill and RevertSkill.
        AddButton(tree.buyButton, tree.BuySkill);
        AddButton(tree.revertButton, tree.RevertSkill);
        AddButton("Watch Ad", tree.rewardedAdWindow.transform, tree.ShowRewardedAd);
        AddButton("Close", tree.rewardedAdWindow.transform, tree.CloseRewardedAdWindow);
        AddButton("Close", tree.transform, tree.CloseSkillTree);

        AddButton("Skills Button", canvas.transform, tree.OpenSkillTree);
    }

    /// <summary>
    /// A skill of the tree: its button shows it, and buying or reverting it applies or takes back
    /// its stats through the SkillController, as the inspector's event lists do.
    /// </summary>
    private static SkillInfo ShopSkill(SkillTreeController tree, SkillController controller, string name, int price, GameDatabase.stat stat, float flat, float percent)
    {
        // Each skill object sits under the tree. The price becomes the skill points required, and
        // the description is just the name.
        SkillInfo skill = Inspector.Add<SkillInfo>(name, tree.transform);
        skill.requiredSkillPoint = price;
        skill.description = name;
        // Empty arrays rather than null, so a skill with no links still holds a list;
        // BuildSkillTree fills them in afterwards.
        skill.skillsToUnlock = new SkillInfo[0];
        skill.skillsToLock = new SkillInfo[0];
        SkillActivationData data = skill.gameObject.AddComponent<SkillActivationData>();
        Inspector.Set(data, "stat", stat);
        Inspector.Set(data, "flatAmount", flat);
        Inspector.Set(data, "percentAmount", percent);
        // Fresh events are set before any listeners are added, so a skill holds only what this
        // method and its caller add.
        skill.CallbacksOnActivation = new UnityEvent();
        skill.CallbacksOnRevert = new UnityEvent();
        // Only skills with a nonzero amount call controller.Activate and Revert with their
        // SkillActivationData. Sharp Blade (5 flat, 0.1 percent) gets both listeners; Golden Touch
        // (0, 0) gets none.
        if (flat != 0f || percent != 0f)
        {
            skill.CallbacksOnActivation.AddListener(() => controller.Activate(data));
            skill.CallbacksOnRevert.AddListener(() => controller.Revert(data));
        }
        // Clicking the skill object shows its description in the tree; the lambda captures this
        // skill.
        AddButton(skill.gameObject, () => tree.ShowSkillDescription(skill));
        return skill;
    }
}

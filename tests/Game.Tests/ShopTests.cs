/*
 * Drives the shop, crystal and skill-tree screens through UI clicks on a running game scene. Most
 * tests follow the same order: StartOnMap, seed Data, click, step the host, Restart, then assert
 * on the reloaded Data to prove the change was saved. Chest odds, level offsets, price options and
 * class-based item types are tested directly on a chest asset built by Chest, whose private fields
 * are filled through Inspector. The store tests steer purchases with the UnityPurchasing price
 * table and MarkPaid.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Resolved on every use, so it refers to the current scene's manager even after Restart.
    /// </summary>
    private static ShopManager Shop { get { return ShopManager.Instance; } }

    /// <summary>
    /// Reads the string from a private Text field on the component, so assertions compare what the
    /// screen shows.
    /// </summary>
    private static string Shown(Component display, string text)
    {
        return ((Text)Inspector.Get(display, text)).text;
    }

    private static EquipmentStatsDisplayer RewardDisplay { get { return (EquipmentStatsDisplayer)Inspector.Get(Shop, "_rewardDisplayer"); } }

    [Fact]
    public void ChestBoughtWithGoldIsOpenedAndItsItemEquippedAsBest()
    {
        StartOnMap();
        // The 100 left at the end means the gold option of this chest cost 500.
        Data.Gold = 600;

        Click("Shop Button");
        Click("Wooden Chest/Buy Gold");
        Click("_chestAnimation");
        // Lets the opening play out over 70 host steps before Equip Best is pressed.
        Host.Run(70);
        Click("Equip Best");
        // The item and level are read from the display before Restart so they can be compared with
        // the reloaded save.
        EquipmentData item = Scene.Equipments.Find(e => e.Name == Shown(RewardDisplay, "_name"));
        string level = Shown(RewardDisplay, "_level");
        Restart(StartOnMap);

        Assert.Equal(100, Data.Gold);
        Assert.Equal(level, "Lv " + Data.GetEquipmetLevel(item));
        // Ordered to line up with the EquipmentData.type values. The -1 fills the second type's
        // position, so an item of that type would never match.
        int[] slots = { Data.RightWeapon, -1, Data.Helmet, Data.Armor, Data.Accessory };
        Assert.Equal(item.Id, slots[(int)item.Type]);
    }

    [Fact]
    public void CrystalIsAttachedToAWeaponAndGivenBackAfterAnAd()
    {
        StartOnMap();
        // No fire crystals are owned, so the first attach attempt below must fail with a warning.
        Data.lightCrystalAmount = 1;
        EquipmentData weapon = Scene.Find(EquipmentData.type.Weapon, EquipmentData.rank.Standard);
        CrystalCanvas screen = CrystalCanvas.instance;

        Click("Crystals Button");
        Click("fireCrystalButton");
        Click("addCrystalButton");
        // Alpha 1 means the low-crystals warning is fully visible.
        Assert.Equal(1f, screen.lowCrystalsWarning.alpha);
        Assert.Contains("Fire Crystal", screen.warningText.text);
        Click("weaponPanel/Back");
        Click("lightCrystalButton");
        Click("addCrystalButton");
        Restart(StartOnMap);

        Assert.Equal(0, Data.lightCrystalAmount);
        // The crystal moves from the owned count onto the standard weapon's InventoryCrystals
        // entry.
        Assert.Equal(4, Data.InventoryCrystals[weapon.Id]);
        // Restart builds a new canvas, so the instance is fetched again.
        screen = CrystalCanvas.instance;
        Click("Crystals Button");
        Click("lightCrystalButton");
        Click("removeCrystalButton");
        Click("Crystal Canvas/rewardedAdWindow/Watch Ad");
        // One short step lets the ad callback finish before the scene restarts.
        Host.Step(0.02f);
        Restart(StartOnMap);

        Assert.Equal(1, Data.lightCrystalAmount);
        Assert.Equal(0, Data.InventoryCrystals[weapon.Id]);
    }

    [Fact]
    public void SkillBoughtWithPointsAppliesItsStatsAndIsRevertedAfterAnAd()
    {
        StartOnMap();
        Data.SkillPoints = 5;
        float health = Data.Upgrade.Health;

        Click("Skills Button");
        Click("Tough Skin");
        Click("buyButton");
        Restart(StartOnMap);

        // Starting from 5, the 3 left shows that Tough Skin costs 2 points. It also adds 50
        // health.
        Assert.Equal(3, Data.SkillPoints);
        Assert.Equal(health + 50f, Data.Upgrade.Health);
        Click("Skills Button");
        Click("Tough Skin");
        Click("revertButton");
        Click("Skill Tree/rewardedAdWindow/Watch Ad");
        Host.Step(0.02f);
        Restart(StartOnMap);

        // Reverting after the ad refunds the points and the health, and leaves no active skill.
        Assert.Equal(5, Data.SkillPoints);
        Assert.Equal(health, Data.Upgrade.Health);
        Assert.Empty(SkillTreeController.instance.GetActiveSkills());
    }

    [Fact]
    public void ChestTooDearShowsCannotBuyAndItsButtonOpensTheGemsTab()
    {
        StartOnMap();
        Data.Gems = 9;

        Click("Shop Button");
        Click("Wooden Chest/Buy Gem");

        // The gem balance is untouched. The message's action button then opens the IAP panel.
        Assert.Equal(9, Data.Gems);
        Assert.Equal("You don't have enough to buy this chest.", ShownMessage);
        Click("MessagesManager/_panel/_actionButton");
        Assert.True(((GameObject)Inspector.Get(Shop, "_iapPanel")).activeInHierarchy);
    }

    [Fact]
    public void FreeChestIsGivenAfterTheAdThenWaitsForItsTimer()
    {
        StartOnMap();
        Click("Shop Button");
        // Steps once after opening the shop so the free-chest button is updated before it is
        // clicked.
        Host.Step(0.02f);
        Click("_freeChestButton");
        Host.Step(0.02f);

        // The free chest costs nothing: gold stays 0, yet a reward name is shown.
        Assert.Equal(0, Data.Gold);
        Assert.NotEqual(string.Empty, Shown(RewardDisplay, "_name"));
        Restart(StartOnMap);
        Click("Shop Button");
        Host.Step(0.02f);
        CanvasGroup freeChest = (CanvasGroup)Inspector.Get(Shop, "_freeChestButton");
        Assert.False(freeChest.interactable);
        // Either 04:00:00 or any 03:59: value passes, since a little time may elapse before the
        // text is read.
        Assert.Matches("^(04:00:00|03:59:)", ((Text)Inspector.Get(Shop, "_freeChestTimer")).text);
        // Waiting the full cooldown plus one step makes the button interactable again.
        Host.Step(GameManager.Instance.GameSetup.ChestRewardCooldown);
        Host.Step(0.02f);
        Assert.True(freeChest.interactable);
    }

    private static IAPButton[] IapButtons(string parent)
    {
        return ((Transform)Inspector.Get(Shop, parent)).GetComponentsInChildren<IAPButton>();
    }

    private static string[] Prices(string parent)
    {
        return Array.ConvertAll(IapButtons(parent), b => ((Text)Inspector.Get(b, "_price")).text);
    }

    [Fact]
    public void IapButtonsShowTheStorePricesThenTheCachedOnesWhenTheSceneLoadsAgain()
    {
        StartOnMap();
        Click("Shop Button");
        Click("Gems Tab");
        Assert.Equal(new[] { "$0.99", "$1.99" }, Prices("_iapParent"));

        // Quit, Reset and FreshAppLaunch give a new launch that keeps the saved price cache.
        // Changing the gems_100 store price before the scene loads makes the store disagree with
        // that cache.
        Host.Quit();
        Host.Reset();
        FreshAppLaunch();
        Scene = GameScene.Register();
        UnityPurchasing.Prices["gems_100"] = "$1.49";
        SceneManager.LoadScene(GameScene.Name);
        Host.Step(1f / 60f);
        Click("Shop Button");
        Click("Gems Tab");
        // Before the store answers, no live buttons exist and the default buttons show the cached
        // prices.
        Assert.Empty(IapButtons("_iapParent"));
        Assert.Equal(new[] { "$0.99", "$1.99" }, Prices("_defaultIapParent"));
        Host.Step(1f / 60f);
        // One step later the live buttons show the new price and the cache is rewritten to match.
        Assert.Equal(new[] { "$1.49", "$1.99" }, Prices("_iapParent"));
        Assert.Equal(new[] { "$1.49", "$1.99" }, SaveManager.Instance.GlobalData.CachedIAPs);
    }

    [Fact]
    public void UnpaidPurchaseGivesNothingAndAPaidOneGivesItsCurrency()
    {
        StartOnMap();
        Click("Shop Button");
        Click("Gems Tab");
        IAPButton gems = IapButtons("_iapParent")[0];
        Click(gems.gameObject);
        Host.Step(1f / 60f);
        // Without MarkPaid, the purchase completes with no currency given.
        Assert.Equal(0, Data.Gems);

        UnityPurchasing.MarkPaid("gems_100");
        Click(gems.gameObject);
        Host.Step(1f / 60f);
        Assert.Equal("You got 100 Gems!", ShownMessage);
        Restart(StartOnMap);

        Assert.Equal(100, Data.Gems);
    }

    /// <summary>
    /// Builds a chest with four rank entries, one per rank value 0 to 3. Only rankSlot gets chance
    /// 1, so -1 leaves every chance at 0. It has a single level entry of 2 with chance levelChance.
    /// Option 0 costs 500 gold and option 1 costs 10 gems.
    /// </summary>
    private static ChestReward Chest(int rankSlot, float levelChance)
    {
        ChestReward.RewardType[] odds = new ChestReward.RewardType[4];
        for (int i = 0; i < odds.Length; i++)
        {
            odds[i] = Inspector.Set(new ChestReward.RewardType(), "_rank", (EquipmentData.rank)i);
            Inspector.Set(odds[i], "_chance", i == rankSlot ? 1f : 0f);
        }
        ChestReward.RewardLevel level = Inspector.Set(new ChestReward.RewardLevel(), "_level", 2);
        Inspector.Set(level, "_chance", levelChance);
        return GameScene.Asset<ChestReward>("Test Chest", "_price", new GameSetup.Price(GameSetup.currency.Gold, 500),
            "_price2", new GameSetup.Price(GameSetup.currency.Gem, 10), "_rewards", odds, "_itemLevels", new[] { level });
    }

    [Theory]
    [InlineData(3)]
    [InlineData(-1)]
    public void RankOddsAddUpInSlotOrderAndMayGiveNothing(int slot)
    {
        StartOnMap();

        ChestReward.ItemReward reward = Chest(slot, 1f).GetRandomItem(2);

        // With slot 3, the item must have rank 3. With slot -1, no rank can be rolled and the item
        // is null.
        Assert.Equal(slot < 0 ? null : (EquipmentData.rank?)slot, reward.Item ? reward.Item.Rank : (EquipmentData.rank?)null);
    }

    [Theory]
    [InlineData(1f, 2)]
    [InlineData(0f, 0)]
    public void LevelOffsetIsGivenWhenTheOffsetsCoverTheRoll(float chance, int level)
    {
        StartOnMap();

        // Chance 1 always gives the offset of 2. Chance 0 never does, leaving level 0.
        Assert.Equal(level, Chest(0, chance).GetRandomItem(2).Level);
    }

    [Theory]
    [InlineData(0, 500, 0, true, 0, 0)]
    [InlineData(1, 0, 10, true, 0, 0)]
    [InlineData(2, 0, 0, true, 0, 0)]
    [InlineData(0, 499, 10, false, 499, 10)]
    public void PriceOptionChargesItsCurrencyAndTheFreeOneNothing(int option, int gold, int gems, bool given, int goldLeft, int gemsLeft)
    {
        StartOnMap();
        Data.Gold = gold;
        Data.Gems = gems;

        // Examples: option 0 with 500 gold leaves 0 gold. Option 1 takes the 10 gems. Option 2 is
        // free. With 499 gold, option 0 gives nothing and charges nothing.
        ChestReward.ItemReward reward = Chest(0, 0f).GetRandomItem(option);

        Assert.Equal(given, reward.Item != null);
        Assert.Equal(goldLeft, Data.Gold);
        Assert.Equal(gemsLeft, Data.Gems);
    }

    [Theory]
    [InlineData(GameSetup.characterClass.Sword, 0.25)]
    [InlineData(GameSetup.characterClass.SwordAndShield, 0.2)]
    [InlineData(GameSetup.characterClass.Archer, 0.4)]
    public void ItemsFollowTheClassFlagsWithWeaponsTwiceForRangedClasses(GameSetup.characterClass playerClass, double weaponShare)
    {
        StartOnMap();
        Data.Class = playerClass;
        // A fixed seed makes the 600 free draws below repeat exactly, so the share bounds stay
        // stable.
        UnityEngine.Random.InitState(7);
        ChestReward chest = Chest(0, 0f);

        int[] types = new int[5];
        for (int i = 0; i < 600; i++)
        {
            types[(int)chest.GetRandomItem(2).Item.Type]++;
        }

        // The weapon share must lie within 0.06 of the expected value. Shields may only appear for
        // SwordAndShield.
        Assert.InRange(types[(int)EquipmentData.type.Weapon] / 600.0, weaponShare - 0.06, weaponShare + 0.06);
        Assert.Equal(playerClass == GameSetup.characterClass.SwordAndShield, types[(int)EquipmentData.type.Shield] > 0);
    }

    [Fact]
    public void CrystalChestAddsToTheCountOfTheCrystalsName()
    {
        StartOnMap();
        Data.Gems = 20;

        Click("Shop Button");
        // Buying with 20 gems leaves 0, so this chest's gem price is 20.
        Click("Crystal Chest/Buy Gem");
        Click("_chestAnimation");
        Host.Run(70);
        Assert.True(((GameObject)Inspector.Get(Shop, "_crystalRewardContainer")).activeInHierarchy);
        string name = ((Text)Inspector.Get(Shop, "_crystalRewardName")).text;
        Restart(StartOnMap);

        int[] counts = { Data.fireCrystalAmount, Data.iceCrystalAmount, Data.poisonCrystalAmount, Data.lightCrystalAmount };
        Assert.Equal(0, Data.Gems);
        // Assumes Scene.Crystals lists fire, ice, poison and light in the same order as counts.
        // Exactly one crystal is added.
        Assert.Equal(1, counts[Array.FindIndex(Scene.Crystals, c => c.Name == name)]);
        Assert.Equal(1, counts[0] + counts[1] + counts[2] + counts[3]);
    }

    private static SkillTreeController Tree { get { return SkillTreeController.instance; } }

    /// <summary>
    /// Selects the skill node and then presses buy.
    /// </summary>
    private static void BuySkill(string name)
    {
        Click(name);
        Click("buyButton");
    }

    [Fact]
    public void SkillTooDearShowsTheWarningUntilItFades()
    {
        StartOnMap();
        Data.SkillPoints = 1;

        Click("Skills Button");
        BuySkill("Tough Skin");

        // One point is not enough for Tough Skin, so nothing is bought.
        Assert.Equal(1, Data.SkillPoints);
        Assert.Empty(Tree.GetActiveSkills());
        Assert.True(Tree.lowPointsWarning.alpha == 1f && Tree.lowPointsWarning.blocksRaycasts);
        Host.Run(200);
        // After 200 steps the warning has faded out and stops blocking raycasts.
        Assert.True(Tree.lowPointsWarning.alpha <= 0f && !Tree.lowPointsWarning.blocksRaycasts);
    }

    [Fact]
    public void RevertIsOfferedOnlyWhileTheSkillsItUnlockedAreInactiveAndAnAdIsReady()
    {
        StartOnMap();
        Data.SkillPoints = 10;
        Click("Skills Button");
        BuySkill("Tough Skin");
        BuySkill("Sharp Blade");

        Click("Tough Skin");
        // Tough Skin's dependent skill, Sharp Blade, is active, so reverting Tough Skin is not
        // offered.
        Assert.False(Tree.revertButton.activeSelf);
        Click("Sharp Blade");
        Assert.True(Tree.revertButton.activeSelf);
        AppAdvisory.Ads.AdsManager.instance.Ready = false;
        // Reselecting the skill refreshes the button after ads become unavailable.
        Click("Sharp Blade");
        Assert.False(Tree.revertButton.activeSelf);
    }

    [Fact]
    public void SkillStateIsSavedAsLockedAndActivePairsInChildOrder()
    {
        StartOnMap();
        Data.SkillPoints = 10;
        Click("Skills Button");
        BuySkill("Tough Skin");
        BuySkill("Golden Touch");
        Restart(StartOnMap);

        // One pair per skill node in child order. The middle node stays locked and inactive, while
        // both bought skills are unlocked and active. Ten points minus the 5 left means the two
        // skills cost 5 together.
        Assert.Equal(new bool[,] { { false, true }, { true, false }, { false, true } }, Data.SkillsStateArray);
        Assert.Equal(new[] { "Tough Skin", "Golden Touch" }, Array.ConvertAll(Tree.GetActiveSkills(), s => s.name));
        Assert.Equal(1.5f, Data.GoldMultiplier);
        Assert.Equal(5, Data.SkillPoints);
    }
}

using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 2, 3 and 4: save slots through the welcome and file-selection scenes, and progress
/// (experience, level-up rewards, beaten levels, buffs) in the game scene.
/// </summary>
public class SavesTests : GameTest
{
    private static void UntilPlaying()
    {
        RunUntil(() => UFE.IsPlaying && GameManager.Instance && !Object.FindObjectOfType<WelcomeScreen>());
    }

    private static void OpenFiles()
    {
        Click("Files");
        RunUntil(() => GameObject.Find("Slot 1/Label") && Label(1).Length > 0);
    }

    private static string Label(int slot)
    {
        return GameObject.Find("Slot " + slot + "/Label").GetComponent<Text>().text;
    }

    private string SlotFile(int slot)
    {
        return Path.Combine(DataPath, SaveManager._savePath + slot);
    }

    // Job 3: first start, no saves: Continue is dimmed; New Game creates a character in slot 0 and
    // the game scene replaces the welcome scene.
    [Fact]
    public void WelcomeScreenStartsANewGameInTheGameScene()
    {
        Scene = GameScene.Register();
        SceneManager.LoadScene(GameScene.WelcomeScene);
        Host.Step(1f / 60f);
        Assert.True(PlayFabManager.Instance.IsLoggingInPlayfab);
        Assert.False(GameObject.Find("_selectionSection"));
        RunUntil(() => WelcomeScreen.Welcomed);

        Assert.True(PlayFabManager.Instance.IsLoggedInPlayfab);
        Assert.True(GameObject.Find("_selectionSection"));
        CanvasGroup continueButton = GameObject.Find("_continueButton").GetComponent<CanvasGroup>();
        Assert.Equal(0.25f, continueButton.alpha);
        Assert.False(continueButton.interactable);
        Click("New Game");
        RunUntil(() => GameObject.Find("_creationPanel/Archer"));
        Click("_creationPanel/Archer");
        Click("Create");
        UntilPlaying();

        Assert.Equal(GameScene.Name, SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Loading Camera"));
        Assert.Equal(0, SaveManager.SaveFileId);
        Assert.Equal(0, PlayerPrefs.GetInt("LastFile"));
        Assert.Equal(GameSetup.characterClass.Archer, SaveManager.Instance.GameData.Class);
        Assert.Equal("Tutorial", GameManager.Instance.CurrentLevel.Name);
    }

    // Job 2: two slots, each start reading what the last one wrote, the last slot restored and one
    // slot deleted.
    [Fact]
    public void TwoSlotsSurviveRestartsAndOneIsDeleted()
    {
        OpenWelcome();
        Click("New Game");
        RunUntil(() => GameObject.Find("Create"));
        Click("Create");
        UntilPlaying();
        UFE.EndRound(1);
        SaveManager.Data first = SaveManager.Instance.GameData;
        Assert.True(first.Gold > 0);

        Restart(OpenWelcome);
        Assert.Equal(1f, GameObject.Find("_continueButton").GetComponent<CanvasGroup>().alpha);
        OpenFiles();
        Assert.Equal("File 1", Label(1));
        Assert.Equal("Empty", Label(2));
        Click("Slot 2");
        Click("_creationPanel/Archer");
        Click("_creationPanel/Hair 2");
        Click("Hair Colour 4");
        Click("Equipment Colour 2");
        Assert.False(GameObject.Find("Skin Colour 4"));
        Click("Skin Mode");
        Click("Skin Colour 6");
        Click("Create");
        UntilPlaying();
        SaveManager.Data second = SaveManager.Instance.GameData;
        Assert.Equal(1, SaveManager.SaveFileId);
        Assert.Equal(0, second.Gold);
        Assert.Equal(1, second.Hair);
        Assert.Equal(new object[] { Color.blue, 3, Color.red, 1, true, Color.black, 5 }, new object[] { second.HairColor.Color, second.HairColor.ColorIndex,
            second.EquipmentColor[4].Color, second.EquipmentColor[0].ColorIndex, second.SkinColorMode, second.Skin.Color, second.Skin.ColorIndex });

        Restart(OpenWelcome);
        Assert.Equal(1, SaveManager.SaveFileId);
        OpenFiles();
        Click("Slot 2/Delete");
        Assert.Equal("Empty", Label(2));
        Assert.False(File.Exists(SlotFile(1)));
        Click("Slot 1");
        UntilPlaying();

        SaveManager.Data data = SaveManager.Instance.GameData;
        Assert.Equal(0, SaveManager.SaveFileId);
        Assert.Equal(GameSetup.characterClass.Sword, data.Class);
        Assert.Equal(first.Gold, data.Gold);
        Assert.Equal(first.Experience, data.Experience);
    }

    // Job 4: a player past the story wins the first map level: experience raises the level, the
    // level reached pays its rewards, the level is beaten with its stars, and back on the map the
    // level-up panel shows the rewards after the unlock.
    [Fact]
    public void WinningAMapLevelLevelsUpAndThePanelShowsTheRewards()
    {
        StartOnMap();
        PlayLevel(0);
        SaveManager.Data data = SaveManager.Instance.GameData;

        UFE.EndRound(1);
        Assert.Equal(new[] { 100, 1, 100 + 50, 5 + 1, 1 }, new[] { data.Experience, data.PlayerLevel, data.Gold, data.Gems, data.SkillPoints });
        Assert.Equal(new[] { 1, 3 }, new[] { data.MapLevel, data.LevelsData[0].Stars });
        Assert.Equal("技能点: 1", SkillTreeController.instance.skillPointCountText.text);
        Click("Canvas/WinPanel/Continue");
        RunUntil(() => MapManager.Instance.LevelUpPanel.gameObject.activeSelf);

        Assert.Equal(new[] { "1", "2", "100", "5", "1" }, LevelUpTexts());
    }

    private static string[] LevelUpTexts()
    {
        LevelUpPanel panel = MapManager.Instance.LevelUpPanel;
        return new[] { "_fromLevelText", "_toLevelText", "_goldText", "_gemsText", "_skillPointsText" }
            .Select(field => ((Text)Inspector.Get(panel, field)).text).ToArray();
    }

    private static int ExperienceAt(int level)
    {
        return SaveManager.Instance.Setup.PlayerLevelProgress.GetExperienceByLevel(level, false);
    }

    private int FileInt(string tag)
    {
        using (ES2Reader reader = ES2Reader.Create(SaveManager._savePath + SaveManager.SaveFileId))
        {
            return reader.Read<int>(tag);
        }
    }

    // Every level gained is paid at the rate of the level reached (divider 5): 3 -> 7 pays
    // 100 x 2 x 4 gold, 5 x 2 x 4 gems and ceil(8 / 5) x 4 skill points; a second level-up before
    // the panel is seen adds to the same summary.
    [Fact]
    public void LevelUpRewardsGrowWithTheLevelReached()
    {
        StartGame();
        SaveManager.Data data = SaveManager.Instance.GameData;
        data.SetStartExperience(ExperienceAt(3));
        data.Gold = 0;
        data.Gems = 0;
        data.SkillPoints = 0;

        SaveManager.Instance.AddExperience(ExperienceAt(7) - ExperienceAt(3));
        Assert.Equal(7, data.PlayerLevel);
        Assert.Equal(new[] { 800, 40, 8 }, new[] { data.Gold, data.Gems, data.SkillPoints });
        SaveManager.Instance.AddExperience(ExperienceAt(8) - ExperienceAt(7));
        MapManager.Instance.DisplayLevelUp();

        Assert.Equal(new[] { "4", "9", (800 + 200).ToString(), (40 + 10).ToString(), (8 + 2).ToString() }, LevelUpTexts());
    }

    [Fact]
    public void BeatingALevelKeepsTheBestStarsAndTheFurthestLevel()
    {
        StartGame();
        SaveManager save = SaveManager.Instance;

        save.BeatLevel(3, 2);
        save.BeatLevel(1, 3);
        save.BeatLevel(3, 1);

        Assert.Equal(3, save.GameData.MapLevel);
        Assert.Equal(new[] { 3, 0, 2 }, save.GameData.LevelsData.Take(3).Select(level => level.Stars));
    }

    // Buffs add to the multipliers; pay is truncated, and amounts taken away are not multiplied.
    [Fact]
    public void BuffsChangeWhatCurrencyAndExperiencePay()
    {
        StartGame();
        SaveManager save = SaveManager.Instance;
        SaveManager.Data data = save.GameData;
        save.AddGoldMultiplier(0.5f);
        save.AddGemsMultiplier(0.5f);
        save.AddGemsMultiplier(0.5f);
        save.AddExperienceMultiplier(0.5f);
        save.AddCooldownCap(0.1f);
        int gold = data.Gold, gems = data.Gems, experience = data.Experience;

        Assert.Equal(22, save.AddCurrency(new GameSetup.Price(GameSetup.currency.Gold, 15)));
        Assert.Equal(-50, save.AddCurrency(new GameSetup.Price(GameSetup.currency.Gold, -50)));
        Assert.Equal(6, save.AddCurrency(new GameSetup.Price(GameSetup.currency.Gem, 3)));
        Assert.Equal(10, save.AddExperience(7));

        Assert.Equal(gold + 22 - 50, data.Gold);
        Assert.Equal(gems + 6, data.Gems);
        Assert.Equal(experience + 10, data.Experience);
        Assert.Equal(0.1f, data.ExtraCapStats.Cooldown);
    }

    [Theory]
    [InlineData(GameSetup.currency.Gold, 100, true, 0, 5)]
    [InlineData(GameSetup.currency.Gold, 101, false, 100, 5)]
    [InlineData(GameSetup.currency.Gem, 5, true, 100, 0)]
    [InlineData(GameSetup.currency.Gem, 6, false, 100, 5)]
    public void BuyPaysOnlyWhatTheBalanceCovers(GameSetup.currency currency, int cost, bool bought, int goldLeft, int gemsLeft)
    {
        StartGame();
        SaveManager save = SaveManager.Instance;
        save.GameData.Gold = 100;
        save.GameData.Gems = 5;
        GameSetup.Price price = new GameSetup.Price(currency, cost);

        Assert.Equal(bought, save.CanBuy(price));
        Assert.Equal(bought, save.Buy(price));
        Assert.Equal(new[] { goldLeft, gemsLeft }, new[] { save.GameData.Gold, save.GameData.Gems });
    }

    // Saves inside the throttle window are merged into one write 0.5 s later; every call is an
    // attempt, only writes raise OnSave; force writes at once.
    [Fact]
    public void SavesInsideTheThrottleWindowAreMergedIntoOneWrite()
    {
        StartGame();
        Host.Run(120);
        SaveManager save = SaveManager.Instance;
        int attempts = 0, saves = 0;
        save.OnSaveAttempt += () => attempts++;
        save.OnSave += () => saves++;

        save.GameData.Gold = 1;
        save.Save();
        save.GameData.Gold = 2;
        save.Save();
        save.GameData.Gold = 3;
        save.Save();
        Assert.Equal(new[] { 3, 1, 1 }, new[] { attempts, saves, FileInt("Gold") });
        Host.Run(40);
        Assert.Equal(new[] { 2, 3 }, new[] { saves, FileInt("Gold") });

        save.GameData.Gold = 4;
        save.Save();
        save.Save(true);
        Assert.Equal(new[] { 3, 4 }, new[] { saves, FileInt("Gold") });
    }

    // The welcome scene's SaveManager waits for a slot; before it is loaded, and after the slot
    // is switched, no save (forced or on quit) writes a file.
    [Fact]
    public void NothingIsWrittenBeforeASlotIsLoaded()
    {
        OpenWelcome();
        int attempts = 0;
        SaveManager.Instance.OnSaveAttempt += () => attempts++;
        SaveManager.Instance.Save(true);
        Host.Quit();
        Assert.Equal(1, attempts);
        Assert.False(File.Exists(SlotFile(0)));

        SaveManager.Instance.ForceLoad();
        SaveManager.SaveFileId = 3;
        SaveManager.Instance.Save(true);
        Host.Run(120);
        Host.Quit();
        Assert.False(File.Exists(SlotFile(3)));
    }

    // The looks the customization saves stay in the loaded data, so the next full save keeps them.
    [Fact]
    public void CustomizationIsKeptByTheNextFullSave()
    {
        StartGame();
        FileSelectionManager.ColorData white = new FileSelectionManager.ColorData(Color.white, 0);
        SaveManager.Instance.SaveCustomization(Scene.HairStyles[1], white, white, white, white, white, white, white);
        Host.Quit();
        Assert.Equal(1, FileInt("Hair"));
    }

    // A slot written by the file selection holds a few tags; the rest load as defaults (the
    // class's default equipment owned at level 1), and inventories are sized to the database.
    [Fact]
    public void MissingTagsLoadAsDefaults()
    {
        string slot = SaveManager._savePath + 0 + "?tag=";
        ES2.Save((int)GameSetup.characterClass.Archer, slot + "Class");
        ES2.Save(35, slot + "Gold");
        ES2.Save(new[] { 0, 0, 4 }, slot + "Inventory");
        ES2.Save(new int[100], slot + "InventoryCrystal");

        StartGame();

        SaveManager.Data data = SaveManager.Instance.GameData;
        int items = Scene.Equipments.Count;
        Assert.Equal(35, data.Gold);
        Assert.Equal(GameSetup.characterClass.Archer, data.Class);
        Assert.Equal(new[] { items, items }, new[] { data.Inventory.Length, data.InventoryCrystals.Length });
        Assert.Equal(4, data.Inventory[2]);
        Assert.Equal(1, data.Inventory[data.RightWeapon]);
        Assert.Equal(Scene.Find(EquipmentData.type.Weapon, EquipmentData.rank.Standard), data.RightWeaponEquipment);
        Assert.Equal(-1, data.Hair);
        Assert.Equal(Scene.Levels.Length, data.LevelsData.Length);
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { data.ExpMultiplier, data.GoldMultiplier, data.GemsMultiplier });
        Assert.Equal(System.DateTime.MinValue, data.LastRewardAd);
        Assert.Equal(0, data.Experience);
    }

    // Volumes are clamped to 0..1, flags stored as 0/1, and a stored flag other than 1 reads false.
    [Fact]
    public void GlobalSettingsAreClampedAndStoredAsZeroOrOne()
    {
        StartGame();
        SaveManager save = SaveManager.Instance;
        save.GlobalData.SfxVolume = 1.4f;
        save.GlobalData.MusicVolume = -0.2f;
        save.GlobalData.BestAllCategories = true;
        save.Save(true);

        Assert.Equal(new[] { 1f, 0f }, new[] { PlayerPrefs.GetFloat("SfxVolume"), PlayerPrefs.GetFloat("MusicVolume") });
        Assert.Equal(new[] { 1, 0 }, new[] { PlayerPrefs.GetInt("BestAllCategories"), PlayerPrefs.GetInt("TutorialPassedT") });
        PlayerPrefs.SetInt("BestAllCategories", 2);
        save.GlobalDataLoad();
        Assert.False(save.GlobalData.BestAllCategories);
    }
}

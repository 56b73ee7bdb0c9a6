using System;
using LostPolygon.SwiftShadows;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Type = EquipmentData.type;
using Rank = EquipmentData.rank;

/// <summary>
/// Jobs 13, 15 and 16: the inventory, the debug menu and the UI helpers, as a player uses them.
/// </summary>
public class InventoryTests : GameTest
{
    private static Inventory Inv { get { return Inventory.Instance; } }

    private static EquipmentBase Preview { get { return PreviewSystem.Instance.GetComponentInChildren<EquipmentBase>(); } }

    private static Debugger Menu { get { return UnityEngine.Object.FindObjectOfType<Debugger>(); } }

    private static T Part<T>(object owner, string field)
    {
        return (T)Inspector.Get(owner, field);
    }

    private static void Category(int button)
    {
        Click(Part<GameObject[]>(Inv, "_categoryButtons")[button]);
    }

    /// <summary>Clicks buttons of the debug menu, opened first if closed.</summary>
    private static void MenuClicks(params string[] buttons)
    {
        if (!Part<GameObject>(Menu, "_menuPanel").activeSelf)
        {
            Click("Debug Button");
        }
        Array.ForEach(buttons, button => Click("_menuPanel/" + button));
    }

    private static void ColorBlock(string builder, int index)
    {
        Click(Part<ColorBlocksBuilder>(Inv, builder).ColorBlocks[index].gameObject);
    }

    private static InventoryUIItem Row(object item)
    {
        return Array.Find(Inv.SelectedGroup.GetComponentsInChildren<InventoryUIItem>(), row => item is Hair ? ((HairUIItem)row).Hair == item : row.Equipment == item);
    }

    private static T Row<T>(string panel, string name) where T : Component
    {
        return Array.Find(Part<GameObject>(Menu, panel).GetComponentsInChildren<T>(), row => Part<Text>(row, "_name").text == name);
    }

    private static void ClickRow<T>(string panel, string name, string button) where T : Component
    {
        Click(Array.Find(Row<T>(panel, name).GetComponentsInChildren<Button>(), child => child.name == button).gameObject);
    }

    /// <summary>
    /// Quits (the game saves) and reads a tag back from the slot file.
    /// </summary>
    private static T Saved<T>(string tag)
    {
        Host.Quit();
        return ES2Reader.Create(SaveManager._savePath + SaveManager.SaveFileId).Read<T>(tag);
    }

    private void OpenInventory()
    {
        StartGame();
        Click("Inventory Button");
        Assert.True(Inv.Opened);
    }

    // Job 13: the inventory opens on the right weapon; the player compares and equips a rare sword,
    // upgrades it (short of gems, then with them), colours the helmet and picks a hair style.
    [Fact]
    public void InventoryEquipsUpgradesAndColoursWhatThePlayerPicks()
    {
        StartGame();
        EquipmentData standard = Scene.Find(Type.Weapon, Rank.Standard), rare = Scene.Find(Type.Weapon, Rank.Rare);
        // A chest gave the player a rare sword.
        Data.UpgradeEquipment(rare, 1);
        Click("Inventory Button");
        Assert.Equal(standard, Inv.SelectedGroup.SelectedEquipment);
        Assert.Null(Row(Scene.Find(Type.Weapon, Rank.Epic)));
        Click("_showAllItemsButton");
        Assert.NotNull(Row(Scene.Find(Type.Weapon, Rank.Epic)));

        Click(Row(rare).Toggle.gameObject);
        ItemSelector compare = Part<ItemSelector>(Inv, "_itemSelectionPanel");
        Assert.True(compare.gameObject.activeSelf);
        Assert.Equal(new[] { standard, rare, rare }, new[] { compare.ItemA, compare.ItemB, compare.BestItem });
        Click("Equip Best");
        Assert.Equal(rare, Preview.RightWeapon.EquipmentData);
        Assert.Equal(new[] { true, false }, new[] { Row(rare).Toggle.isOn, Row(standard).Toggle.isOn });
        // A click on the equipped row keeps it on.
        Click(Row(rare).Toggle.gameObject);
        Assert.True(Row(rare).Toggle.isOn);

        Click("Upgrade");
        Assert.Equal("10", Part<Text>(Inv, "_upgradeCostText").text);
        Click("Buy Upgrade");
        Assert.Equal("Not enough gems to upgrade this item.", ShownMessage);
        Assert.Equal("Buy Gems", GameObject.Find("MessagesManager/_panel/_actionButton/_actionButtonText").GetComponent<Text>().text);
        Click("MessagesManager/_panel/_actionButton");
        Assert.False(Inv.Opened);
        Assert.True(Part<GameObject>(ShopManager.Instance, "_iapPanel").activeInHierarchy);
        // Gems bought in the shop's gems tab; back to the inventory.
        Data.Gems = 15;
        Click("Inventory Button");
        Click("Upgrade");
        Click("Buy Upgrade");
        Assert.Equal(new[] { 2, 5 }, new[] { Data.GetEquipmetLevel(rare), Data.Gems });

        Category(2);
        Click("Colour");
        ColorBlock("_equipmentColorBlocks", 1);
        Assert.Equal(Color.red, Part<Color>(Preview.Helmet, "_color"));
        Category(5);
        Click(Row(Scene.HairStyles[1]).Toggle.gameObject);
        Assert.Equal(Scene.HairStyles[1], Part<Hair>(Preview, "_hair"));
        Click("Colour");
        ColorBlock("_equipmentColorBlocks", 3);
        Assert.Equal(Color.blue, Part<Color>(Preview, "_hairColor"));
        Click("Default Colour");
        Assert.Equal(Color.white, Part<Color>(Preview, "_hairColor"));

        Inv.RotateCharacter(new PointerEventData(EventSystem.current) { delta = new Vector2(3f, 0f) });
        Host.Run(60);
        Assert.Equal(330f, Preview.transform.rotation.eulerAngles.y, 1);

        Assert.Equal(rare.Id, Saved<int>("RightWeapon"));
        Assert.Equal(1, Saved<int>("Hair"));
        Assert.Equal(Color.red, Saved<ColorSettings[]>("EquipmentColor")[0].Color);
    }

    // Job 15: the debug menu's buttons change the save; picking a class reloads the scene with it,
    // and the FPS counter choice outlives the reload.
    [Fact]
    public void DebugMenuChangesTheSaveAndSwitchesTheClass()
    {
        StartGame();
        MenuClicks("+1000 Gold", "+100 Gems", "+1 Infinite Level", "+1 Map Level", "+1 Skill Point", "+10 Crystals");
        Assert.Equal(10, Data.iceCrystalAmount);
        MenuClicks("Reset Crystals", "Reset Skills", "Graphics", "Time");
        Click("_graphicsPanel/Shadows");
        // A drag moves a slider's value.
        GameObject.Find("_timePanel/Max FPS").GetComponent<Slider>().value = 30.5f;
        GameObject.Find("_timePanel/Fixed Time Step").GetComponent<Slider>().value = 0.01f;
        Assert.Equal(new object[] { 0, 0, false, 30, 0.01f }, new object[] { Data.iceCrystalAmount, Data.SkillPoints,
            UnityEngine.Object.FindObjectOfType<ShadowsCameraEvents>().enabled, Application.targetFrameRate, Time.fixedDeltaTime });
        MenuClicks("Items");
        ClickRow<DebugInventoryItem>("_inventory", "Rare Weapon", "+1");
        MenuClicks("Crystals");
        ClickRow<DebugInventoryCrystalItem>("_inventoryCrystal", "Standard Weapon", "Next");
        Assert.Equal("Fire Crystal", Part<Text>(Row<DebugInventoryCrystalItem>("_inventoryCrystal", "Standard Weapon"), "_crystal").text);
        Assert.True(GameObject.Find(Preview.name + "/_rightWeapon/Fire Particles(Clone)"));
        // Hidden particles are shown again.
        Click("_graphicsPanel/Particles");
        Assert.False(GameObject.Find(Preview.name + "/_rightWeapon/Fire Particles(Clone)"));
        Click("_graphicsPanel/Particles");
        Assert.True(GameObject.Find(Preview.name + "/_rightWeapon/Fire Particles(Clone)"));
        MenuClicks("FPS");
        // Back to the map: the story is not over, so the map start runs again in a new scene. The level-up is
        // paid once: the reloaded scene's SaveManager copy destroys itself before its Start loads the slot.
        MenuClicks("+100 Experience");
        Host.Step(1f / 60f);

        // The class list skips the enum's first value; the reloaded scene's list keeps the new class
        // and does not reload again.
        Dropdown classes = Part<Dropdown>(Menu, "_classesDropdown");
        Assert.Equal(new[] { "Sword", "SwordAndShield", "Archer", "Fighter", "Mage" }, classes.options.ConvertAll(option => option.text));
        Assert.Equal(0, classes.value);
        classes.value = 1;
        Host.Step(1f / 60f);
        Host.Step(1f / 60f);
        Inventory reloaded = Inv;
        Host.Run(5);

        Assert.Same(reloaded, Inv);
        Assert.Equal(1, Part<Dropdown>(Menu, "_classesDropdown").value);
        Assert.Equal(GameSetup.characterClass.SwordAndShield, Data.Class);
        Assert.True(Part<GameObject>(Menu, "_fpsCounter").activeSelf);
        Assert.True(Part<GameObject[]>(Inv, "_categoryButtons")[0].activeSelf);
        Assert.Equal(new[] { 1100, 105, 1, 1, 1, 1, 100 }, new[] { Data.Gold, Data.Gems, Data.SkillPoints, Data.InfiniteLevel,
            Data.MapLevel, Data.GetEquipmetLevel(Scene.Find(Type.Weapon, Rank.Rare)), Data.Experience });
        Assert.Equal((int)GameSetup.characterClass.SwordAndShield, Saved<int>("Class"));
        Assert.Equal(1, Saved<int[]>("InventoryCrystal")[Scene.Find(Type.Weapon, Rank.Standard).Id]);
    }

    // Job 16: after a game was played (started from the welcome screen), the inventory counts as an
    // open panel while shown; its button plays its sound; a yes/no box answers once; the FPS
    // counter shows the frame time and its colour.
    [Fact]
    public void UIHelpersWorkOnceAGameWasPlayed()
    {
        StartGame();
        Host.Quit();
        Host.Reset();
        OpenWelcome();
        Click("_continueButton");
        RunUntil(() => WelcomeScreen.GamePlayed && UFE.IsPlaying && !UnityEngine.Object.FindObjectOfType<WelcomeScreen>());

        Click("Inventory Button");
        Assert.True(UIManager.Instance.PanelOpen);
        Assert.Equal(new[] { "Click" }, Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.clip.name));
        Click("_container/Close");
        Assert.False(UIManager.Instance.PanelOpen);

        // A friend request: its yes is the one answer (the no after it denies nothing).
        string me = PlayFabManager.Instance.PlayFabID;
        PlayFabServer.AddPlayer("FRIEND", "Buddy");
        PlayFabServer.SendFriendRequest("FRIEND", me);
        Click("Multiplayer Button");
        Host.Run(3);
        Click("YesNoBox/Yes");
        Click("YesNoBox/No");
        Host.Run(3);
        Assert.Equal(new[] { "Accepted" }, PlayFabServer.Tags(me, "FRIEND"));
        // A reply that asks again gets the next answer.
        YesNoBox box = GameObject.Find("YesNoBox").GetComponent<YesNoBox>();
        bool? again = null;
        box.ShowTextBox("Sure?", sure => box.ShowTextBox("Really?", really => again = really));
        Click("YesNoBox/Yes");
        Click("YesNoBox/No");
        Assert.False(again);

        MenuClicks("FPS");
        Host.Run(125);
        Text fps = Part<Text>(Part<GameObject>(Menu, "_fpsCounter").GetComponent<FPSCounter>(), "_text");
        Assert.Equal("16.7 ms (60 fps)", fps.text);
        Assert.Equal(Color.green, fps.color);
    }

    [Theory]
    [InlineData(3, Inventory.inventoryGroup.Armor)]
    [InlineData(5, Inventory.inventoryGroup.Hair)]
    public void CategoryButtonShowsItsGroupAndColoursItsSlot(int button, Inventory.inventoryGroup group)
    {
        OpenInventory();
        Category(button);
        Assert.Equal(group, Part<Inventory.inventoryGroup>(Inv.SelectedGroup, "_group"));
        Assert.True(Inv.SelectedGroup.gameObject.activeSelf);

        ColorBlock("_equipmentColorBlocks", 3);
        ColorSettings saved = group == Inventory.inventoryGroup.Hair ? Data.HairColor : Data.EquipmentColor[(int)group];
        Assert.Equal(3, saved.ColorIndex);
        Assert.Equal(Color.blue, saved.Color);
    }

    [Fact]
    public void EquipBestTakesTheStrongestOwnedItemAndKeepsTheFirstOnATie()
    {
        StartGame();
        Data.UpgradeEquipment(Scene.Find(Type.Weapon, Rank.Standard), 52);
        Data.UpgradeEquipment(Scene.Find(Type.Weapon, Rank.Epic), 1);
        Data.UpgradeEquipment(Scene.Find(Type.Armor, Rank.Rare), 1);
        Assert.Equal(Scene.Find(Type.Weapon, Rank.Standard).GetStrenghtByLevel(53, true), Scene.Find(Type.Weapon, Rank.Epic).GetStrenghtByLevel(1, true));
        Click("Inventory Button");

        Click(Part<Toggle>(Inv, "_bestAllCategoriesToggle").gameObject);

        Assert.Equal(Scene.Find(Type.Weapon, Rank.Standard).Id, Data.RightWeapon);
        Assert.Equal(Scene.Find(Type.Armor, Rank.Rare).Id, Data.Armor);
        Assert.True(SaveManager.Instance.GlobalData.BestAllCategories);
        Click(Part<Toggle>(Inv, "_bestAllCategoriesToggle").gameObject);
        Assert.False(SaveManager.Instance.GlobalData.BestAllCategories);
    }

    [Fact]
    public void ItemsOfAnotherClassAreNeitherListedNorEquipped()
    {
        StartGame();
        EquipmentData shield = Scene.Find(Type.Shield, Rank.Mythic);
        Data.UpgradeEquipment(shield, 1);
        Click("Inventory Button");
        // The shield tab is hidden; no tab the player can click lists the shield, even showing all items.
        Assert.False(Part<GameObject[]>(Inv, "_categoryButtons")[0].activeSelf);
        Click("_showAllItemsButton");
        foreach (GameObject button in Array.FindAll(Part<GameObject[]>(Inv, "_categoryButtons"), button => button.activeSelf))
        {
            Click(button);
            Assert.Null(Row(shield));
        }

        Click(Part<Toggle>(Inv, "_bestAllCategoriesToggle").gameObject);
        Assert.Equal(-1, Data.LeftWeapon);
    }

    [Theory]
    [InlineData(0, "")]
    [InlineData(1, "10")]
    [InlineData(50, "")]
    public void UpgradePanelOpensOnlyForAnOwnedItemWithAPrice(int level, string cost)
    {
        StartGame();
        EquipmentData rare = Scene.Find(Type.Weapon, Rank.Rare);
        Data.UpgradeEquipment(rare, level);
        Data.RightWeapon = rare.Id;
        Click("Inventory Button");

        Click("Upgrade");

        Assert.Equal(cost != "", Part<GameObject>(Inv, "_upgradePanel").activeSelf);
        Assert.Equal(cost, Part<Text>(Inv, "_upgradeCostText").text);
    }

    // The skin mode toggle: one click picks the colour palette, a second one the skin palette again.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void SkinBlocksFollowTheSkinMode(int clicks)
    {
        OpenInventory();
        for (int click = 0; click < clicks; click++)
        {
            Click(Part<Toggle>(Inv, "_skinModeToggle").gameObject);
        }
        bool skinMode = clicks == 1;
        Click("Skin Colour");

        ColorBlock("_skinColorBlocks", 2);

        Color expected = skinMode ? Color.green : Scene.Setup.ColorPickerSkinColors[2];
        Assert.Equal(new object[] { skinMode, 2, expected, expected }, new object[] { Data.SkinColorMode, Data.Skin.ColorIndex, Data.Skin.Color, Part<Color>(Preview, "_skinColor") });
    }

    // Opening a slot's picker moves its slider to the slot's value and sets the picker from the
    // slot; that writes no colour into the slot.
    [Fact]
    public void OpeningTheColourPickerKeepsTheSlotsSavedColour()
    {
        OpenInventory();
        Category(2);
        Click("Colour");
        ColorBlock("_equipmentColorBlocks", 1);
        Part<Slider>(Inv, "_color2Slider").value = 0.25f;
        Host.Step(1f / 60f);
        Color helmet = new Color(0.5f, 0f, 0f);
        Assert.Equal(helmet, Data.EquipmentColor[0].Color);

        Category(3);
        Click("Colour");
        Host.Step(1f / 60f);
        Assert.Equal(Color.white, Data.EquipmentColor[3].Color);
        Category(2);
        Click("Colour");
        Host.Step(1f / 60f);

        Assert.Equal(new object[] { 0.25f, helmet, helmet, Color.white }, new object[] { Part<Slider>(Inv, "_color2Slider").value,
            Data.EquipmentColor[0].Color, Part<Color>(Preview.Helmet, "_color"), Part<Color>(Preview.Armor, "_color") });
    }

    [Theory]
    [InlineData(4, "Next", 0, "None")]
    [InlineData(0, "Previous", 0, "None")]
    [InlineData(3, "Next", 4, "Light Crystal")]
    public void DebugCrystalRowWrapsCrystalIdsToNone(int start, string button, int expected, string label)
    {
        StartGame();
        EquipmentData sword = Scene.Find(Type.Weapon, Rank.Standard);
        Data.SetCrystalEquipment(sword, start);
        MenuClicks("Crystals");

        ClickRow<DebugInventoryCrystalItem>("_inventoryCrystal", sword.Name, button);

        Assert.Equal(expected, Data.InventoryCrystals[sword.Id]);
        Assert.Equal(label, Part<Text>(Row<DebugInventoryCrystalItem>("_inventoryCrystal", sword.Name), "_crystal").text);
    }
}

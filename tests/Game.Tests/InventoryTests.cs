using System;
using System.Collections.Generic;
using LostPolygon.SwiftShadows;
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
        Part<GameObject[]>(Inv, "_categoryButtons")[button].GetComponent<Button>().onClick.Invoke();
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
        Inv.DisplayAllItems(true);
        Assert.NotNull(Row(Scene.Find(Type.Weapon, Rank.Epic)));

        Click(Row(rare).Toggle.gameObject);
        ItemSelector compare = Part<ItemSelector>(Inv, "_itemSelectionPanel");
        Assert.True(compare.gameObject.activeSelf);
        Assert.Equal(new[] { standard, rare, rare }, new[] { compare.ItemA, compare.ItemB, compare.BestItem });
        Inv.EquipItem(2);
        Assert.Equal(rare, Preview.RightWeapon.EquipmentData);
        Assert.Equal(new[] { true, false }, new[] { Row(rare).Toggle.isOn, Row(standard).Toggle.isOn });

        Inv.OpenUpgradePanel(true);
        Assert.Equal("10", Part<Text>(Inv, "_upgradeCostText").text);
        Inv.UpgradeItem();
        Assert.Equal("Not enough gems to upgrade this item.", GameObject.Find("MessagesManager/_panel/_messageText").GetComponent<Text>().text);
        Assert.Equal("Buy Gems", GameObject.Find("MessagesManager/_panel/_actionButton/_actionButtonText").GetComponent<Text>().text);
        Click("MessagesManager/_panel/_actionButton");
        Assert.False(Inv.Opened);
        Assert.True(Part<GameObject>(ShopManager.Instance, "_iapPanel").activeInHierarchy);
        // Gems bought in the shop's gems tab; back to the inventory.
        Data.Gems = 15;
        Click("Inventory Button");
        Inv.OpenUpgradePanel(true);
        Inv.UpgradeItem();
        Assert.Equal(new[] { 2, 5 }, new[] { Data.GetEquipmetLevel(rare), Data.Gems });

        Category(2);
        Click("Colour");
        ColorBlock("_equipmentColorBlocks", 1);
        Assert.Equal(Color.red, Preview.Helmet.Color);
        Category(5);
        Click(Row(Scene.HairStyles[1]).Toggle.gameObject);
        Assert.Equal(Scene.HairStyles[1], Preview.Hair);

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
        Menu.SwitchMenu();
        Menu.AddGold(500);
        Menu.AddGems(20);
        Menu.SetInfiniteLevel(3);
        Menu.SetMapLevel(1);
        Menu.AddSkillPoints(2);
        Menu.AddCrystals(4);
        Assert.Equal(4, Data.iceCrystalAmount);
        Menu.ResetCrystals();
        Menu.ResetSkills();
        Menu.DisplayShadows(false);
        Menu.SetMaxFPS(30.5f);
        Menu.SetFixedTimeStep(0.01f);
        Assert.Equal(new object[] { 0, 0, false, 30, 0.01f }, new object[] { Data.iceCrystalAmount, Data.SkillPoints,
            UnityEngine.Object.FindObjectOfType<ShadowsCameraEvents>().enabled, Application.targetFrameRate, Time.fixedDeltaTime });
        Menu.SwitchInventory();
        Row<DebugInventoryItem>("_inventory", "Rare Weapon").AddUpgrade(1);
        Menu.SwitchInventoryCrystal();
        Row<DebugInventoryCrystalItem>("_inventoryCrystal", "Standard Weapon").SwitchCrystal(1);
        Assert.Equal("Fire Crystal", Part<Text>(Row<DebugInventoryCrystalItem>("_inventoryCrystal", "Standard Weapon"), "_crystal").text);
        Assert.True(GameObject.Find(Preview.name + "/_rightWeapon/Fire Particles(Clone)"));
        Menu.SwitchFps();
        // Back to the map: the story is not over, so the map start runs again in a new scene. The level-up is
        // paid once: the reloaded scene's SaveManager copy destroys itself before its Start loads the slot.
        Menu.AddExperience(100);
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
        Assert.Equal(new[] { 600, 25, 1, 3, 1, 1, 100 }, new[] { Data.Gold, Data.Gems, Data.SkillPoints, Data.InfiniteLevel,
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
        Inv.Open(false);
        Assert.False(UIManager.Instance.PanelOpen);

        Click("Multiplayer Button");
        YesNoBox box = UnityEngine.Object.FindObjectOfType<YesNoBox>();
        GameObject yes = Array.Find(box.GetComponentsInChildren<Button>(), button => button.name == "Yes").gameObject;
        List<bool> answers = new List<bool>();
        box.ShowTextBox("Accept the invite?", answers.Add);
        Click(yes);
        Click(yes);
        Assert.Equal(new[] { true }, answers);

        Menu.SwitchFps();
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
        Data.UpgradeEquipment(Scene.Find(Type.Shield, Rank.Mythic), 1);
        Click("Inventory Button");
        Assert.False(Part<GameObject[]>(Inv, "_categoryButtons")[0].activeSelf);
        Inv.DisplayAllItems(true);
        Category(0);
        Assert.Single(Inv.SelectedGroup.GetComponentsInChildren<InventoryUIItem>());

        Inv.EquipBestAllCategories();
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

        Inv.OpenUpgradePanel(true);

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
        Assert.Equal(new object[] { skinMode, 2, expected, expected }, new object[] { Data.SkinColorMode, Data.Skin.ColorIndex, Data.Skin.Color, Preview.SkinColor });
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
            Data.EquipmentColor[0].Color, Preview.Helmet.Color, Preview.Armor.Color });
    }

    [Theory]
    [InlineData(4, 1, 0, "None")]
    [InlineData(0, -1, 0, "None")]
    [InlineData(3, 1, 4, "Light Crystal")]
    public void DebugCrystalRowWrapsCrystalIdsToNone(int start, int step, int expected, string label)
    {
        StartGame();
        EquipmentData sword = Scene.Find(Type.Weapon, Rank.Standard);
        Data.SetCrystalEquipment(sword, start);
        Menu.SwitchMenu();
        Menu.SwitchInventoryCrystal();

        Row<DebugInventoryCrystalItem>("_inventoryCrystal", sword.Name).SwitchCrystal(step);

        Assert.Equal(expected, Data.InventoryCrystals[sword.Id]);
        Assert.Equal(label, Part<Text>(Row<DebugInventoryCrystalItem>("_inventoryCrystal", sword.Name), "_crystal").text);
    }
}

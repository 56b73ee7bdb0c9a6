/*
 * Wires the inventory, the debug menu and their controls while the scene is built, and gives the
 * fire crystal its weapon particles. BuildInventoryScreens finds the Inventory and Debugger
 * objects and reads their existing fields through Inspector.Get. It then attaches listeners that
 * call back into Inventory, ColorPicker, ItemSelector and Debugger methods. Each loop copies its
 * index into a local before building the lambda, so every button keeps its own value.
 * DebugRowButtons turns the rows' one-argument calls into argument-free methods that a button can
 * take.
 */
using System;
using System.Collections.Generic;
using LostPolygon.SwiftShadows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the inventory (its preview scene, buttons, toggles and sliders), the debug menu
/// with its buttons, toggles, sliders, inventory rows and FPS counter, and the map's inventory button.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Only the first crystal gets a particle asset, so Crystals must have at least one entry or
    /// the index fails.
    /// </summary>
    partial void CreateInventoryAssets()
    {
        // The fire crystal lights the weapon that carries it.
        GameObject fireParticles = Host.CreatePrefab("Fire Particles");
        fireParticles.AddComponent<ParticleSystem>();
        // The calls are nested: the inner Inspector.Set returns the filled ResourceAsset, and the
        // outer call stores it as _weaponParticles.
        Inspector.Set(Crystals[0], "_weaponParticles", Inspector.Set(new ResourceAsset(), "_asset", fireParticles));
    }

    partial void BuildInventoryScreens(Canvas canvas)
    {
        // The preview scene: slot 1 holds the inventory's character.
        PreviewSystem preview = Inspector.Add<PreviewSystem>("PreviewSystem");
        // Array.ConvertAll keeps the order, so _slots[i] is the transform of the i-th object that
        // Children returns.
        Inspector.Set(preview, "_slots", Array.ConvertAll(Children(preview.transform, "Preview Slot", 2), slot => slot.transform));

        // Takes the first Inventory under the canvas; the rest of the method needs one to be
        // there.
        Inventory inventory = canvas.GetComponentInChildren<Inventory>();
        Inspector.Set(inventory, "_selectItem", Sound("Select Item"));
        Inspector.Set(inventory, "_selectCategory", Sound("Select Category"));
        Inspector.Set(inventory, "_cannotUpgradeMessage", "Not enough gems to upgrade this item.");
        // The category objects already exist in the inventory; each one gets a new Button that
        // selects its group by index.
        GameObject[] categories = (GameObject[])Inspector.Get(inventory, "_categoryButtons");
        for (int i = 0; i < categories.Length; i++)
        {
            // Copy of i: a lambda that captured i itself would read the loop's final value, so
            // every button would pass categories.Length.
            int button = i;
            categories[i].AddComponent<Button>().onClick.AddListener(() => inventory.SelectGroup(button));
        }
        ((Toggle)Inspector.Get(inventory, "_bestAllCategoriesToggle")).onValueChanged.AddListener(inventory.BestAllCategories);
        ((Toggle)Inspector.Get(inventory, "_skinModeToggle")).onValueChanged.AddListener(inventory.SetSkinColorMode);
        ColorPicker equipmentPicker = (ColorPicker)Inspector.Get(inventory, "_equipmentColorPicker");
        ColorPicker skinPicker = (ColorPicker)Inspector.Get(inventory, "_skinColorPicker");
        ((Slider)Inspector.Get(inventory, "_color1Slider")).onValueChanged.AddListener(equipmentPicker.OnSlider1);
        ((Slider)Inspector.Get(inventory, "_color2Slider")).onValueChanged.AddListener(equipmentPicker.OnSlider2);
        ((Slider)Inspector.Get(inventory, "_skinColorSlider")).onValueChanged.AddListener(skinPicker.OnSlider2);
        // While shown, the inventory is an open panel for the UI manager.
        GameObject container = (GameObject)Inspector.Get(inventory, "_container");
        container.AddComponent<UIPanel>();
        AddButton("Colour", container.transform, () => inventory.OpenEquipmentColorPicker(true));
        AddButton("Skin Colour", container.transform, () => inventory.OpenSkinColorPicker(true));
        AddButton("Close", container.transform, () => inventory.Open(false));
        AddButton("Upgrade", container.transform, () => inventory.OpenUpgradePanel(true));
        Transform upgradePanel = ((GameObject)Inspector.Get(inventory, "_upgradePanel")).transform;
        // Method groups go straight in as listeners when no argument is needed; lambdas are used
        // when an argument such as true or false must be fixed.
        AddButton("Buy Upgrade", upgradePanel, inventory.UpgradeItem);
        AddButton("Close", upgradePanel, () => inventory.OpenUpgradePanel(false));
        AddButton((GameObject)Inspector.Get(inventory, "_showAllItemsButton"), () => inventory.DisplayAllItems(true));
        // Fields are looked up by string, so this name must keep its spelling exactly as written.
        AddButton((GameObject)Inspector.Get(inventory, "_showUnlcokedItemsButton"), () => inventory.DisplayAllItems(false));
        // The comparison panel: keep the equipped item (0), take the picked one (1) or the stronger one (2).
        ItemSelector selector = (ItemSelector)Inspector.Get(inventory, "_itemSelectionPanel");
        string[] choices = { "Keep Current", "Equip New", "Equip Best" };
        for (int i = 0; i < choices.Length; i++)
        {
            int choice = i;
            // The captured choice is the index in choices, so "Equip Best" passes 2.
            AddButton(choices[i], selector.transform, () => inventory.EquipItem(choice));
        }
        AddButton("Close", selector.transform, selector.Close);
        Transform equipmentColours = ((GameObject)Inspector.Get(inventory, "_equipmentColorPickerContainer")).transform;
        Transform skinColours = ((GameObject)Inspector.Get(inventory, "_skinColorPickerContainer")).transform;
        AddButton("Default Colour", equipmentColours, inventory.SetDefaultColor);
        // Each Done button both saves and closes its picker; the listeners run in the order they
        // were added, so the save comes first.
        AddButton("Done", equipmentColours, inventory.Save).onClick.AddListener(() => inventory.OpenEquipmentColorPicker(false));
        AddButton("Done", skinColours, inventory.Save).onClick.AddListener(() => inventory.OpenSkinColorPicker(false));

        // The map's button that opens the inventory, with a click sound.
        Button inventoryButton = Inspector.Add<Button>("Inventory Button", canvas.transform);
        inventoryButton.onClick.AddListener(() => inventory.Open(true));
        Inspector.Set(inventoryButton.gameObject.AddComponent<UISound>(), "_sound", Sound("Click"));

        GameObject debugObject = Child(canvas.transform, "Debugger");
        Debugger debugger = debugObject.AddComponent<Debugger>();
        FPSCounter fps = Inspector.Add<FPSCounter>("FPS Counter", debugObject.transform);
        Gradient colors = new Gradient();
        // The FPS counter's gradient runs from red at key 0 to green at key 1.
        colors.colorKeys = new GradientColorKey[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) };
        Inspector.Set(fps, "_colors", colors);
        Inspector.Set(debugger, "_fpsCounter", fps.gameObject);
        // Wire comes before the Inspector.Get calls below, which read the debugger's _inventory,
        // _menuPanel and other panel fields.
        Inspector.Wire(debugger);
        Transform rows = ((GameObject)Inspector.Get(debugger, "_inventory")).transform;
        Transform crystalRows = ((GameObject)Inspector.Get(debugger, "_inventoryCrystal")).transform;
        // One template row per list; its buttons are bound to the row itself through the
        // DebugRowButtons extension methods, and the row is then stored as the debugger's
        // template.
        DebugInventoryItem row = Inspector.Add<DebugInventoryItem>("Item Row", rows);
        AddButton("+1", row.transform, row.AddLevel);
        AddButton("-1", row.transform, row.RemoveLevel);
        DebugInventoryCrystalItem crystalRow = Inspector.Add<DebugInventoryCrystalItem>("Crystal Row", crystalRows);
        AddButton("Next", crystalRow.transform, crystalRow.NextCrystal);
        AddButton("Previous", crystalRow.transform, crystalRow.PreviousCrystal);
        Inspector.Set(debugger, "_itemTemplate", row);
        Inspector.Set(debugger, "_itemCrystalTemplate", crystalRow);
        ((Dropdown)Inspector.Get(debugger, "_classesDropdown")).onValueChanged.AddListener(debugger.SelectClass);

        // The debug menu: a button opens it; a button per fixed amount, the panels' buttons, toggles and sliders.
        AddButton("Debug Button", canvas.transform, debugger.SwitchMenu);
        Transform menu = ((GameObject)Inspector.Get(debugger, "_menuPanel")).transform;
        AddButton("+1000 Gold", menu, () => debugger.AddGold(1000));
        AddButton("+100 Gems", menu, () => debugger.AddGems(100));
        AddButton("+100 Experience", menu, () => debugger.AddExperience(100));
        AddButton("+1 Skill Point", menu, () => debugger.AddSkillPoints(1));
        AddButton("Reset Skills", menu, debugger.ResetSkills);
        AddButton("+10 Crystals", menu, () => debugger.AddCrystals(10));
        AddButton("Reset Crystals", menu, debugger.ResetCrystals);
        AddButton("+1 Map Level", menu, () => debugger.SetMapLevel(1));
        AddButton("-1 Map Level", menu, () => debugger.SetMapLevel(-1));
        AddButton("+1 Infinite Level", menu, () => debugger.SetInfiniteLevel(1));
        AddButton("-1 Infinite Level", menu, () => debugger.SetInfiniteLevel(-1));
        AddButton("Unlock All Items", menu, debugger.UnlockAllItems);
        AddButton("Items", menu, debugger.SwitchInventory);
        AddButton("Crystals", menu, debugger.SwitchInventoryCrystal);
        AddButton("FPS", menu, debugger.SwitchFps);
        AddButton("Resolution", menu, debugger.OpenResolutionPanel);
        AddButton("Graphics", menu, debugger.OpenGraphicsPanel);
        AddButton("Time", menu, debugger.SwitchTimePanel);
        Dropdown resolutions = Inspector.Add<Dropdown>("Resolutions", ((GameObject)Inspector.Get(debugger, "_resolutionPanel")).transform);
        // Two fixed options; SetResolution receives the selected index, 0 for 1920x1080 and 1 for
        // 1280x720.
        resolutions.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("1920x1080"), new Dropdown.OptionData("1280x720") };
        resolutions.onValueChanged.AddListener(debugger.SetResolution);
        Transform graphics = ((GameObject)Inspector.Get(debugger, "_graphicsPanel")).transform;
        // shown and display are parallel arrays: the toggle named shown[i] drives display[i], so
        // both must keep the same length and order.
        string[] shown = { "Meshes", "Skinned Meshes", "Sprites", "Particles", "Shadows", "Animators" };
        UnityAction<bool>[] display = { debugger.DisplayMeshes, debugger.DisplaySkinnedMeshes, debugger.DisplaySprites, debugger.DisplayParticles,
            debugger.DisplayShadows, debugger.EnableAnimators };
        for (int i = 0; i < shown.Length; i++)
        {
            Toggle toggle = Inspector.Add<Toggle>(shown[i], graphics);
            // isOn is set before the listener is added, so this starting value is never sent to
            // the debugger.
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(display[i]);
        }
        Transform time = ((GameObject)Inspector.Get(debugger, "_timePanel")).transform;
        Slider maxFps = Inspector.Add<Slider>("Max FPS", time);
        // The range is 0 to 120, starting at 60; as with the toggles, the value is set before the
        // listener, so SetMaxFPS is not called with it.
        maxFps.maxValue = 120f;
        maxFps.value = 60f;
        maxFps.onValueChanged.AddListener(debugger.SetMaxFPS);
        Slider timeStep = Inspector.Add<Slider>("Fixed Time Step", time);
        // The time step slider runs from 0 to 0.1 and starts at 0.02.
        timeStep.maxValue = 0.1f;
        timeStep.value = 0.02f;
        timeStep.onValueChanged.AddListener(debugger.SetFixedTimeStep);

        // The blob shadows the debug menu switches: the camera's shadow events and the shadows' manager.
        SceneGameManager.Camera.gameObject.AddComponent<ShadowsCameraEvents>();
        // Only the named object is made here; nothing is added to it.
        new GameObject("_SwiftShadowManager");
    }
}

/// <summary>
/// The debug rows' buttons as the inspector sets them: a call of the row with a fixed argument. Bound to the row (an
/// extension method's delegate targets it), the call follows the row template into each copy Instantiate makes.
/// </summary>
public static class DebugRowButtons
{
    /// <summary>
    /// Each wrapper fixes the argument: AddLevel and RemoveLevel pass +1 and -1 to AddUpgrade, and
    /// NextCrystal and PreviousCrystal pass +1 and -1 to SwitchCrystal.
    /// </summary>
    public static void AddLevel(this DebugInventoryItem row) { row.AddUpgrade(1); }

    public static void RemoveLevel(this DebugInventoryItem row) { row.AddUpgrade(-1); }

    public static void NextCrystal(this DebugInventoryCrystalItem row) { row.SwitchCrystal(1); }

    public static void PreviousCrystal(this DebugInventoryCrystalItem row) { row.SwitchCrystal(-1); }
}

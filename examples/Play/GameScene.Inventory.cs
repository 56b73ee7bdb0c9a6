using System;
using LostPolygon.SwiftShadows;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the inventory (its preview scene, buttons, toggles and sliders), the debug menu
/// with its inventory rows and FPS counter, and the map's inventory button.
/// </summary>
public partial class GameScene
{
    partial void CreateInventoryAssets()
    {
        // The fire crystal lights the weapon that carries it.
        Inspector.Set(Crystals[0], "_weaponParticles", Inspector.Set(new ResourceAsset(), "_asset", Host.CreatePrefab("Fire Particles")));
    }

    partial void BuildInventoryScreens(Canvas canvas)
    {
        // The preview scene: slot 1 holds the inventory's character.
        PreviewSystem preview = Inspector.Add<PreviewSystem>("PreviewSystem");
        Inspector.Set(preview, "_slots", Array.ConvertAll(Children(preview.transform, "Preview Slot", 2), slot => slot.transform));

        Inventory inventory = canvas.GetComponentInChildren<Inventory>();
        Inspector.Set(inventory, "_selectItem", Sound("Select Item"));
        Inspector.Set(inventory, "_selectCategory", Sound("Select Category"));
        Inspector.Set(inventory, "_cannotUpgradeMessage", "Not enough gems to upgrade this item.");
        GameObject[] categories = (GameObject[])Inspector.Get(inventory, "_categoryButtons");
        for (int i = 0; i < categories.Length; i++)
        {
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

        Button inventoryButton = Inspector.Add<Button>("Inventory Button", canvas.transform);
        inventoryButton.onClick.AddListener(() => inventory.Open(true));
        Inspector.Set(inventoryButton.gameObject.AddComponent<UISound>(), "_sound", Sound("Click"));

        GameObject debugObject = Child(canvas.transform, "Debugger");
        Debugger debugger = debugObject.AddComponent<Debugger>();
        FPSCounter fps = Inspector.Add<FPSCounter>("FPS Counter", debugObject.transform);
        Gradient colors = new Gradient();
        colors.colorKeys = new GradientColorKey[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) };
        Inspector.Set(fps, "_colors", colors);
        Inspector.Set(debugger, "_fpsCounter", fps.gameObject);
        Inspector.Wire(debugger);
        Transform rows = ((GameObject)Inspector.Get(debugger, "_inventory")).transform;
        Transform crystalRows = ((GameObject)Inspector.Get(debugger, "_inventoryCrystal")).transform;
        Inspector.Set(debugger, "_itemTemplate", Inspector.Add<DebugInventoryItem>("Item Row", rows));
        Inspector.Set(debugger, "_itemCrystalTemplate", Inspector.Add<DebugInventoryCrystalItem>("Crystal Row", crystalRows));
        ((Dropdown)Inspector.Get(debugger, "_classesDropdown")).onValueChanged.AddListener(debugger.SelectClass);

        // The blob shadows the debug menu switches: the camera's shadow events and the shadows' manager.
        SceneGameManager.Camera.gameObject.AddComponent<ShadowsCameraEvents>();
        new GameObject("_SwiftShadowManager");
    }
}

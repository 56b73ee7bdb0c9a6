/*
 * Registers two scenes, each by name together with the method that builds it. Both builders make a
 * SaveManager through IdleSaveManager and a canvas with a GraphicRaycaster so its buttons take
 * clicks. Each also makes a manager that points to the other scene through the constant names
 * here. The welcome scene adds a PlayFab manager and leads either to this game scene by Name or to
 * file selection, and the file-selection scene builds six slots and the character creation panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the saves: the welcome scene (sign-in, Continue, new game, files) and the
/// file-selection scene (the six slots, delete, a new character), each a scene of its own.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Registration and each screen's target scene both use these names, so they must stay in step.
    /// </summary>
    public const string WelcomeScene = "Welcome";
    public const string FileSelectionScene = "FileSelection";

    partial void CreateSavesAssets()
    {
        SceneManager.RegisterScene(WelcomeScene, BuildWelcome);
        SceneManager.RegisterScene(FileSelectionScene, BuildFileSelection);
    }

    /// <summary>
    /// A scene's SaveManager that waits for a slot to be chosen (ForceLoad) instead of loading one.
    /// </summary>
    private SaveManager IdleSaveManager()
    {
        SaveManager saveManager = Inspector.Add<SaveManager>("SaveManager");
        Inspector.Set(saveManager, "_database", Database);
        Inspector.Set(saveManager, "_setup", Setup);
        // With _autoLoad false, no slot is loaded until one is chosen.
        Inspector.Set(saveManager, "_autoLoad", false);
        return saveManager;
    }

    private void BuildWelcome()
    {
        new GameObject("Loading Camera").AddComponent<Camera>();
        IdleSaveManager();
        Inspector.Set(Inspector.Add<PlayFabManager>("PlayFabManager"), "_multiplayerSettings", MultiplayerSettings);

        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        WelcomeScreen welcome = Inspector.Add<WelcomeScreen>("WelcomeScreen", canvas.transform);
        Inspector.Set(welcome, "_fileSelectionScene", FileSelectionScene);
        // Name, this game scene's name, is the welcome screen's _gameScene.
        Inspector.Set(welcome, "_gameScene", Name);

        Transform selection = ((GameObject)Inspector.Get(welcome, "_selectionSection")).transform;
        CanvasGroup continueGroup = (CanvasGroup)Inspector.Get(welcome, "_continueButton");
        // The Continue group is moved into the selection section before its button is added.
        continueGroup.transform.SetParent(selection);
        AddButton(continueGroup.gameObject, welcome.LoadSetFile);
        AddButton("New Game", selection, () => welcome.FileSelection(true));
        AddButton("Files", selection, () => welcome.FileSelection(false));
    }

    private void BuildFileSelection()
    {
        IdleSaveManager();
        // Creating a slot reads the hair styles through the GameManager's setup.
        Inspector.Set(Inspector.Add<GameManager>("GameManager"), "_gameSetup", Setup);

        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        FileSelectionManager files = Inspector.Add<FileSelectionManager>("FileSelectionManager", canvas.transform);
        Inspector.Set(files, "_welcomeScene", WelcomeScene);

        Transform slots = ((GameObject)Inspector.Get(files, "_slotsPanel")).transform;
        // Six slots: the button labelled "Slot i+1" selects slot i, its Delete child deletes the
        // same slot, and labels[i] is its text.
        Text[] labels = new Text[6];
        for (int i = 0; i < labels.Length; i++)
        {
            int slot = i;
            Button slotButton = AddButton("Slot " + (i + 1), slots, () => files.SelectSlot(slot));
            labels[i] = Inspector.Add<Text>("Label", slotButton.transform);
            AddButton("Delete", slotButton.transform, () => files.DeleteSlot(slot));
        }
        Inspector.Set(files, "_slotLabels", labels);

        Transform creation = ((GameObject)Inspector.Get(files, "_creationPanel")).transform;
        // Class buttons carry the class name and pass that class's index in Database.Classes.
        for (int i = 0; i < Database.Classes.Length; i++)
        {
            int classIndex = i;
            AddButton(Database.Classes[i].Name, creation, () => files.SelectClass(classIndex));
        }
        for (int i = 0; i < HairStyles.Length; i++)
        {
            int hairIndex = i;
            AddButton(HairStyles[i].name, creation, () => files.SelectHair(hairIndex));
        }
        // The palettes: hair and equipment colours from the colour palette, skin colours from the
        // palette of the skin mode.
        for (int i = 0; i < Setup.ColorPickerColors.Length; i++)
        {
            int colorIndex = i;
            AddButton("Hair Colour " + (i + 1), creation, () => files.SetHairColor(colorIndex));
            AddButton("Equipment Colour " + (i + 1), creation, () => files.SetEquipmentColor(colorIndex));
        }
        Inspector.Add<Toggle>("Skin Mode", creation).onValueChanged.AddListener(files.SetSkinColorMode);
        // One skin button per colour in the larger of the two palettes; for example, 6 colours and
        // 4 skin colours give 6 buttons.
        GameObject[] skinColors = new GameObject[Mathf.Max(Setup.ColorPickerColors.Length, Setup.ColorPickerSkinColors.Length)];
        for (int i = 0; i < skinColors.Length; i++)
        {
            int colorIndex = i;
            skinColors[i] = AddButton("Skin Colour " + (i + 1), creation, () => files.SetSkinColor(colorIndex)).gameObject;
        }
        Inspector.Set(files, "_skinColorButtons", skinColors);
        AddButton("Create", creation, files.CreateCharacter);
        AddButton("Cancel", creation, files.CancelCreation);
        // The creation panel is hidden after all its buttons are built.
        creation.gameObject.SetActive(false);
    }
}

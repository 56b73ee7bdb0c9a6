using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The file-selection scene: lists the save slots, continues a saved slot, deletes one, or creates a
/// new character (class, hair, colours) in an empty slot. A chosen slot is remembered the way the
/// welcome screen does it, and the welcome scene is loaded again to start the game with it.
/// </summary>
public class FileSelectionManager : MonoBehaviour
{
    /// <summary>
    /// A chosen colour and its palette index (-1 for a custom colour).
    /// </summary>
    [Serializable]
    public class ColorData
    {
        [SerializeField]
        private Color _color;
        [SerializeField]
        private int _colorIndex;

        public ColorData(Color color, int colorIndex)
        {
            _color = color;
            _colorIndex = colorIndex;
        }

        public Color Color
        {
            get
            {
                return _color;
            }
        }
        public int ColorIndex
        {
            get
            {
                return _colorIndex;
            }
        }
    }

    /// <summary>
    /// Slot ids 0 to 5, as SaveManager.ExistSaveFiles checks them.
    /// </summary>
    private const int _slotCount = 6;
    /// <summary>
    /// The welcome screen's PlayerPrefs key for the last slot played.
    /// </summary>
    private const string _lastSavedFile = "LastFile";

    [SerializeField]
    private string _welcomeScene;

    [SerializeField]
    private GameObject _slotsPanel;
    /// <summary>
    /// One label per slot, in slot order.
    /// </summary>
    [SerializeField]
    private Text[] _slotLabels = new Text[0];
    [SerializeField]
    private GameObject _creationPanel;
    /// <summary>
    /// One skin colour button per colour of the larger palette, in palette order; those past the
    /// palette of the skin colour mode are hidden.
    /// </summary>
    [SerializeField]
    private GameObject[] _skinColorButtons = new GameObject[0];

    private int _newSlot = -1;
    private GameSetup.characterClass _class = GameSetup.characterClass.Sword;
    private int _hair = -1;
    private bool _skinColorMode;
    private ColorData _hairColor;
    private ColorData _skinColor;
    private ColorData _equipmentColor;

    void Start()
    {
        RefreshSlots();
        _creationPanel.SetActive(false);
        _slotsPanel.SetActive(true);

        // "New game" on the welcome screen goes straight to the creation of a character in the
        // first empty slot.
        if (WelcomeScreen.AutoStartNewGame)
        {
            WelcomeScreen.AutoStartNewGame = false;
            for (int i = 0; i < _slotCount; i++)
            {
                if (!SaveManager.Instance.SaveFileExist(i))
                {
                    NewCharacter(i);
                    break;
                }
            }
        }
    }

    private void RefreshSlots()
    {
        for (int i = 0; i < _slotLabels.Length && i < _slotCount; i++)
        {
            _slotLabels[i].text = SaveManager.Instance.SaveFileExist(i) ? "File " + (i + 1) : "Empty";
        }
    }

    /// <summary>
    /// A slot button: plays a saved slot, or starts a new character in an empty one.
    /// </summary>
    public void SelectSlot(int slot)
    {
        if (SaveManager.Instance.SaveFileExist(slot))
        {
            PlayFile(slot);
        }
        else
        {
            NewCharacter(slot);
        }
    }

    public void DeleteSlot(int slot)
    {
        SaveManager.Instance.DeleteSaveFile(slot);
        RefreshSlots();
    }

    /// <summary>
    /// Opens the creation of a character for slot, with the default class and colours.
    /// </summary>
    public void NewCharacter(int slot)
    {
        _newSlot = slot;
        GameSetup setup = SaveManager.Instance.Setup;
        _class = GameSetup.characterClass.Sword;
        _hair = -1;
        _skinColorMode = false;
        _hairColor = PaletteColor(setup.DefaultHairColor.BlockColorId);
        _equipmentColor = PaletteColor(setup.DefaultEquipmentColor.BlockColorId);
        _skinColor = SkinColor(setup.DefaultSkinColor.BlockColorId);
        ShowSkinColors();

        _slotsPanel.SetActive(false);
        _creationPanel.SetActive(true);
    }

    /// <summary>
    /// Class button: index into GameDatabase.Classes.
    /// </summary>
    public void SelectClass(int classIndex)
    {
        _class = SaveManager.Instance.Database.Classes[classIndex].Class;
    }

    /// <summary>
    /// Hair button: index into GameDatabase.HairStyles, -1 for none.
    /// </summary>
    public void SelectHair(int hairIndex)
    {
        _hair = hairIndex;
    }

    /// <summary>
    /// Hair colour: index into the colour palette.
    /// </summary>
    public void SetHairColor(int colorIndex)
    {
        _hairColor = PaletteColor(colorIndex);
    }

    /// <summary>
    /// Colour of all the equipment: index into the colour palette.
    /// </summary>
    public void SetEquipmentColor(int colorIndex)
    {
        _equipmentColor = PaletteColor(colorIndex);
    }

    /// <summary>
    /// Skin colour mode: false picks skin colours from the skin palette, true from the colour
    /// palette (as the inventory does).
    /// </summary>
    public void SetSkinColorMode(bool mode)
    {
        _skinColorMode = mode;
        _skinColor = SkinColor(0);
        ShowSkinColors();
    }

    private void ShowSkinColors()
    {
        GameSetup setup = SaveManager.Instance.Setup;
        int colors = (_skinColorMode ? setup.ColorPickerColors : setup.ColorPickerSkinColors).Length;
        for (int i = 0; i < _skinColorButtons.Length; i++)
        {
            _skinColorButtons[i].SetActive(i < colors);
        }
    }

    /// <summary>
    /// Skin colour: index into the palette of the skin colour mode.
    /// </summary>
    public void SetSkinColor(int colorIndex)
    {
        _skinColor = SkinColor(colorIndex);
    }

    /// <summary>
    /// Writes the new character into its slot (class, colour mode, looks) and plays it.
    /// </summary>
    public void CreateCharacter()
    {
        SaveManager save = SaveManager.Instance;
        SaveManager.SaveFileId = _newSlot;
        save.GameData.Class = _class;
        save.SaveClass();
        save.SaveColorMode(_skinColorMode);

        Hair hair = null;
        if (_hair >= 0 && _hair < save.Database.HairStyles.Length)
        {
            hair = save.Database.HairStyles[_hair];
        }
        save.SaveCustomization(hair, _hairColor, _skinColor, _equipmentColor, _equipmentColor, _equipmentColor, _equipmentColor, _equipmentColor);

        PlayFile(_newSlot);
    }

    /// <summary>
    /// Back from the creation to the slot list.
    /// </summary>
    public void CancelCreation()
    {
        _newSlot = -1;
        _creationPanel.SetActive(false);
        _slotsPanel.SetActive(true);
    }

    /// <summary>
    /// Picks slot as the welcome screen does and goes back to it; with FileChosen set it loads the
    /// slot and starts the game at once.
    /// </summary>
    private void PlayFile(int slot)
    {
        SaveManager.SaveFileId = slot;
        PlayerPrefs.SetInt(_lastSavedFile, slot);
        WelcomeScreen.SetFileIndex = slot;
        WelcomeScreen.FileChosen = true;
        SceneManager.LoadScene(_welcomeScene);
    }

    private ColorData PaletteColor(int colorIndex)
    {
        return new ColorData(SaveManager.Instance.Setup.ColorPickerColorList[colorIndex], colorIndex);
    }

    private ColorData SkinColor(int colorIndex)
    {
        if (_skinColorMode)
        {
            return PaletteColor(colorIndex);
        }
        return new ColorData(SaveManager.Instance.Setup.GetSkinColor(colorIndex), colorIndex);
    }
}

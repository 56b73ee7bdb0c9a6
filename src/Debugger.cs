/*
 * Drives an in-game debug menu. Start restores the FPS counter setting from PlayerPrefs, closes
 * the panels, clones one inventory row per equipment item and fills the class dropdown from the
 * saved class. The public methods are UI handlers. The save-data ones change GameData and save,
 * some then refreshing the view that shows the value. The display ones toggle renderers,
 * particles, shadows and animators across the scene. The menu, the two inventory panels and the
 * time panel share open flags, and closing the menu closes the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LostPolygon.SwiftShadows;

public class Debugger : MonoBehaviour
{
    [SerializeField] private GameObject _menuPanel;
    private bool _menuOpen = false;

    [SerializeField] private GameObject _inventory;
    private bool _inventoryOpen = false;
    [SerializeField] private DebugInventoryItem _itemTemplate;

    [SerializeField] private GameObject _inventoryCrystal;
    private bool _inventoryCrystalOpen = false;
    [SerializeField] private DebugInventoryCrystalItem _itemCrystalTemplate;

    [SerializeField] private Dropdown _classesDropdown;
    /// <summary>
    /// Every value of the class enum in declaration order; dropdown option n stands for entry n +
    /// 1.
    /// </summary>
    private GameSetup.characterClass[] _classValues;

    [SerializeField] private GameObject _fpsCounter;
    private bool _fpsCounterEnabled = false;
    const string _fpsKey = "fpsDebug";

    [SerializeField] private GameObject _resolutionPanel;
    [SerializeField] private GameObject _graphicsPanel;
    [SerializeField] private GameObject _timePanel;

    private GameObject _shadowManager;

    private void Start()
    {
        if (PlayerPrefs.HasKey(_fpsKey))
        {
            _fpsCounterEnabled = PlayerPrefs.GetInt(_fpsKey) == 1;
        }
        // Called even when no key exists, so on first run the counter is hidden and the key is
        // written with 0.
        ActivateFps(_fpsCounterEnabled);

        OpenMenu(false);
        OpenInventory(false);
        OpenInventoryCrystal(false);
        SetupInventory();

        if (_classesDropdown)
        {
            _classValues = (GameSetup.characterClass[])System.Enum.GetValues(typeof(GameSetup.characterClass));
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            _classesDropdown.ClearOptions();
            int val = 0;
            // Starts at 1, so the enum's first value gets no option. Example: with 4 values,
            // options 0..2 show values 1..3, and a saved class at index 2 selects option 1.
            for (int i = 1; i < _classValues.Length; i++)
            {
                var value = _classValues[i];
                var opt = new Dropdown.OptionData(value.ToString());
                options.Add(opt);
                if (value == SaveManager.Instance.GameData.Class)
                {
                    val = i - 1;
                }
            }
            _classesDropdown.options = options;
            // If the saved class is the first enum value, val stays 0 and option 0 is shown.
            _classesDropdown.value = val;
        }
        if (_resolutionPanel)
        {
            _resolutionPanel.SetActive(false);
        }
        if (_graphicsPanel)
        {
            _graphicsPanel.SetActive(false);
        }
        OpenTimePanel(false);
        _shadowManager = GameObject.Find("_SwiftShadowManager");
    }

    public void SelectClass(int option)
    {
        // Adds back the offset of one that Start applied.
        var nextClass = _classValues[option + 1];
        if (nextClass == SaveManager.Instance.GameData.Class)
        {
            return;
        }
        SaveManager.Instance.GameData.Class = _classValues[option + 1];
        SaveManager.Instance.Save(false);
        // Reloads the current scene so it is built again with the new class.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void SetupInventory()
    {
        if (_itemTemplate)
        {
            // Clones go under the same parent as their template.
            var parent = _itemTemplate.transform.parent;
            var crystalParent = _itemCrystalTemplate.transform.parent;
            for (int i = 0; i < GameManager.Instance.GameSetup.Database.Equipments.Length; i++)
            {
                var e = GameManager.Instance.GameSetup.Database.Equipments[i];
                var item = Instantiate(_itemTemplate, parent);
                item.Setup(e);
                // Only weapons get a crystal row.
                if (e.Type == EquipmentData.type.Weapon)
                {
                    var crystalItem = Instantiate(_itemCrystalTemplate, crystalParent);
                    crystalItem.Setup(e);
                }
            }
            // Templates are hidden only after cloning, so the clones keep the template's active
            // state while the templates themselves stay out of the lists.
            _itemTemplate.gameObject.SetActive(false);
            _itemCrystalTemplate.gameObject.SetActive(false);
        }
    }

    public void OpenTimePanel(bool open)
    {
        if (_timePanel)
        {
            _timePanel.SetActive(open);
        }
    }

    public void SwitchTimePanel()
    {
        OpenTimePanel(!_timePanel.activeSelf);
    }

    /// <summary>
    /// Like the other Add methods, adds a signed amount to the saved value and saves; a negative
    /// amount subtracts.
    /// </summary>
    public void AddExperience(int amount)
    {
        SaveManager.Instance.GameData.Experience += amount;
        SaveManager.Instance.Save(false);

        UIManager.Instance.BackToMap();
    }

    public void AddGold(int amount)
    {
        SaveManager.Instance.GameData.Gold += amount;
        SaveManager.Instance.Save(false);
    }

    public void AddGems(int amount)
    {
        SaveManager.Instance.GameData.Gems += amount;
        SaveManager.Instance.Save(false);
    }

    public void AddSkillPoints(int amount)
    {
        SaveManager.Instance.GameData.SkillPoints += amount;
        SaveManager.Instance.Save(false);
        SkillTreeController.instance.CheckSkillsState();
    }

    public void ResetSkills()
    {
        SaveManager.Instance.GameData.SkillPoints = 0;
        // Revert callbacks run while the old skill state is still in place, before the state array
        // below is replaced.
        var skillsData = SkillTreeController.instance.GetActiveSkills();
        for (int i = 0; i < skillsData.Length; i++)
        {
            skillsData[i].CallbacksOnRevert.Invoke();
        }
        SaveManager.Instance.GameData.SkillsStateArray = new bool[1,2];
        SaveManager.Instance.Save(false);
        SkillTreeController.instance.CheckSkillsState();
    }

    public void AddCrystals(int amount)
    {
        // The same amount goes to each of the four crystal counters.
        SaveManager.Instance.GameData.fireCrystalAmount += amount;
        SaveManager.Instance.GameData.iceCrystalAmount += amount;
        SaveManager.Instance.GameData.poisonCrystalAmount += amount;
        SaveManager.Instance.GameData.lightCrystalAmount += amount;
        CrystalCanvas.instance.ShowMainPanel();
        SaveManager.Instance.Save(false);
    }

    public void ResetCrystals()
    {
        SaveManager.Instance.GameData.fireCrystalAmount = 0;
        SaveManager.Instance.GameData.iceCrystalAmount = 0;
        SaveManager.Instance.GameData.poisonCrystalAmount = 0;
        SaveManager.Instance.GameData.lightCrystalAmount = 0;
        CrystalCanvas.instance.ShowMainPanel();
        SaveManager.Instance.Save(false);
    }

    /// <summary>
    /// Closing the menu also closes both inventory panels and the time panel; opening it leaves
    /// them as they were.
    /// </summary>
    public void OpenMenu(bool open)
    {
        _menuOpen = open;
        _menuPanel.SetActive(_menuOpen);

        if (!_menuOpen)
        {
            OpenInventory(false);
            OpenInventoryCrystal(false);
            OpenTimePanel(false);
        }
    }

    public void SwitchMenu()
    {
        OpenMenu(!_menuOpen);
    }

    /// <summary>
    /// The two inventory panels exclude each other, so opening one closes the other. The nested
    /// call passes false, so it does not recurse further.
    /// </summary>
    public void OpenInventory(bool open)
    {
        if (_inventory)
        {
            _inventoryOpen = open;
            _inventory.SetActive(_inventoryOpen);
            if (open)
            {
                OpenInventoryCrystal(false);
            }
        }
    }

    public void OpenInventoryCrystal(bool open)
    {
        if (_inventoryCrystal)
        {
            _inventoryCrystalOpen = open;
            _inventoryCrystal.SetActive(_inventoryCrystalOpen);
            if (open)
            {
                OpenInventory(false);
            }
        }
    }

    public void SwitchInventory()
    {
        OpenInventory(!_inventoryOpen);
    }

    public void SwitchInventoryCrystal()
    {
        OpenInventoryCrystal(!_inventoryCrystalOpen);
    }

    public void UnlockAllItems()
    {
        for (int i = 0; i < SaveManager.Instance.GameData.Inventory.Length; i++)
        {
            // Raises every inventory slot, by index, by one upgrade step.
            SaveManager.Instance.GameData.UpgradeEquipment(i, 1);
        }
        SaveManager.Instance.Save(false);
    }

    public void ActivateFps(bool activate)
    {
        _fpsCounterEnabled = activate;
        _fpsCounter.SetActive(activate);
        // Written on every change so that Start restores it on the next run.
        PlayerPrefs.SetInt(_fpsKey, _fpsCounterEnabled ? 1 : 0);
    }

    public void SwitchFps()
    {
        ActivateFps(!_fpsCounterEnabled);
    }

    public void OpenResolutionPanel()
    {
        _resolutionPanel.SetActive(!_resolutionPanel.activeSelf);
    }

    public void OpenGraphicsPanel()
    {
        _graphicsPanel.SetActive(!_graphicsPanel.activeSelf);
    }

    public void SetResolution(int option)
    {
        
    }

    public void SetMapLevel(int amount)
    {
        // Adds to the map level rather than setting it, then refreshes the map stage view.
        SaveManager.Instance.GameData.MapLevel += amount;
        SaveManager.Instance.Save(false);
        MapStageManager.Instance.Refresh();
    }

    public void SetInfiniteLevel(int amount)
    {
        SaveManager.Instance.GameData.InfiniteLevel += amount;
        SaveManager.Instance.Save(false);
    }

    public void DisplayMeshes(bool display)
    {
        // Finds only components on active objects and flips only the renderer, so the objects keep
        // running while unseen.
        var meshes = FindObjectsOfType<MeshRenderer>();
        for(int i = 0; i < meshes.Length; i++)
        {
            meshes[i].enabled = display;
        }
    }

    public void DisplaySkinnedMeshes(bool display)
    {
        var meshes = FindObjectsOfType<SkinnedMeshRenderer>();
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].enabled = display;
        }
    }

    public void DisplaySprites(bool display)
    {
        var sprites = FindObjectsOfType<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = display;
        }
    }

    public void DisplayParticles(bool display)
    {
        // Inactive ones too, so the particles hidden here are found to be shown again.
        var particles = FindObjectsOfType<ParticleSystem>(true);
        for (int i = 0; i < particles.Length; i++)
        {
            // Toggles the whole GameObject, so anything else on a particle system's object is
            // switched along with it.
            particles[i].gameObject.SetActive(display);
        }
    }

    public void DisplayShadows(bool display)
    {
        // The camera-side shadow component and the manager object are switched together.
        FindObjectOfType<ShadowsCameraEvents>().enabled = display;
        _shadowManager.SetActive(display);
    }

    public void EnableAnimators(bool enable)
    {
        // A disabled Animator stops updating, so poses hold; only animators on active objects are
        // found.
        var animators = FindObjectsOfType<Animator>();
        for(int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = enable;
        }
    }

    public void SetMaxFPS(float fps)
    {
        // The slider value is truncated: 59.9 becomes 59.
        Application.targetFrameRate = (int)fps;
    }

    public void SetFixedTimeStep(float timeStep)
    {
        // Sets the physics step length, which changes how often every FixedUpdate here runs, such
        // as those of ForceGround and MoveCinematic.
        Time.fixedDeltaTime = timeStep;
    }
}

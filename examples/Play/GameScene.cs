/*
 * Builds the game scene in two steps. Register creates every asset first: crystals, hair,
 * equipment, levels, the database and the game setup, then the Create methods for saves, match,
 * shop, inventory, online and fight. Only then does it register Build under the scene name, so
 * Build can read those assets. Build creates the camera, the root managers, the canvas and its
 * panels, then runs the Build methods with the shared canvas. Fields are set by name through
 * Inspector.Set, and helpers such as Level, Set and Find read lists filled earlier, so the order
 * of steps inside CreateAssets matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the game scene: the data assets with their fields set as the inspector would,
/// and the scene's objects with the game's components. It holds no game logic.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Key under which Register hands Build to SceneManager.
    /// </summary>
    public const string Name = "Game";

    /// <summary>
    /// Set in CreateAssets and read later by Build and by the Create and Build methods.
    /// </summary>
    public GameDatabase Database;
    public GameSetup Setup;
    public MultiplayerSettings MultiplayerSettings;
    /// <summary>
    /// Filled once in CreateAssets; each item's _id is its index in this list.
    /// </summary>
    public List<EquipmentData> Equipments = new List<EquipmentData>();
    public Crystal[] Crystals;
    public Hair[] HairStyles;
    public MapPointLevel[] Levels;
    // The scene's root managers while the scene is built (their Awake, which sets Instance, runs after the build).
    public GameManager SceneGameManager;
    public MapStageManager SceneMapStages;

    /// <summary>
    /// The five classes combined with bitwise or; every equipment item that is not a shield gets
    /// this value.
    /// </summary>
    public static readonly GameSetup.characterClass AllClasses = GameSetup.characterClass.Sword | GameSetup.characterClass.SwordAndShield
        | GameSetup.characterClass.Archer | GameSetup.characterClass.Fighter | GameSetup.characterClass.Mage;

    /// <summary>
    /// Creates the assets and registers the scene's builder with the engine.
    /// </summary>
    public static GameScene Register()
    {
        // Assets come first because Build, run later by the scene manager, reads Database, Setup,
        // Levels and the other fields this fills.
        GameScene scene = new GameScene();
        scene.CreateAssets();
        SceneManager.RegisterScene(Name, scene.Build);
        return scene;
    }

    /// <summary>
    /// Creates a ScriptableObject instance, names it and sets its fields from name and value pairs.
    /// </summary>
    public static T Asset<T>(string name, params object[] fields) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return SetFields(asset, fields);
    }

    /// <summary>
    /// Sets the target's serialized fields from name and value pairs, as the inspector would.
    /// </summary>
    public static T SetFields<T>(T target, params object[] fields)
    {
        // Walks the array two at a time: fields[i] is the name and fields[i + 1] its value. An
        // empty array leaves the target unchanged. An odd count throws IndexOutOfRangeException on
        // the last name, and a name that is not a string throws InvalidCastException.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Inspector.Set(target, (string)fields[i], fields[i + 1]);
        }
        return target;
    }

    /// <summary>A sound asset holding a (blank) clip of that name.</summary>
    private static GameSetup.AudioAsset Sound(string clip)
    {
        return Inspector.Set(new GameSetup.AudioAsset(), "_clip", new AudioClip { name = clip });
    }

    /// <summary>
    /// Stats(10, 2, 1) gives an upgrade of 10 health, 2 damage and 1 armor.
    /// </summary>
    private static StatsUpgrade Stats(float health, float damage, float armor)
    {
        StatsUpgrade stats = new StatsUpgrade();
        stats.AddUpgrade(GameDatabase.stat.Health, health);
        stats.AddUpgrade(GameDatabase.stat.Damage, damage);
        stats.AddUpgrade(GameDatabase.stat.Armor, armor);
        return stats;
    }

    private void CreateAssets()
    {
        // The crystal order here (fire, ice, poison, light) is the order BuildCrystalScreen pairs
        // with its buttons.
        Crystals = new Crystal[4];
        string[] crystalNames = { "Fire Crystal", "Ice Crystal", "Poison Crystal", "Light Crystal" };
        for (int i = 0; i < Crystals.Length; i++)
        {
            Crystals[i] = Asset<Crystal>(crystalNames[i], "_name", crystalNames[i], "_weaponParticles", new ResourceAsset(), "_hitEffect", new ResourceAsset(), "_abilities", new Ability[0]);
        }
        // Hair must exist before any call to Level, which uses HairStyles[0]; the styles are named
        // "Hair 1" and "Hair 2".
        HairStyles = new Hair[2];
        for (int i = 0; i < HairStyles.Length; i++)
        {
            HairStyles[i] = Asset<Hair>("Hair " + (i + 1), "_name", "Hair " + (i + 1), "_visual", new ResourceAsset());
        }

        // Equipment of each type and rank; shields only for the sword and shield class.
        foreach (EquipmentData.type type in Enum.GetValues(typeof(EquipmentData.type)))
        {
            foreach (EquipmentData.rank rank in Enum.GetValues(typeof(EquipmentData.rank)))
            {
                // Power scales the stats with the rank's value. A rank of value 2 gives power 3:
                // base stats of 30 health, 6 damage and 3 armor, and 3 health and 3 damage per
                // level. _id is the count before adding, so ids run 0, 1, 2 in list order.
                int power = (int)rank + 1;
                GameSetup.characterClass allowed = type == EquipmentData.type.Shield ? GameSetup.characterClass.SwordAndShield : AllClasses;
                Equipments.Add(Asset<EquipmentData>(rank + " " + type, "_id", Equipments.Count, "_name", rank + " " + type, "_rank", rank, "_type", type,
                    "_class", allowed, "_keepHair", type == EquipmentData.type.Helmet && rank == EquipmentData.rank.Standard,
                    "_stats", Stats(10 * power, 2 * power, power), "_statsPerLevel", Stats(power, power, 0)));
            }
        }

        GlobalInfo ufeConfig = Asset<GlobalInfo>("UFE Config");
        ufeConfig.stages = new StageOptions[] { new StageOptions { stageName = "Forest" }, new StageOptions { stageName = "Castle" } };

        GameSetup.characterClass[] classValues = { GameSetup.characterClass.Sword, GameSetup.characterClass.SwordAndShield, GameSetup.characterClass.Archer,
            GameSetup.characterClass.Fighter, GameSetup.characterClass.Mage };
        // One settings entry per class, each with a character prefab, a Standard default set and
        // an Epic tutorial set; the left hand holds a shield only for SwordAndShield. Set reads
        // Equipments, so the list must be filled above.
        GameDatabase.CharacterClassSettings[] classes = new GameDatabase.CharacterClassSettings[classValues.Length];
        for (int i = 0; i < classes.Length; i++)
        {
            GameSetup.characterClass value = classValues[i];
            bool shield = value == GameSetup.characterClass.SwordAndShield;
            classes[i] = new GameDatabase.CharacterClassSettings();
            Inspector.Set(classes[i], "_name", value.ToString());
            Inspector.Set(classes[i], "_class", value);
            Inspector.Set(classes[i], "_characterInfo", Asset<CharacterInfo>(value.ToString(), "characterPrefab", Character(value)));
            Inspector.Set(classes[i], "_defaultEquipment", Set(EquipmentData.rank.Standard, shield));
            Inspector.Set(classes[i], "_tutorialEquipment", Set(EquipmentData.rank.Epic, shield));
        }

        // Four entries, one per rank value 0 to 3, with strength points 1 to 4 and a white color.
        GameDatabase.RankSettings[] ranks = new GameDatabase.RankSettings[4];
        for (int i = 0; i < ranks.Length; i++)
        {
            ranks[i] = new GameDatabase.RankSettings();
            Inspector.Set(ranks[i], "_rank", (EquipmentData.rank)i);
            Inspector.Set(ranks[i], "_strengthPoints", i + 1);
            Inspector.Set(ranks[i], "_color", Color.white);
        }

        Levels = new MapPointLevel[6];
        for (int i = 0; i < Levels.Length; i++)
        {
            // Every third level is a boss: i = 2 and i = 5 give Level 3 and Level 6, and the rest
            // are normal. The six levels match the two stages of three map points in Build.
            Levels[i] = Level(i, "Level " + (i + 1), i % 3 == 2 ? MapPoint.MapPointInfo.levelType.Boss : MapPoint.MapPointInfo.levelType.Normal);
        }

        // _iapProducts starts empty here; CreateShopAssets replaces it later.
        Database = Asset<GameDatabase>("Database", "_equipments", Equipments.ToArray(), "_hairStyles", HairStyles, "_levels", Levels,
            "_ufeConfig", ufeConfig, "_classes", classes, "_AIs", new AIInstructionsSetExtended[0], "_iapProducts", new GameDatabase.IAPProduct[0],
            "_ranks", ranks, "_bosses", new GameDatabase.BossSettings[0], "_weathers", new Weather[] { Asset<Weather>("Day", "_name", "Day") },
            "_rankEquipments", new GameDatabase.RangeEquimentSettings[0], "_crystals", Crystals);

        // The unlocker lives on its own prefab, and Setup keeps its component.
        GameObject unlocker = Host.CreatePrefab("Level Unlocker");
        unlocker.AddComponent<LevelUnlocker>();

        // The tutorial and hopeless boss levels both use id 0, the same id as Level 1.
        Setup = Asset<GameSetup>("Game Setup", "_database", Database,
            "_tutorialLevel", Level(0, "Tutorial", MapPoint.MapPointInfo.levelType.Tutorial),
            "_hopelessBoss", Level(0, "Hopeless Boss", MapPoint.MapPointInfo.levelType.Boss),
            "_levelUnlocker", unlocker.GetComponent<LevelUnlocker>(), "_goldByLevelUp", 100, "_gemsByLevelUp", 5,
            "_statsPerStrengthPoint", Stats(0.1f, 0.02f, 0.01f),
            "_videoRewardAmount", new GameSetup.Price(GameSetup.currency.Gold, 200),
            "_boostOptions", new GameSetup.BoostOption[] { Boost(0.25f, GameSetup.currency.Gold, 100), Boost(0.5f, GameSetup.currency.Gem, 5) },
            "_colorPickerColors", new Color[] { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.black },
            "_colorPickerSkinColors", new Color[] { new Color(1f, 0.87f, 0.77f), new Color(0.87f, 0.67f, 0.5f), new Color(0.55f, 0.38f, 0.26f) },
            "_tips", new string[] { "Upgrade your equipment in the inventory.", "Attach crystals to your weapons." },
            "_chestFall", Sound("Chest Fall"), "_chestOpen", Sound("Chest Open"), "_starSound", Sound("Star"));

        // The Create methods run last because they use Database, Setup and the other assets made
        // above; the shop, for example, sets products on Database and a template on Setup.
        MultiplayerSettings = Asset<MultiplayerSettings>("Multiplayer Settings");
        CreateSavesAssets();
        CreateMatchAssets();
        CreateShopAssets();
        CreateInventoryAssets();
        CreateOnlineAssets();
        CreateFightAssets();
    }

    // Each part of the game adds its assets, scenes and scene objects in a file of its own.
    partial void CreateSavesAssets();
    partial void CreateMatchAssets();
    partial void CreateShopAssets();
    partial void CreateInventoryAssets();
    partial void CreateOnlineAssets();
    partial void CreateFightAssets();
    partial void BuildSavesScreens(Canvas canvas);
    partial void BuildMatchScreens(Canvas canvas);
    partial void BuildShopScreens(Canvas canvas);
    partial void BuildInventoryScreens(Canvas canvas);
    partial void BuildOnlineScreens(Canvas canvas);
    partial void BuildFightObjects(Canvas canvas);

    /// <summary>
    /// Builds a five-slot set from items of one rank. Find returns null if no item matches, and the
    /// left hand stays null unless shield is true.
    /// </summary>
    private EquipmentSet Set(EquipmentData.rank rank, bool shield)
    {
        EquipmentSet set = new EquipmentSet();
        Inspector.Set(set, "_helmet", Find(EquipmentData.type.Helmet, rank));
        Inspector.Set(set, "_leftWeapon", shield ? Find(EquipmentData.type.Shield, rank) : null);
        Inspector.Set(set, "_rightWeapon", Find(EquipmentData.type.Weapon, rank));
        Inspector.Set(set, "_armor", Find(EquipmentData.type.Armor, rank));
        Inspector.Set(set, "_accessory", Find(EquipmentData.type.Accessory, rank));
        return set;
    }

    /// <summary>
    /// Returns the first item of that type and rank in list order, or null when none matches.
    /// </summary>
    public EquipmentData Find(EquipmentData.type type, EquipmentData.rank rank)
    {
        return Equipments.Find(item => item.Type == type && item.Rank == rank);
    }

    private static GameSetup.BoostOption Boost(float amount, GameSetup.currency currency, int cost)
    {
        GameSetup.BoostOption option = new GameSetup.BoostOption();
        Inspector.Set(option, "_boostAmount", amount);
        Inspector.Set(option, "_price", new GameSetup.Price(currency, cost));
        return option;
    }

    /// <summary>
    /// The constructor's level number is Math.Max(id, 0) + 1, so id 0 gives 1, id 5 gives 6 and a
    /// negative id also gives 1. _levelId and _name are then set on the info, and the asset takes
    /// the same name.
    /// </summary>
    private MapPointLevel Level(int id, string name, MapPoint.MapPointInfo.levelType type)
    {
        MapPoint.MapPointInfo info = new MapPoint.MapPointInfo(type, 0, GameSetup.characterClass.Sword, new ResourceAsset(), 0, Math.Max(id, 0) + 1,
            Color.red, Color.black, null, null, null, null, null, Stats(50, 5, 2), 2, HairStyles[0], Color.white, string.Empty, AIEngine.FuzzyAI);
        Inspector.Set(info, "_levelId", id);
        Inspector.Set(info, "_name", name);
        return Asset<MapPointLevel>(name, "_info", info);
    }

    /// <summary>
    /// A character prefab: the model with its five equipment slots.
    /// </summary>
    private static GameObject Character(GameSetup.characterClass value)
    {
        // Each slot is a child named after its field, and the EquipmentSlot on it is stored in
        // that field of EquipmentBase, so slot objects and fields match one to one.
        GameObject prefab = Host.CreatePrefab(value + " Character");
        EquipmentBase equipment = prefab.AddComponent<EquipmentBase>();
        Inspector.Set(equipment, "_class", value);
        foreach (string slot in new string[] { "_helmet", "_leftWeapon", "_rightWeapon", "_armor", "_accessory" })
        {
            GameObject slotObject = new GameObject(slot);
            slotObject.transform.SetParent(prefab.transform);
            Inspector.Set(equipment, slot, slotObject.AddComponent<EquipmentSlot>());
        }
        return prefab;
    }

    /// <summary>
    /// A child object called name under parent.
    /// </summary>
    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    /// <summary>
    /// Children are named "name 1" to "name count"; a count of 0 gives an empty array.
    /// </summary>
    private static GameObject[] Children(Transform parent, string name, int count)
    {
        GameObject[] children = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Child(parent, name + " " + (i + 1));
        }
        return children;
    }

    /// <summary>
    /// A button on gameObject whose click runs onClick, as an onClick set in the inspector.
    /// </summary>
    private static Button AddButton(GameObject gameObject, UnityAction onClick)
    {
        Button button = gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Makes a new child called name under parent and puts the button on it.
    /// </summary>
    private static Button AddButton(string name, Transform parent, UnityAction onClick)
    {
        return AddButton(Child(parent, name), onClick);
    }

    /// <summary>
    /// The scene's objects, in the order the game's Awake methods need them.
    /// </summary>
    private void Build()
    {
        // The camera comes first because GameManager gets it in _camera.
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographic = true;

        // The managers go in the order saves, PlayFab, then the game manager, each given its data
        // assets before the next one is added.
        SaveManager saveManager = Inspector.Add<SaveManager>("SaveManager");
        Inspector.Set(saveManager, "_database", Database);
        Inspector.Set(saveManager, "_setup", Setup);

        PlayFabManager playFab = Inspector.Add<PlayFabManager>("PlayFabManager");
        Inspector.Set(playFab, "_multiplayerSettings", MultiplayerSettings);

        // Kept in SceneGameManager so the Build methods can reach it during the build.
        GameManager gameManager = SceneGameManager = Inspector.Add<GameManager>("GameManager");
        Inspector.Set(gameManager, "_gameSetup", Setup);
        Inspector.Set(gameManager, "_camera", camera);

        // The shared canvas; its GraphicRaycaster lets the UI buttons receive clicks.
        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.gameObject.AddComponent<GraphicRaycaster>();

        // Three NumberText children fill the experience, gold and gems fields, and three Star
        // children fill _stars. The panel starts inactive and is shared by GameManager and
        // UIManager.
        WinPanel winPanel = Inspector.Add<WinPanel>("WinPanel", canvas.transform);
        foreach (string number in new string[] { "_experience", "_gold", "_gems" })
        {
            Inspector.Set(winPanel, number, Inspector.Add<NumberText>(number, winPanel.transform));
        }
        ((Text)Inspector.Get(winPanel, "_titleMessage")).gameObject.AddComponent<Outline>();
        Inspector.Set(winPanel, "_stars", Children(winPanel.transform, "Star", 3));
        Inspector.Set(winPanel, "_winMessage", "YOU WIN");
        Inspector.Set(winPanel, "_loseMessage", "YOU LOSE");
        winPanel.gameObject.SetActive(false);

        Inspector.Set(gameManager, "_winPanel", winPanel);

        Inspector.Set(Inspector.Add<UIManager>("UIManager", canvas.transform), "_winPanel", winPanel);
        // The message box: its text and buttons on its panel, hidden until a message shows.
        MessagesManager messages = Inspector.Add<MessagesManager>("MessagesManager", canvas.transform);
        Transform messagePanel = ((GameObject)Inspector.Get(messages, "_panel")).transform;
        Button messageAction = (Button)Inspector.Get(messages, "_actionButton");
        ((Text)Inspector.Get(messages, "_messageText")).transform.SetParent(messagePanel);
        messageAction.transform.SetParent(messagePanel);
        ((Text)Inspector.Get(messages, "_actionButtonText")).transform.SetParent(messageAction.transform);
        messageAction.onClick.AddListener(messages.PressButton);
        AddButton("Close", messagePanel, messages.Close);
        messagePanel.gameObject.SetActive(false);
        // Each inventory template read from its fields is swapped for a prefab of the same runtime
        // type, so each field must already hold an object for GetType to work.
        Inventory inventory = Inspector.Add<Inventory>("Inventory", canvas.transform, true);
        foreach (string template in new string[] { "_groupTemplate", "_itemTemplate", "_hairItemTemplate", "_emptyItem", "_emptyHairItem" })
        {
            Inspector.Set(inventory, template, Inspector.Prefab(Inspector.Get(inventory, template).GetType(), template));
        }
        // The rows of one category form one toggle group.
        ((Transform)Inspector.Get(Inspector.Get(inventory, "_groupTemplate"), "_itemsContainer")).gameObject.AddComponent<ToggleGroup>();
        // Six category buttons, named Category 1 to Category 6.
        Inspector.Set(inventory, "_categoryButtons", Children(inventory.transform, "Category", 6));
        // The equipment and skin color sections share one setup: each block builder gets a Color
        // Block prefab and its picker, and only the skin pair has its skin flags set to true.
        foreach (string colors in new string[] { "equipment", "skin" })
        {
            object builder = Inspector.Get(inventory, "_" + colors + "ColorBlocks");
            object picker = Inspector.Get(inventory, "_" + colors + "ColorPicker");
            Inspector.Set(builder, "_blockTemplate", Inspector.Prefab(typeof(ColorBlock), "Color Block"));
            Inspector.Set(builder, "_colorPicker", picker);
            Inspector.Set(builder, "_skinBlocks", colors == "skin");
            Inspector.Set(picker, "_skin", colors == "skin");
        }
        // The selection panel gets two stat displayers, Item A and Item B.
        ItemSelector selector = (ItemSelector)Inspector.Get(inventory, "_itemSelectionPanel");
        Inspector.Set(selector, "_itemAStats", Inspector.Add<EquipmentStatsDisplayer>("Item A", selector.transform));
        Inspector.Set(selector, "_itemBStats", Inspector.Add<EquipmentStatsDisplayer>("Item B", selector.transform));

        // Two stages of three points use Levels 0 to 5 through s * 3 + p, so stage 2, point 3 gets
        // Levels[5] as Map Point 6. The stages sit 100 units apart on x, and the points at local x
        // -8, 0 and 8.
        MapStageManager stageManager = SceneMapStages = Inspector.Add<MapStageManager>("MapStageManager");
        MapStageManager.Stage[] stages = new MapStageManager.Stage[2];
        for (int s = 0; s < stages.Length; s++)
        {
            GameObject container = Child(stageManager.transform, "Stage " + (s + 1));
            container.transform.position = new Vector3(s * 100f, 0f, 0f);
            List<MapPoint> points = new List<MapPoint>();
            for (int p = 0; p < 3; p++)
            {
                MapPoint point = Inspector.Add<MapPoint>("Map Point " + (s * 3 + p + 1), container.transform);
                point.transform.localPosition = new Vector3(-8f + p * 8f, 0f, 0f);
                Inspector.Set(point, "_level", Levels[s * 3 + p]);
                points.Add(point);
            }
            stages[s] = new MapStageManager.Stage();
            Inspector.Set(stages[s], "_container", container);
            Inspector.Set(stages[s], "_leftLimit", 10f);
            Inspector.Set(stages[s], "_rightLimit", 10f);
            Inspector.Set(stages[s], "_mapPoints", points);
        }
        Inspector.Set(stageManager, "_stages", stages);

        MapManager mapManager = Inspector.Add<MapManager>("MapManager", canvas.transform);
        Inspector.Set(mapManager, "_mapCanvas", canvas);
        Inspector.Set(mapManager, "_mapInfoDisplayer", Inspector.Add<MapInfoDisplayer>("MapInfoDisplayer", canvas.transform));
        Inspector.Set(mapManager, "_levelUpPanel", Inspector.Add<LevelUpPanel>("LevelUpPanel", canvas.transform));
        // The map camera starts at z = -10 with no rotation.
        Inspector.Set(mapManager, "_initialCameraPosition", new Vector3(0f, 0f, -10f));
        Inspector.Set(mapManager, "_initialCameraRotation", Quaternion.identity);

        // These methods run last so the managers and canvas they attach to already exist.
        BuildSavesScreens(canvas);
        BuildMatchScreens(canvas);
        BuildShopScreens(canvas);
        BuildInventoryScreens(canvas);
        BuildOnlineScreens(canvas);
        BuildFightObjects(canvas);
    }
}

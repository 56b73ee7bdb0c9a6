/*
 * Keeps one save slot's player progress and a set of device-wide settings in memory, and persists
 * them: per-slot data goes to an ES2 file named from _savePath plus the slot id, and global
 * settings go to PlayerPrefs. Data holds the per-slot state and computes derived values such as
 * player level and equipped items through the SaveManager.Instance singleton, so a single live
 * SaveManager must exist before those properties are read. Load fills Data tag by tag, using a
 * default for each missing tag, and Save writes every tag back. Save is throttled: calls that
 * arrive inside the throttle window only set a pending flag, and Update performs that write later.
 * Currency, experience, level and buff helpers change Data and then call Save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Persistent singleton component; the first instance to run Awake owns the static _instance and
/// survives scene loads, and later duplicates destroy themselves.
/// </summary>
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake. Everything in Data reaches shared services through this reference, so it
    /// must be assigned before any Data property that touches Setup or Database is read.
    /// </summary>
    private static SaveManager _instance = null;

    #region variables
    //SAVE VARIABLES
    [Serializable] public class Data
    {
        /// <summary>
        /// Per-slot save state. The four crystal counters are public fields that Load, Save and the
        /// crystal helpers below reach directly; most other state sits in private serialized fields
        /// behind properties. Several getters and setters read SaveManager.Instance, so any Data
        /// object depends on the live singleton.
        /// </summary>
        public int fireCrystalAmount;
        public int iceCrystalAmount;
        public int poisonCrystalAmount;
        public int lightCrystalAmount;

        /// <summary>
        /// Starts as an empty 0x0 array and carries no SerializeField attribute; Load and Save move
        /// its contents through ES2 with Read2DArray and Write, and Load replaces it with a 1x2
        /// array when the tag is missing.
        /// </summary>
        bool[,] _skillsStateArray = new bool[0,0];
        /// <summary>
        /// _playerLevel is only a cache that the PlayerLevel getter rewrites from experience;
        /// _mapLevel is the highest level index passed to BeatLevel, and _infiniteLevel is stored
        /// and restored as read.
        /// </summary>
        [SerializeField]
        int _skillPoints, _playerLevel, _experience,
            _mapLevel, _infiniteLevel;
        [SerializeField]
        StatsUpgrade _upgrade, _upgradeBoostPercent, _extraCapStats;

        [SerializeField]
        int _gold, _gems;
        [SerializeField]
        int
        _helmet, _leftWeapon, _rightWeapon, _armor, _accessory;

        /// <summary>
        /// Indexed by equipment Id. A value above zero means the item is owned, and that same value
        /// is the item's level, so UpgradeEquipment adds to it and GetEquipmetLevel returns it.
        /// Load sizes it to the current database equipment count.
        /// </summary>
        [SerializeField] int[] _inventory;
        /// <summary>
        /// Parallel to _inventory and indexed by equipment Id; each entry is a crystal id that
        /// GetEquipmentCrystal resolves through Database.GetCrystalById when the equipment has no
        /// fixed crystal.
        /// </summary>
        [SerializeField] int[] _inventoryCrystals;

        [SerializeField] ColorSettings _skin;
        [SerializeField] bool _skinColorMode;
        [SerializeField] ColorSettings[] _equipmentColor;

        [SerializeField] int _hair;
        [SerializeField] ColorSettings _hairColor;

        [SerializeField] GameSetup.characterClass _class;

        /// <summary>
        /// Held as DateTime here but written as the long from ToBinary and rebuilt with FromBinary.
        /// DateTime.MinValue is the default when a tag is missing.
        /// </summary>
        [SerializeField] DateTime _lastRewardAd, _lastDoubleRewardAd, _lastChestRewardAd;
        [SerializeField] DateTime _lastOfferPurchase;
        [SerializeField] LevelSaveData[] _levelsData;        
        [SerializeField]
        GameManager.historyPhase _historyPhase;

        //MULTIPLAYER
        [SerializeField]
        int _multiplayerXP;
        [SerializeField]
        int _wins, _losses, _winstreak, _bestWinstreak;
        [SerializeField]
        bool _multiplayerGameInProgress;

        //CONSUMABLES
        [SerializeField]
        float _expMultiplier = 1f, _goldMultiplier = 1f, _gemsMultiplier = 1f;

        //SKILLS
        public bool[,] SkillsStateArray
        {
            get { return _skillsStateArray; }
            set { _skillsStateArray = value; }
        }
        public int SkillPoints
        {
            get { return _skillPoints; }
            set { _skillPoints = value; }
        }

        //CHARACTER DATA
        public StatsUpgrade Upgrade
        {
            get
            {
                return _upgrade;
            }

            set
            {
                _upgrade = value;
            }
        }
        public int PlayerLevel
        {
            get {               
                // Recomputed on every read from the current Experience using floor rounding, and
                // cached in _playerLevel as a side effect. It has no setter, so a level can only
                // change through Experience.
                _playerLevel = SaveManager.Instance.Setup.PlayerLevelProgress.GetLevelByExperience(Experience, LevelProgress.levelRound.Floor, true);
                return _playerLevel; }
        }
        public int Experience
        {
            get { return _experience; }
            set {
                // The old value is kept so CheckLevelUp can compare old and new totals.
                int previousExperience = _experience;
                _experience = value;
                // Every assignment runs the level-up check, which may grant rewards and always
                // calls Save. Because of this, a += on Experience both rewards level-ups and
                // queues or performs a write.
                SaveManager.Instance.CheckLevelUp(previousExperience);
            }
        }
        public int CurrentLevelExperience
        { get {
                // Experience needed to reach the current level, and NextLevelExperience the amount
                // for the level after it; both use PlayerLevel, so each read recomputes the level
                // first.
                return SaveManager.Instance.Setup.PlayerLevelProgress.GetExperienceByLevel(PlayerLevel, false);
            }
        }
        public int NextLevelExperience
        { get
            {
                return SaveManager.Instance.Setup.PlayerLevelProgress.GetExperienceByLevel(PlayerLevel+1, false);
            } }
        public int Gold
        {
            get { return _gold; }
            set { _gold = value; }
        }

        public int Helmet
        {
            get
            {
                return _helmet;
            }

            set
            {
                _helmet = value;
            }
        }
        public int LeftWeapon
        {
            get
            {
                return _leftWeapon;
            }

            set
            {
                _leftWeapon = value;
            }
        }
        public int RightWeapon
        {
            get
            {
                return _rightWeapon;
            }

            set
            {
                _rightWeapon = value;
            }
        }
        public int Armor
        {
            get
            {
                return _armor;
            }

            set
            {
                _armor = value;
            }
        }
        public int Accessory
        {
            get
            {
                return _accessory;
            }

            set
            {
                _accessory = value;
            }
        }
        public EquipmentData HelmetEquipment
        {
            get {
                EquipmentData equipment = null;
                // An id of -1 means the slot is empty and gives null without querying the
                // database. Any other id, including ids not in the database, goes to
                // GetEquipmentById.
                if (this.Helmet > -1)
                {
                    equipment = SaveManager.Instance.Setup.Database.GetEquipmentById(this.Helmet);
                }
                return equipment; }
        }
        public EquipmentData LeftWeaponEquipment
        {
            get
            {
                EquipmentData equipment = null;
                if (this.LeftWeapon > -1)
                {
                    equipment = SaveManager.Instance.Setup.Database.GetEquipmentById(this.LeftWeapon);
                }
                return equipment;
            }
        }
        public EquipmentData RightWeaponEquipment
        {
            get
            {
                EquipmentData equipment = null;
                if (this.RightWeapon > -1)
                {
                    equipment = SaveManager.Instance.Setup.Database.GetEquipmentById(this.RightWeapon);
                }
                return equipment;
            }
        }        
        public EquipmentData ArmorEquipment
        {
            get
            {
                EquipmentData equipment = null;
                if (this.Armor > -1)
                {
                    equipment = SaveManager.Instance.Setup.Database.GetEquipmentById(this.Armor);
                }
                return equipment;
            }
        }
        public EquipmentData AccessoryEquipment
        {
            get
            {
                EquipmentData equipment = null;
                if (this.Accessory > -1)
                {
                    equipment = SaveManager.Instance.Setup.Database.GetEquipmentById(this.Accessory);
                }
                return equipment;
            }
        }

        /// <summary>
        /// Each level reads the inventory entry of the equipped item, and GetEquipmetLevel returns
        /// 0 for an empty slot because the equipment getter gives null.
        /// </summary>
        public int HelmetLevel
        { get { return GetEquipmetLevel(HelmetEquipment); } }
        public int LeftWeaponLevel
        { get { return GetEquipmetLevel(LeftWeaponEquipment); } }
        public int RightWeaponLevel
        { get { return GetEquipmetLevel(RightWeaponEquipment); } }
        public int ArmorLevel
        { get { return GetEquipmetLevel(ArmorEquipment); } }
        public int AccessoryLevel
        { get { return GetEquipmetLevel(AccessoryEquipment); } }

        public int[] Inventory
        {
            get
            {
                return _inventory;
            }

            set
            {
                _inventory = value;
            }
        }
        public ColorSettings Skin
        {
            get
            {
                return _skin;
            }

            set
            {
                _skin = value;
            }
        }
        public GameSetup.characterClass Class
        {
            get
            {
                return _class;
            }

            set
            {
                _class = value;
            }
        }
        public GameDatabase.CharacterClassSettings ClassData
        {
            get
            {
                // Resolved on each read through Instance.Database from the stored Class, so it
                // follows Class changes immediately.
                return SaveManager.Instance.Database.GetClassData(this.Class);
            }
        }
        public ColorSettings[] EquipmentColor
        {
            get
            {
                return _equipmentColor;
            }

            set
            {
                _equipmentColor = value;
            }
        }
        public int Gems
        {
            get
            {
                return _gems;
            }

            set
            {
                _gems = value;
            }
        }
        public int Hair
        {
            get
            {
                return _hair;
            }

            set
            {
                _hair = value;
            }
        }
        public ColorSettings HairColor
        {
            get
            {
                return _hairColor;
            }

            set
            {
                _hairColor = value;
            }
        }
        //LEVELS
        public int MapLevel
        {
            get
            {
                return _mapLevel;
            }

            set
            {
                _mapLevel = value;
            }
        }
        public DateTime LastRewardAd
        {
            get
            {
                return _lastRewardAd;
            }

            set
            {
                _lastRewardAd = value;
            }
        }
        public int InfiniteLevel
        {
            get
            {
                return _infiniteLevel;
            }

            set
            {
                _infiniteLevel = value;
            }
        }
        public LevelSaveData[] LevelsData
        {
            get
            {
                return _levelsData;
            }

            set
            {
                _levelsData = value;
            }
        }
        public bool SkinColorMode
        {
            get
            {
                return _skinColorMode;
            }

            set
            {
                _skinColorMode = value;
            }
        }
        public StatsUpgrade UpgradeBoostPercent
        {
            get
            {
                return _upgradeBoostPercent;
            }

            set
            {
                _upgradeBoostPercent = value;
            }
        }
        public float ExpMultiplier
        {
            get
            {
                return _expMultiplier;
            }

            set
            {
                _expMultiplier = value;
            }
        }
        public float GoldMultiplier
        {
            get
            {
                return _goldMultiplier;
            }

            set
            {
                _goldMultiplier = value;
            }
        }
        public float GemsMultiplier
        {
            get
            {
                return _gemsMultiplier;
            }

            set
            {
                _gemsMultiplier = value;
            }
        }
        public StatsUpgrade ExtraCapStats
        {
            get
            {
                return _extraCapStats;
            }

            set
            {
                _extraCapStats = value;
            }
        }
        public DateTime LastDoubleRewardAd
        {
            get
            {
                return _lastDoubleRewardAd;
            }

            set
            {
                _lastDoubleRewardAd = value;
            }
        }
        public DateTime LastChestRewardAd
        {
            get
            {
                return _lastChestRewardAd;
            }

            set
            {
                _lastChestRewardAd = value;
            }
        }
        public int[] InventoryCrystals
        {
            get
            {
                return _inventoryCrystals;
            }

            set
            {
                _inventoryCrystals = value;
            }
        }
        public DateTime LastOfferPurchase
        {
            get
            {
                return _lastOfferPurchase;
            }

            set
            {
                _lastOfferPurchase = value;
            }
        }

        public GameManager.historyPhase HistoryPhase
        {
            get
            {
                return _historyPhase;
            }

            set
            {
                _historyPhase = value;
            }
        }

        //MULTIPLAYER        
        public int MultiplayerXP
        {
            get
            {
                return _multiplayerXP;
            }

            set
            {
                _multiplayerXP = value;
            }
        }        
        public int Wins
        {
            get
            {
                return _wins;
            }

            set
            {
                _wins = value;
            }
        }

        public int Losses
        {
            get
            {
                return _losses;
            }

            set
            {
                _losses = value;
            }
        }

        public int Winstreak
        {
            get
            {
                return _winstreak;
            }

            set
            {
                _winstreak = value;
            }
        }

        public int BestWinstreak
        {
            get
            {
                return _bestWinstreak;
            }

            set
            {
                _bestWinstreak = value;
            }
        }

        public bool MultiplayerGameInProgress
        {
            get
            {
                return _multiplayerGameInProgress;
            }

            set
            {
                // Every change is logged, including assignments during Load.
                Debug.Log("Multiplayer in progress changed: " + value);
                _multiplayerGameInProgress = value;
            }
        }

        //TOOLS
        public void SetStartExperience(int amount)
        {
            // Writes the raw field and skips the Experience setter, so no level-up check or save
            // runs. Load calls this before assigning Experience so the setter sees the loaded
            // value as its previous value and compares equal totals.
            _experience = amount;
        }

        public bool EquipmentUnlocked(EquipmentData equipment)
        {
            bool unlocked = false;

            // Ownership is the inventory entry being above zero. An Id outside the Inventory array
            // throws IndexOutOfRangeException.
            if (Inventory[equipment.Id] > 0)
            {
                unlocked = true;
            }

            return unlocked;
        }
        public int GetEquipmetLevel(EquipmentData equipment)
        {
            int level = 0;
            // Uses Unity's object truth test, so a null or destroyed EquipmentData yields level 0.
            if (equipment)
            {
                level = Inventory[equipment.Id];
            }
            return level;
        }
        public void UpgradeEquipment(EquipmentData equipment, int amount)
        {
            UpgradeEquipment(equipment.Id, amount);
        }
        public void UpgradeEquipment(int equipment, int amount)
        {
            // Adds to the owned level in place. For example, an entry of 1 with amount 2 becomes
            // 3, and an entry of 0 with amount 1 makes the item owned at level 1. It does not save
            // by itself.
            Inventory[equipment] += amount;
        }
        public void SetCrystalEquipment(EquipmentData equipment, Crystal crystal)
        {
            // Turns a Crystal asset into its id through the database, then goes through the int
            // overload so every path ends in the same array write.
            int crystalId = SaveManager.Instance.Database.GetCrystalId(crystal);
            SetCrystalEquipment(equipment.Id, crystalId);
        }
        public void SetCrystalEquipment(EquipmentData equipment, int crystal)
        {
            SetCrystalEquipment(equipment.Id, crystal);
        }
        public void SetCrystalEquipment(int equipment, int crystal)
        {
            // Writes through SaveManager.Instance.GameData instead of this object, so on a Data
            // instance that is not the active GameData the change lands on the active one.
            SaveManager.Instance.GameData.InventoryCrystals[equipment] = crystal;
        }
        public Crystal GetEquipmentCrystal(EquipmentData equipment)
        {
            Crystal crystal = null;
            if (equipment)
            {
                // A crystal fixed on the equipment asset takes precedence. The stored crystal id
                // is consulted only when the asset has none.
                if (equipment.Crystal)
                {
                    crystal = equipment.Crystal;
                }
                else
                {
                    int crystalId = SaveManager.Instance.GameData.InventoryCrystals[equipment.Id];
                    crystal = SaveManager.Instance.Database.GetCrystalById(crystalId);
                }
            }
            return crystal;
        }
        public int GetCrystalAmount(Crystal crystal)
        {
            // Matches on the crystal's display name exactly. Any other name returns 0, and like
            // the write helper it reads the active GameData rather than this instance.
            switch (crystal.Name)
            {
                case "Fire Crystal":
                    return SaveManager.Instance.GameData.fireCrystalAmount;
                case "Ice Crystal":
                    return SaveManager.Instance.GameData.iceCrystalAmount;
                case "Poison Crystal":
                    return SaveManager.Instance.GameData.poisonCrystalAmount;
                case "Light Crystal":
                    return SaveManager.Instance.GameData.lightCrystalAmount;
                default:
                    return 0;
            }
        }
        public void ChangeCrystalAmount(Crystal crystal, int amount)
        {
            // Adds a signed amount to the counter whose name matches, so a negative amount spends
            // crystals. Unmatched names change nothing, and no save is triggered here.
            switch (crystal.Name)
            {
                case "Fire Crystal":
                    SaveManager.Instance.GameData.fireCrystalAmount += amount;
                    break;
                case "Ice Crystal":
                    SaveManager.Instance.GameData.iceCrystalAmount += amount;
                    break;
                case "Poison Crystal":
                    SaveManager.Instance.GameData.poisonCrystalAmount += amount;
                    break;
                case "Light Crystal":
                    SaveManager.Instance.GameData.lightCrystalAmount += amount;
                    break;
                default:
                    break;
            }
        }
    }

    [Serializable] public class GlobalSaveData
    {
        /// <summary>
        /// Device-wide settings that are not tied to a save slot. GlobalDataLoad and GlobalDataSave
        /// copy them to and from PlayerPrefs keys rather than the ES2 slot file.
        /// </summary>
        [SerializeField]
        float _sfxVolume, _musicVolume;
        [SerializeField]
        int _resolution;
        [SerializeField]
        bool _tutorialPassed, _hopelessBossPassed, _bestAllCategories;

        [SerializeField]
        string[] _cachedIAPs;
        [SerializeField]
        bool _iapCached;       

        public float SfxVolume
        {
            get
            {
                return _sfxVolume;
            }

            set
            {
                // Volumes are clamped into 0..1 on every assignment, so for example a loaded 1.3
                // is stored as 1 and -0.2 is stored as 0.
                value = Mathf.Clamp(value, 0f, 1f);
                _sfxVolume = value;
            }
        }

        public float MusicVolume
        {
            get
            {
                return _musicVolume;
            }

            set
            {
                value = Mathf.Clamp(value, 0f, 1f);
                _musicVolume = value;
            }
        }

        public int Resolution
        {
            get
            {
                return _resolution;
            }

            set
            {
                _resolution = value;
            }
        }

        public bool TutorialPassed
        {
            get
            {
                return _tutorialPassed;
            }

            set
            {
                _tutorialPassed = value;
            }
        }

        public bool HopelessBossPassed
        {
            get
            {
                return _hopelessBossPassed;
            }

            set
            {
                _hopelessBossPassed = value;
            }
        }

        public bool BestAllCategories
        {
            get
            {
                return _bestAllCategories;
            }

            set
            {
                _bestAllCategories = value;
            }
        }

        public string[] CachedIAPs
        {
            get
            {
                return _cachedIAPs;
            }

            set
            {
                _cachedIAPs = value;
            }
        }

        public bool IapCached
        {
            get
            {
                return _iapCached;
            }

            set
            {
                _iapCached = value;
            }
        }
    }

	//#SAVEPATHS
	static int _saveFileID = 0;
	public static SaveManager Instance
    {
		get { return _instance; }
	}
    
	/// <summary>
	/// Changing the slot id clears the loaded flag, so Save refuses to write until the next Load.
	/// This stops the data of the previous slot from being written into the new slot's file.
	/// </summary>
	public static int SaveFileId {

		get {
			return _saveFileID;
		}
		set {
			_hasLoadedFile = false;
			_saveFileID = value;
		}
	}
    public Data GameData
    {
        get { return _data ; }
        set { _data = value; }
    }
	private string PathTag
    {
        // Builds an ES2 path with a tag parameter for the current slot file, for example slot 2
        // and the Class key give _savePath + "2?tag=Class". The single-value ES2.Save calls below
        // use it to rewrite one tag without a full Save.
        get { return _savePath + SaveFileId + "?tag=" ; }
    }
    /// <summary>
    /// Base name of every slot file. The slot id is appended directly, so slots 0 and 1 use the
    /// base name followed by "0" and "1".
    /// </summary>
    public const string _savePath = @"banana.dat";
    /// <summary>
    /// Tag names inside the slot file. Load and Save must use the same constant for each value, and
    /// changing a string orphans that value in existing files, which then load with the default.
    /// </summary>
    private const string
        _fireCrystalPath = "FireCrystalAmount",
        _iceCrystalPath = "IceCrystalAmount",
        _poisonCrystalPath = "PoisonCrystalAmount",
        _lightCrystalPath = "LightCrystalAmount",

        _skillPointsPath = "SkillPoints",
        _skillsStatePath = "SkillsStatePath",

        _playerLevelPath = "PlayerLevel",
        _mapLevelPath = "MapLevel",
        _mapLevelsDataPath = "MapLevelsData",

        _infiniteLevelPath = "InfiniteLevel",

        _experiencePath = "Experience",
        _upgradePath = "Upgrade",
        _upgradePercentPath = "UpgradePercent",

        _goldPath = "Gold",
        _gemsPath = "Gems",

        _helmetPath = "Helmet",
        _leftWeaponPath = "LeftWeapon",
        _rightWeaponPath = "RightWeapon",
        _armorPath = "Armor",
        _accessoryPath = "Accessory",
        _inventoryPath = "Inventory",
        _inventoryCrystalPath= "InventoryCrystal",

        _skinPath = "Skin",
        _skinColorModePath = "SkinColorMode",
        _equipmentColorPath = "EquipmentColor",

        _classPath = "Class",

        _hairPath = "Hair",
        _hairColorPath = "HairColor",
        _lastRewardAdPath = "LastRewardAd",

        _lastDoubleRewardAdPath = "LastDoubleRewardAd",
        _lastChestRewardAdPath = "LastChestRewardAd",
        _lastOfferPurchasePath = "LastOfferPurchase",

        //CONSUMABLES
        _lastEnergyPath = "LastEnergy",
        _energyPath = "Energy",
        _expMultiplierPath = "ExpMultiplier",
        _goldMultiplierPath = "GoldMultiplier",
        _gemsMultiplierPath = "GemsMultiplier",
        _extraStatsCapPath = "ExtraCapStats",

        _historyPhasePath = "HistoryPhase";

    //MULTIPLAYER
    private const string _multiplayerXPPath = "MultiplayerXP";
    private const string _winsPath = "Wins";
    private const string _lossesPath = "Losses";
    private const string _winstreakPath = "Winstreak";
    private const string _bestWinstreakPath = "BestWinstreak";

    private const string _multiplayerInProgressPath = "MpInProgress";

    //GLOBAL
    private const string _sfxVolumePath = "SfxVolume", _musicVolumePath = "MusicVolume";
    private const string _resolutionPath = "Resolution";
    /// <summary>
    /// PlayerPrefs keys for the global settings. They are shared by all slots and are seeded in
    /// Start when missing.
    /// </summary>
    private const string _tutorialPassedPath = "TutorialPassedT";
    private const string _hopelessBossPassedPath = "HopelessBossPassed";
    private const string _bestAllCategoriesPath = "BestAllCategories";
    private const string _iapCachesPath = "IapCahes";
    /// <summary>
    /// _cachedIapPath holds the 0/1 flag that tells whether product strings are cached, and
    /// _iapCachesPath is a prefix that gets a product index appended, giving one key per IAP
    /// product.
    /// </summary>
    private const string _cachedIapPath = "CachedIap";
    //#ENDSAVEPATHS

    public delegate void d_onSave();
    /// <summary>
    /// Invoked only after a real write to disk, not when a call is merged into a pending save.
    /// </summary>
    public d_onSave OnSave;

    public delegate void d_onSaveAttempt();
    /// <summary>
    /// Invoked at the start of every Save call, before the loaded check and the throttle, so
    /// listeners run even when nothing is written.
    /// </summary>
    public d_onSaveAttempt OnSaveAttempt;


    private Data _data = new Data();
    private GlobalSaveData _globalData = new GlobalSaveData();

    //DELAY SAVE
    private float _currentSaveFrequency = 0f, _saveFrequency = 0.5f;
    /// <summary>
    /// The throttle counter counts down in unscaled seconds, and while it is above zero non-forced
    /// saves only set _savePending. _saveFrequency is the window of 0.5 seconds that starts after
    /// each real write.
    /// </summary>
    private bool _savePending = false;


    /// <summary>
    /// Assigned in the inspector. Load and the level-up code reach both objects through the
    /// Database and Setup properties.
    /// </summary>
    [SerializeField]
    private GameDatabase _database;
    [SerializeField]
    private GameSetup _setup;
    public GameDatabase Database
    {
        get
        {
            return _database;
        }
    }
    public GameSetup Setup
    {
        get
        {
            return _setup;
        }
    }
    public GlobalSaveData GlobalData
    {
        get
        {
            return _globalData;
        }
    }

    //FILE CONTROL
    [SerializeField]
    private bool _autoLoad = true;
    /// <summary>
    /// Static, so it persists across scene loads together with the slot id. It is set by
    /// Load(reader), cleared when SaveFileId changes, and gates Save and the quit and pause saves.
    /// </summary>
    private static bool _hasLoadedFile = false;

    #endregion

    #region mono

    void Awake() {
		// Unity's object truth test on Instance detects a live first instance, and the duplicate
		// then destroys its whole GameObject.
		if (Instance)
			Destroy(gameObject);
		else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
		//Se inician las variables de control global
        if (!PlayerPrefs.HasKey(_sfxVolumePath))
        {
            // Seeds each global key only when it is absent, so GlobalDataLoad reads defaults on a
            // first run and keeps user values later. The IAP cached flag is not seeded, so
            // PlayerPrefs.GetInt returns 0 for it and it reads as false.
            PlayerPrefs.SetFloat(_sfxVolumePath, Setup.DefaultSfxVolume);
        }
        if (!PlayerPrefs.HasKey(_musicVolumePath))
        {
            PlayerPrefs.SetFloat(_musicVolumePath, Setup.DefaultMusicVolume);
        }
        if (!PlayerPrefs.HasKey(_resolutionPath))
        {
            PlayerPrefs.SetInt(_resolutionPath, 0);
        }
        if (!PlayerPrefs.HasKey(_tutorialPassedPath))
        {
            PlayerPrefs.SetInt(_tutorialPassedPath, 0);
        }
        if (!PlayerPrefs.HasKey(_hopelessBossPassedPath))
        {
            PlayerPrefs.SetInt(_hopelessBossPassedPath, 0);
        }
        if (!PlayerPrefs.HasKey(_bestAllCategoriesPath))
        {
            PlayerPrefs.SetInt(_bestAllCategoriesPath, 0);
        }

        // When auto-loading is disabled in the inspector, nothing is loaded until ForceLoad runs,
        // and until then Save only logs an error.
        if (_autoLoad)
        {
            Load();
        }
    }

    void OnApplicationQuit()
    {
        // A forced save here bypasses the throttle so the quit write happens at once. Without the
        // loaded check it would only log an error.
        if (_hasLoadedFile)
        {
            Save(true);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Saves only when the app goes into the background (pause true), not when it resumes.
        if (pause)
        {
            if (_hasLoadedFile)
            {
                Save(true);
            }
        }
    }

    #endregion

    public void ForceLoad()
    {
        Load();
    }

    public bool SaveFileExist(int fileId)
    {
        // Only checks the slot file's existence through ES2, not whether it holds valid data.
        return ES2.Exists(_savePath + fileId);
    }
    public bool ExistSaveFiles()
    {        
        // Scans slot ids 0 to 5 and returns true at the first existing file, logging each missing
        // id it passes.
        for (int i = 0; i < 6; i++)
        {
            if (SaveFileExist(i))
            {
                Debug.Log("SaveFileExist: " + i);
                return true;
            }
            else
            {
                Debug.Log("FILE DOES NOT EXIST: " + i);
            }            
        }
        return false;
    }

    public void DeleteSaveFile(int fileId)
    {
        // The remote DeleteCharacter call runs only when a local file existed and was deleted.
        // Neither step clears the in-memory Data.
        if (ES2.Exists(_savePath + fileId))
        {
            ES2.Delete(_savePath + fileId);
            PlayFabManager.Instance.DeleteCharacter(fileId);
        }
    }
    void Load()
    {
        // Starts the throttle at three windows (1.5 seconds with the default 0.5), so the Save
        // calls that happen while loading, including those from the Experience setter, are merged
        // into one pending write.
        _currentSaveFrequency = _saveFrequency * 3;
        GlobalDataLoad();
        // Global data is loaded first so the stored resolution index can be applied before the
        // slot file is read.
        Setup.SetResolution(GlobalData.Resolution);
        // The using block releases the ES2 reader after the tags are read.
        using (ES2Reader reader = ES2Reader.Create(_savePath + SaveFileId))
        {            
            Load(reader);
        }
        // Not forced, and the throttle is still above zero, so this only marks a pending save.
        // Update later writes the file back with every tag present, including defaults that were
        // filled in.
        Save();
    }

    public void Load( ES2Reader reader)
    {        
        // Set before any tag is read, so saves triggered by setters during the load pass the
        // loaded check and fall into the throttle rather than being rejected.
        _hasLoadedFile = true;

        // Each value follows the same rule: read the tag if it exists, otherwise assign a default.
        // An older file without a tag therefore loads and is saved back with the default.
        if (reader.TagExists(_fireCrystalPath))
        {
            _data.fireCrystalAmount = reader.Read<int>(_fireCrystalPath);
        }
        else
        {
            _data.fireCrystalAmount = 0;
        }
        if (reader.TagExists(_iceCrystalPath))
        {
            _data.iceCrystalAmount = reader.Read<int>(_iceCrystalPath);
        }
        else
        {
            _data.iceCrystalAmount = 0;
        }
        if (reader.TagExists(_poisonCrystalPath))
        {
            _data.poisonCrystalAmount = reader.Read<int>(_poisonCrystalPath);
        }
        else
        {
            _data.poisonCrystalAmount = 0;
        }
        if (reader.TagExists(_lightCrystalPath))
        {
            _data.lightCrystalAmount = reader.Read<int>(_lightCrystalPath);
        }
        else
        {
            _data.lightCrystalAmount = 0;
        }

        //SKILLS
        if (reader.TagExists(_skillsStatePath))
        {
            _data.SkillsStateArray = reader.Read2DArray<bool>(_skillsStatePath);
        }
        else
        {
            // Missing skill state becomes a 1x2 array of false values rather than keeping the
            // previous slot's array.
            _data.SkillsStateArray = new bool[1,2];
        }

        if (reader.TagExists(_skillPointsPath))
        {
            _data.SkillPoints = reader.Read<int>(_skillPointsPath);
        }
        else
        {
            _data.SkillPoints = 0;
        }

        //LEVEL CONTROL
        if (reader.TagExists(_mapLevelPath))
        {
            _data.MapLevel = reader.Read<int>(_mapLevelPath);
        }
        else
        {
            _data.MapLevel = 0;
        }

        if (reader.TagExists(_mapLevelsDataPath))
        {
            _data.LevelsData = reader.ReadArray<LevelSaveData>(_mapLevelsDataPath);
        }
        else
        {
            // A new file gets one LevelSaveData(0) per database level, so every level starts at
            // zero.
            _data.LevelsData = new LevelSaveData[Database.Levels.Length];
            for (int i = 0; i < _data.LevelsData.Length; i++)
            {
                _data.LevelsData[i] = new LevelSaveData(0);
            }
        }

        if (reader.TagExists(_infiniteLevelPath))
        {
            _data.InfiniteLevel = reader.Read<int>(_infiniteLevelPath);
        }
        else
        {
            _data.InfiniteLevel = 0;
        }

        #region CharacterStats
        //CHARACTER STATS
        if (reader.TagExists(_upgradePath))
        {
            _data.Upgrade = reader.Read<StatsUpgrade>(_upgradePath);
        }
        else
        {            
            // A missing Upgrade tag takes the starting upgrade from Setup, while the boost percent
            // and extra cap start as new empty StatsUpgrade objects.
            _data.Upgrade = Setup.StartPlayerUpgrade;
        }
        if (reader.TagExists(_upgradePercentPath))
        {
            _data.UpgradeBoostPercent = reader.Read<StatsUpgrade>(_upgradePercentPath);
        }
        else
        {            
            _data.UpgradeBoostPercent = new StatsUpgrade();
        }

        if (reader.TagExists(_extraStatsCapPath))
        {
            _data.ExtraCapStats = reader.Read<StatsUpgrade>(_extraStatsCapPath);
        }
        else
        {            
            _data.ExtraCapStats = new StatsUpgrade();
        }
        #endregion

        #region Currency
        if (reader.TagExists(_goldPath))
        {
            _data.Gold = reader.Read<int>(_goldPath);
        }
        else
        {
            _data.Gold = 0;
        }

        if (reader.TagExists(_gemsPath))
        {
            _data.Gems = reader.Read<int>(_gemsPath);
        }
        else
        {
            _data.Gems = 0;
        }
        #endregion

        #region Customization
        if (reader.TagExists(_skinPath)) {
			_data.Skin = reader.Read<ColorSettings>(_skinPath);
		} else {
            // The default skin takes its color from the picker list at the default block color id
            // and records that index. Slider values are left as ColorSettings creates them.
            int id = Setup.DefaultSkinColor.BlockColorId;
            _data.Skin = new ColorSettings();
            _data.Skin.Color = Setup.ColorPickerColorList[id];
            _data.Skin.ColorIndex = id;
		}		

		if (reader.TagExists (_skinColorModePath)) {
			_data.SkinColorMode = reader.Read<bool>(_skinColorModePath);
		} else {
			_data.SkinColorMode = false;
		}

		if (reader.TagExists(_equipmentColorPath)) {
			_data.EquipmentColor = reader.ReadArray<ColorSettings>(_equipmentColorPath);
		} else {
			// Five default equipment colors, one per equipment slot, each with the default color
			// and both sliders at 0.5. SaveCustomization also builds exactly five entries.
			_data.EquipmentColor = new ColorSettings[5];

            for (int i = 0; i < _data.EquipmentColor.Length; i++)
            {
                int id = Setup.DefaultEquipmentColor.BlockColorId;
                ColorSettings newColor = new ColorSettings();
                newColor.Color = Setup.ColorPickerColorList[id];
                newColor.Slider1 = 0.5f;
                newColor.Slider2 = 0.5f;
                newColor.ColorIndex = id;
                _data.EquipmentColor[i] = newColor;
            }
		}

		if (reader.TagExists(_classPath)) {
			// Class is stored as its int value and cast back; a missing tag gives Sword. It must
			// be set before the equipment section, because default gear comes from this class.
			_data.Class = (GameSetup.characterClass)reader.Read<int>(_classPath);			
		} else {
			_data.Class = GameSetup.characterClass.Sword;			
		}

		if (reader.TagExists(_hairPath)) {
			_data.Hair = reader.Read<int>(_hairPath);
		} else {
			// -1 means no hair style, the same value SaveCustomization uses when no style is
			// found.
			_data.Hair = -1;
		}

		if (reader.TagExists(_hairColorPath)) {
			_data.HairColor = reader.Read<ColorSettings>(_hairColorPath);			
		} else {
			int id = Setup.DefaultHairColor.BlockColorId;
            ColorSettings newColor = new ColorSettings();
            newColor.Color = Setup.ColorPickerColorList[id];
            newColor.Slider1 = 0.5f;
            newColor.Slider2 = 0.5f;
            newColor.ColorIndex = id;
            _data.HairColor = newColor;                                            
		}
        #endregion Customization

        //EQUIPMENT INVENTORY
        int[] inventory = new int[Setup.Database.Equipments.Length];
        // Both arrays are sized to the current database equipment count, so entries for ids the
        // file lacks stay 0, meaning unowned and crystal id 0.
        int[] crystalsInventory = new int[Setup.Database.Equipments.Length];
        // Copies only up to the shorter length. For example, a database of 10 items with 8 stored
        // entries leaves entries 8 and 9 at 0, and 12 stored entries drop the last 2.
        if (reader.TagExists(_inventoryPath))
        {
            int[] loadedInventory = reader.ReadArray<int>(_inventoryPath);
            int length = Mathf.Min(inventory.Length, loadedInventory.Length);
            for (int i = 0; i < length; i++)
            {
                inventory[i] = loadedInventory[i];
            }
        }
        if (reader.TagExists(_inventoryCrystalPath))
        {
            int[] loadedInventory = reader.ReadArray<int>(_inventoryCrystalPath);
            int length = Mathf.Min(crystalsInventory.Length, loadedInventory.Length);
            for (int i = 0; i < length; i++)
            {
                crystalsInventory[i] = loadedInventory[i];
            }
        }
        _data.Inventory = inventory;
        _data.InventoryCrystals = crystalsInventory;
        // Inventory is assigned before the equipment slots so a missing slot tag can equip the
        // class default and mark it owned.
        GameSetup.characterClass characterClass = GameData.Class;
        GameDatabase.CharacterClassSettings characterClassSettings = Setup.Database.GetClassData(characterClass);
        EquipmentSet characterClassEquipment = characterClassSettings.DefaultEquipment;

        if (reader.TagExists(_helmetPath))
        {
            _data.Helmet = reader.Read<int>(_helmetPath);
        }
        else
        {
            // When the tag is missing, the class default item for this slot is equipped and its
            // inventory entry set to 1, meaning owned at level 1. With no default the slot stays
            // -1. The four slots below repeat this pattern.
            int id = -1;
            EquipmentData loadedEquipment = characterClassEquipment.Helmet;
            if (loadedEquipment)
            {
                id = loadedEquipment.Id;
            }
            _data.Helmet = id;
            if (id > -1)
            {
                _data.Inventory[id] = 1;
            }
        }

        if (reader.TagExists(_leftWeaponPath))
        {
            _data.LeftWeapon = reader.Read<int>(_leftWeaponPath);
        }
        else
        {
            int id = -1;
            EquipmentData loadedEquipment = characterClassEquipment.LeftWeapon;
            if (loadedEquipment)
            {
                id = loadedEquipment.Id;
            }
            _data.LeftWeapon = id;
            if (id > -1)
            {
                _data.Inventory[id] = 1;
            }
        }

        if (reader.TagExists(_rightWeaponPath))
        {
            _data.RightWeapon = reader.Read<int>(_rightWeaponPath);
        }
        else
        {
            int id = -1;
            EquipmentData loadedEquipment = characterClassEquipment.RightWeapon;
            if (loadedEquipment)
            {
                id = loadedEquipment.Id;
            }
            _data.RightWeapon = id;
            if (id > -1)
            {
                _data.Inventory[id] = 1;
            }
        }

        if (reader.TagExists(_armorPath))
        {
            _data.Armor = reader.Read<int>(_armorPath);
        }
        else
        {
            int id = -1;
            EquipmentData loadedEquipment = characterClassEquipment.Armor;
            if (loadedEquipment)
            {
                id = loadedEquipment.Id;
            }
            _data.Armor = id;
            if (id > -1)
            {
                _data.Inventory[id] = 1;
            }
        }

        if (reader.TagExists(_accessoryPath))
        {
            _data.Accessory = reader.Read<int>(_accessoryPath);
        }
        else
        {
            int id = -1;
            EquipmentData loadedEquipment = characterClassEquipment.Accessory;
            if (loadedEquipment)
            {
                id = loadedEquipment.Id;
            }
            _data.Accessory = id;
            if (id > -1)
            {
                _data.Inventory[id] = 1;
            }
        }
        //#IAPS
        //COOLDOWN
        if (reader.TagExists(_lastRewardAdPath))
        {
            // Stored as the long from DateTime.ToBinary and rebuilt with FromBinary, which keeps
            // the DateTime kind.
            long loaded = reader.Read<long>(_lastRewardAdPath);
            _data.LastRewardAd = DateTime.FromBinary(loaded);
            print("Last ad: " + _data.LastRewardAd);
        }
        else
        {
            // MinValue marks that no ad has been watched. The other three timestamps use the same
            // default.
            _data.LastRewardAd = DateTime.MinValue;
        }
        //DOUBLEREWARDCOOLDOWN
        if (reader.TagExists(_lastDoubleRewardAdPath))
        {
            long loaded = reader.Read<long>(_lastDoubleRewardAdPath);
            _data.LastDoubleRewardAd = DateTime.FromBinary(loaded);
            print("Last double reward ad: " + _data.LastDoubleRewardAd);
        }
        else
        {
            _data.LastDoubleRewardAd = DateTime.MinValue;
        }

        //CHESTREWARDCOOLDOWN
        if (reader.TagExists(_lastChestRewardAdPath))
        {
            long loaded = reader.Read<long>(_lastChestRewardAdPath);
            _data.LastChestRewardAd = DateTime.FromBinary(loaded);
            print("Last chest reward ad: " + _data.LastChestRewardAd);
        }
        else
        {
            _data.LastChestRewardAd = DateTime.MinValue;
        }

        //OFFERPURCHASECOOLDOWN
        if (reader.TagExists(_lastOfferPurchasePath))
        {
            long loaded = reader.Read<long>(_lastOfferPurchasePath);
            _data.LastOfferPurchase = DateTime.FromBinary(loaded);
            print("Last offer purchase: " + _data.LastOfferPurchase);
        }
        else
        {
            _data.LastOfferPurchase = DateTime.MinValue;
        }

        //HSTORY
        if (reader.TagExists(_historyPhasePath))
        {
            // A missing tag starts the story at the Tutorial phase.
            _data.HistoryPhase = reader.Read<GameManager.historyPhase>(_historyPhasePath);
        }
        else
        {
            _data.HistoryPhase = GameManager.historyPhase.Tutorial;
        }

        //Level size
        int dataLevelCount = GameData.LevelsData.Length;
        int gameDatabaseLevelCount = Database.Levels.Length;
        // The level array is grown to the larger of the stored and database counts and never
        // shrunk. For example, 5 stored entries and 8 database levels give 8 entries, the last 3
        // new with zero, while 10 stored and 8 in the database keep all 10.
        int maxLevelCount = Mathf.Max(dataLevelCount, gameDatabaseLevelCount);
        LevelSaveData[] newLevelArray = new LevelSaveData[maxLevelCount];
        for (int i = 0; i < newLevelArray.Length; i++)
        {
            newLevelArray[i] = new LevelSaveData(0);
        }
        // Stored entries fill the first slots of the new array, replacing the zero placeholders.
        for (int i = 0; i < GameData.LevelsData.Length; i++)
        {
            newLevelArray[i] = GameData.LevelsData[i];
        }

        GameData.LevelsData = newLevelArray;

        if (reader.TagExists(_expMultiplierPath))
        {
            _data.ExpMultiplier = reader.Read<float>(_expMultiplierPath);
        }
        else
        {
            // Multipliers default to 1 so AddCurrency and AddExperience leave amounts unchanged.
            _data.ExpMultiplier = 1;
        }
        if (reader.TagExists(_goldMultiplierPath))
        {
            _data.GoldMultiplier = reader.Read<float>(_goldMultiplierPath);
        }
        else
        {
            _data.GoldMultiplier = 1;
        }
        if (reader.TagExists(_gemsMultiplierPath))
        {
            _data.GemsMultiplier = reader.Read<float>(_gemsMultiplierPath);
        }
        else
        {
            _data.GemsMultiplier = 1;
        }
        if (reader.TagExists(_experiencePath))
        {
            int loadedExperience = reader.Read<int>(_experiencePath);
            // Setting the raw field first means the setter on the next line sees equal old and new
            // totals, so loading does not count as gaining experience. The setter still calls
            // Save, which the load throttle defers.
            _data.SetStartExperience(loadedExperience);
            _data.Experience = loadedExperience;
        }
        else
        {
            // This assignment also runs the Experience setter and its level-up check and save,
            // comparing against whatever experience the field held before.
            _data.Experience = 0;
        }

        //MULTIPLAYER
        if (reader.TagExists(_multiplayerXPPath))
        {
            _data.MultiplayerXP = reader.Read<int>(_multiplayerXPPath);
        }
        else
        {
            _data.MultiplayerXP = 0;
        }
        if (reader.TagExists(_winsPath))
        {
            _data.Wins = reader.Read<int>(_winsPath);
        }
        else
        {
            _data.Wins = 0;
        }
        if (reader.TagExists(_lossesPath))
        {
            _data.Losses = reader.Read<int>(_lossesPath);
        }
        else
        {
            _data.Losses = 0;
        }
        if (reader.TagExists(_winstreakPath))
        {
            _data.Winstreak = reader.Read<int>(_winstreakPath);
        }
        else
        {
            _data.Winstreak = 0;
        }
        if (reader.TagExists(_bestWinstreakPath))
        {
            _data.BestWinstreak = reader.Read<int>(_bestWinstreakPath);
        }
        else
        {
            _data.BestWinstreak = 0;
        }

        if (reader.TagExists(_multiplayerInProgressPath))
        {
            // Assigned through the property, so the setter's log runs on every load.
            _data.MultiplayerGameInProgress = reader.Read<bool>(_multiplayerInProgressPath);
        }
        else
        {
            _data.MultiplayerGameInProgress = false;
        }
    }

    public void Save(bool force = false)
    {
        if (OnSaveAttempt != null)
        {
            OnSaveAttempt();
        }

        // Refuses to write before a load, so default data is never written over a slot that has
        // not been read.
        if (!_hasLoadedFile)
        {
            Debug.LogError("Trying to save while file isn't loaded");
            return;
        }

        if (force)
        {
            // Forcing only zeroes the counter; the normal path below then writes at once and
            // starts a new window.
            _currentSaveFrequency = 0;
        }

        // Calls inside the throttle window are merged into one pending write that Update
        // makes later.
        if (_currentSaveFrequency > 0)
        {
            _savePending = true;
            return;
        }
        else
        {
            // A real write restarts the window. For example, a save at t=0 writes, a call at t=0.2
            // only sets pending, and Update writes it once 0.5 unscaled seconds have passed.
            _currentSaveFrequency = _saveFrequency;
        }
        // Global PlayerPrefs data is written on each real slot write, so settings changes persist
        // even if only slot data was meant to be saved.
        GlobalDataSave();
        using (ES2Writer writer = ES2Writer.Create(_savePath + SaveFileId))
        {            
            Save(writer);
        }

        if (OnSave != null)
        {
            OnSave();
        }
    }    
    /// <summary>
    /// Writes every slot value under its tag with the given writer and commits with writer.Save at
    /// the end. PlayerLevel is read through its getter, so it is recomputed from experience at
    /// write time.
    /// </summary>
    public void Save(ES2Writer writer)
    {
        //CRYSTALS
        writer.Write<int>(_data.fireCrystalAmount, _fireCrystalPath);
        writer.Write<int>(_data.iceCrystalAmount, _iceCrystalPath);
        writer.Write<int>(_data.poisonCrystalAmount, _poisonCrystalPath);
        writer.Write<int>(_data.lightCrystalAmount, _lightCrystalPath);

        //SKILLS
        writer.Write<bool>(_data.SkillsStateArray, _skillsStatePath);
        writer.Write<int>(_data.SkillPoints, _skillPointsPath);

        //LEVEL
        writer.Write<int>(_data.PlayerLevel, _playerLevelPath);        
        writer.Write<int>(_data.MapLevel, _mapLevelPath);
        writer.Write<LevelSaveData>(_data.LevelsData, _mapLevelsDataPath);
        writer.Write<int>(_data.InfiniteLevel, _infiniteLevelPath);

        writer.Write<int>(_data.Experience, _experiencePath);
        writer.Write<StatsUpgrade>(_data.Upgrade, _upgradePath);
        writer.Write<StatsUpgrade>(_data.UpgradeBoostPercent, _upgradePercentPath);
        writer.Write<StatsUpgrade>(_data.ExtraCapStats, _extraStatsCapPath);

        //CURRENCY
        writer.Write<int>(_data.Gold, _goldPath);
        writer.Write<int>(_data.Gems, _gemsPath);

        //CUSTOMIZATION//
        writer.Write<ColorSettings>(_data.Skin, _skinPath);
        writer.Write<bool>(_data.SkinColorMode, _skinColorModePath);

        writer.Write<ColorSettings>(_data.EquipmentColor, _equipmentColorPath);

        writer.Write<int>((int)_data.Class, _classPath);

        writer.Write<int>(_data.Hair, _hairPath);
        writer.Write<ColorSettings>(_data.HairColor, _hairColorPath);

        //INVENTORY
        writer.Write<int>(_data.Inventory, _inventoryPath);

        writer.Write<int>(_data.InventoryCrystals, _inventoryCrystalPath);

        //EQUIPMENT
        writer.Write<int>(_data.Helmet, _helmetPath);
        writer.Write<int>(_data.LeftWeapon, _leftWeaponPath);
        writer.Write<int>(_data.RightWeapon, _rightWeaponPath);
        writer.Write<int>(_data.Armor, _armorPath);
        writer.Write<int>(_data.Accessory, _accessoryPath);

        //IAPS
        writer.Write<long>(_data.LastRewardAd.ToBinary(), _lastRewardAdPath);
        // Timestamps are written as ToBinary longs to match the long reads in Load.
        writer.Write<long>(_data.LastDoubleRewardAd.ToBinary(), _lastDoubleRewardAdPath);
        writer.Write<long>(_data.LastChestRewardAd.ToBinary(), _lastChestRewardAdPath);

        //OPTIONAL OFFERS
        writer.Write<long>(_data.LastOfferPurchase.ToBinary(), _lastOfferPurchasePath);

        //TUTORIAL
        writer.Write<GameManager.historyPhase>(_data.HistoryPhase, _historyPhasePath);

		//CONSUMABLES
        writer.Write<float>(_data.ExpMultiplier, _expMultiplierPath);
        writer.Write<float>(_data.GoldMultiplier, _goldMultiplierPath);
        writer.Write<float>(_data.GemsMultiplier, _gemsMultiplierPath);

        #region MultiplayerSave
        writer.Write<int>(_data.MultiplayerXP, _multiplayerXPPath);
        writer.Write<int>(_data.Wins, _winsPath);
        writer.Write<int>(_data.Losses, _lossesPath);
        writer.Write<int>(_data.Winstreak, _winstreakPath);
        writer.Write<int>(_data.BestWinstreak, _bestWinstreakPath);
        writer.Write<bool>(_data.MultiplayerGameInProgress, _multiplayerInProgressPath);

        #endregion MultiplayerSave        

        // Commits the buffered tags to the file; without this call none of the Write calls above
        // reach disk.
        writer.Save();    
    } 
    public void SaveClass()
    {
        // Writes just the class tag straight through ES2, bypassing the throttle and the loaded
        // check, and does not fire OnSave or OnSaveAttempt.
        ES2.Save((int)_data.Class, PathTag + _classPath);
    }
    public void SaveColorMode(bool mode)
    {
        _data.SkinColorMode = mode;
        // Updates memory and the single tag together, so the file matches even if no full Save
        // follows.
        ES2.Save(_data.SkinColorMode, PathTag + _skinColorModePath);
    }
    public void SaveCustomization(Hair hair, FileSelectionManager.ColorData hairColor, FileSelectionManager.ColorData skinColor, FileSelectionManager.ColorData rightWeapon, FileSelectionManager.ColorData leftWeapon, FileSelectionManager.ColorData helmet, FileSelectionManager.ColorData armor, FileSelectionManager.ColorData accessory)
    {
        int hairId = -1;
        if (hair)
        {
            // Finds the style's index by comparing references within the database's HairStyles
            // array. A null hair, or one not in the array, keeps -1.
            for (int i = 0; i < GameManager.Instance.GameSetup.Database.HairStyles.Length; i++)
            {
                Hair dataHair = GameManager.Instance.GameSetup.Database.HairStyles[i];
                if (dataHair == hair)
                {
                    hairId = i;
                    break;
                }
            }
        }
        _data.Hair = hairId;
        // Each customization value is written straight to its own tag as it is set, outside the
        // throttled Save path.
        ES2.Save(hairId, PathTag + _hairPath);

        ColorSettings newColor = new ColorSettings(hairColor.Color, hairColor.ColorIndex);
        _data.HairColor = newColor;
        ES2.Save(newColor, PathTag + _hairColorPath);

        ColorSettings newColorSkin = new ColorSettings(skinColor.Color, skinColor.ColorIndex);
        _data.Skin = newColorSkin;
        ES2.Save(newColorSkin, PathTag + _skinPath);

        // Built with five entries, each placed at its equipmentArrayPosition index, so the order
        // in the file follows that enum rather than the order of the parameters.
        ColorSettings[] swatch = new ColorSettings[5];
        newColor = new ColorSettings(rightWeapon.Color, rightWeapon.ColorIndex);
        swatch[(int)GameSetup.equipmentArrayPosition.RightWeapon] = newColor;
        newColor = new ColorSettings(leftWeapon.Color, leftWeapon.ColorIndex);
        swatch[(int)GameSetup.equipmentArrayPosition.LeftWeapon] = newColor;
        newColor = new ColorSettings(helmet.Color, helmet.ColorIndex);
        swatch[(int)GameSetup.equipmentArrayPosition.Helmet] = newColor;
        newColor = new ColorSettings(armor.Color, armor.ColorIndex);
        swatch[(int)GameSetup.equipmentArrayPosition.Armor] = newColor;
        newColor = new ColorSettings(accessory.Color, accessory.ColorIndex);
        swatch[(int)GameSetup.equipmentArrayPosition.Accessory] = newColor;        
        _data.EquipmentColor = swatch; 
        ES2.Save(swatch, PathTag + _equipmentColorPath);
    }

    #region saveTransations
    public bool CanBuy(GameSetup.Price price)
    {
        bool canBuy = false;

        // && binds tighter than ||, so this reads as (Gold and cost within gold) or (Gem and cost
        // within gems); any other currency cannot be bought. A cost equal to the balance is
        // allowed.
        if (price.Currency == GameSetup.currency.Gold && price.Cost <= _data.Gold || price.Currency == GameSetup.currency.Gem && price.Cost <= _data.Gems)
        {
            canBuy = true;
        }
        return canBuy;
    }
    public bool Buy(GameSetup.Price price)
    {
        if (CanBuy(price))
        {
            if (price.Currency == GameSetup.currency.Gold)
            {
                // The subtraction mirrors the branch CanBuy approved, so balances do not go below
                // zero through this path. A successful purchase then saves.
                _data.Gold -= price.Cost;
            }
            else if (price.Currency == GameSetup.currency.Gem)
            {
                _data.Gems -= price.Cost;
            }

            Save();
            return true;
        }
        return false;
    }
    public int AddCurrency(GameSetup.Price price)
    {
        int finalValue = 0;
        float appliedMultiplier = 1;

        if (price.Currency == GameSetup.currency.Gold)
        {
            // Only positive amounts get the multiplier, so deductions pass through unscaled. For
            // example, 100 gold with a 1.5 multiplier adds 150, while -50 removes exactly 50.
            if (price.Cost > 0)
            {
                appliedMultiplier = _data.GoldMultiplier;
            }
            // The cast truncates toward zero, so 33 with a 1.5 multiplier gives 49 rather than
            // 49.5. The returned value is what was actually added.
            finalValue = (int)(price.Cost * appliedMultiplier);
            _data.Gold += finalValue;
        }
        else if (price.Currency == GameSetup.currency.Gem)
        {
            if (price.Cost > 0)
            {
                appliedMultiplier = _data.GemsMultiplier;
            }
            finalValue = (int)(price.Cost * appliedMultiplier);
            _data.Gems += finalValue;
        }

        Save();
        return finalValue;
    }
    public int AddExperience( int amount)
    {
        // Truncates after scaling, so 25 with a 1.2 multiplier gives 30 and 5 with 1.1 gives 5.
        // Adding through the setter triggers the level-up check and a save.
        int finalValue = (int)(amount * _data.ExpMultiplier);
        _data.Experience += finalValue;
        return finalValue;
    }

    #endregion
    #region LevelControl
    public void BeatLevel(int levelIndex, int stars)
    {
        if (levelIndex > _data.MapLevel)
        {
            _data.MapLevel = levelIndex;
        }        
        // levelIndex is 1-based here, since entry levelIndex-1 is updated; MapLevel keeps the
        // highest index passed in. Stars only ever go up, so replaying with fewer stars keeps the
        // best result.
        if (stars > GameData.LevelsData[levelIndex-1].Stars)
        {
            GameData.LevelsData[levelIndex-1].Stars = stars;
        }

        Save();
    }
    public void CheckLevelUp(int previousExp)
    {
        int newExp = Instance.GameData.Experience;

        // A previous total below 1 is raised to 1 before the comparison, so an experience of 0 is
        // checked as 1.
        if (previousExp < 1)
            previousExp = 1;

        // The number of levels gained comes from the level progress table. Rewards are granted
        // only when it is positive, and a save follows in every case.
        int levelIncreases = Setup.PlayerLevelProgress.GetLevelIncrease(previousExp, newExp);

        if (levelIncreases > 0)
        {            
            LevelUpReward(levelIncreases);
        }
        Instance.Save();
    }
    void LevelUpReward(int levelIncreases)
    {
        int finalLevel = GameData.PlayerLevel;
        int previousLevel = finalLevel - levelIncreases;
        int levelDivider = Setup.LevelUpRewardDivider;
        // The multiplier is the final level divided by the divider, floored, plus one. For
        // example, level 7 with divider 5 gives 2; with GoldByLevelUp 10 and 2 levels gained, gold
        // is 10*2*2=40. The same multiplier covers every level gained in one call.
        int levelApplicator = Mathf.FloorToInt((float)finalLevel / levelDivider) + 1;
        int goldReward = Setup.GoldByLevelUp * levelApplicator * levelIncreases;
        int gemReward = Setup.GemsByLevelUp * levelApplicator * levelIncreases;
        int skillDivider = Setup.SkillPointsDivider;
        // Skill points use the ceiling of (final level + 1) over their divider. For example, level
        // 7 with divider 3 gives 3, times a multiplier of 1 times 2 levels gives 6 points.
        int skillApplicator = Mathf.CeilToInt((float)(finalLevel + 1) / skillDivider);
        int skillPointReward = Setup.SkillPointsMultiplier * skillApplicator * levelIncreases;        
        Debug.Log("Level up Reward (Multiplier: " + levelApplicator + ", Gold: " + goldReward + ", Gems: " + gemReward + ", Skill Points: " + skillPointReward + ")");

        GameData.Gold += goldReward;
        GameData.Gems += gemReward;
        GameData.SkillPoints += skillPointReward;
        Instance.Save();

        // Needs the SkillTreeController and MapManager singletons to exist. The panel receives the
        // previous and final levels each plus one, for example 6 and 8 when rising from 5 to 7.
        SkillTreeController.instance.RefreshUI();
        MapManager.Instance.LevelUpPanel.AddReward(previousLevel + 1, finalLevel + 1, goldReward, gemReward, skillPointReward);
    }
    #endregion

    #region Buffs
    public void AddExperienceMultiplier(float amount)
    {
        // Buffs add to the stored value without saving. They reach disk with the next Save of any
        // kind.
        GameData.ExpMultiplier += amount;
    }
    public void AddGoldMultiplier(float amount)
    {
        GameData.GoldMultiplier += amount;
    }
    public void AddGemsMultiplier(float amount)
    {
        GameData.GemsMultiplier += amount;
    }
    public void AddCooldownCap(float amount)
    {
        GameData.ExtraCapStats.AddUpgrade(GameDatabase.stat.Cooldown, amount);
    }
    #endregion

    #region TOOLS

    private void Update()
    {
        // Counts unscaled time each frame so the throttle keeps running while Time.timeScale is
        // 0, for example when the game is paused.
        if (_currentSaveFrequency > 0)
        {
            _currentSaveFrequency -= Time.unscaledDeltaTime;
        }
        else if (_savePending)
        {
            // On the frame where the counter drops to zero or below, only the decrement happens;
            // the pending write runs on the following frame through this branch.
            _savePending = false;
            Save();
        }
    }

    #endregion

    #region Global Data
    public void GlobalDataLoad()
    {
        // Values pass through the GlobalSaveData setters, so stored volumes outside 0..1 are
        // clamped on load. Integer flags count as true only when they equal 1.
        _globalData.SfxVolume = PlayerPrefs.GetFloat(_sfxVolumePath);
        _globalData.MusicVolume = PlayerPrefs.GetFloat(_musicVolumePath);
        _globalData.Resolution = PlayerPrefs.GetInt(_resolutionPath);
        _globalData.TutorialPassed = PlayerPrefs.GetInt(_tutorialPassedPath) == 1;
        _globalData.HopelessBossPassed = PlayerPrefs.GetInt(_hopelessBossPassedPath) == 1;
        _globalData.BestAllCategories = PlayerPrefs.GetInt(_bestAllCategoriesPath) == 1;
        _globalData.IapCached = PlayerPrefs.GetInt(_cachedIapPath) == 1;
        if (_globalData.IapCached)
        {
            // The cached strings are read one key per database IAP product. When the flag is off,
            // CachedIAPs keeps whatever it held before.
            _globalData.CachedIAPs = new string[Database.IapProducts.Length];
            for (int i = 0; i < _globalData.CachedIAPs.Length; i++)
            {
                _globalData.CachedIAPs[i] = PlayerPrefs.GetString(_iapCachesPath+i);
            }
        }
    }
    public void GlobalDataSave()
    {
        PlayerPrefs.SetFloat(_sfxVolumePath, _globalData.SfxVolume);
        PlayerPrefs.SetFloat(_musicVolumePath, _globalData.MusicVolume);
        PlayerPrefs.SetInt(_resolutionPath, _globalData.Resolution);
        PlayerPrefs.SetInt(_tutorialPassedPath, (_globalData.TutorialPassed) ? 1 : 0);
        PlayerPrefs.SetInt(_hopelessBossPassedPath, (_globalData.HopelessBossPassed) ? 1 : 0);
        PlayerPrefs.SetInt(_bestAllCategoriesPath, (_globalData.BestAllCategories) ? 1 : 0);
        PlayerPrefs.SetInt(_cachedIapPath, (_globalData.IapCached) ? 1 : 0);

        // When caching is on, one string is written for each entry in CachedIAPs. When it is off,
        // every product key is set to an empty string so no stale product strings remain.
        if (_globalData.IapCached)
        {           
            for (int i = 0; i < _globalData.CachedIAPs.Length; i++)
            {
                PlayerPrefs.SetString(_iapCachesPath + i, _globalData.CachedIAPs[i]);
            }
        }
        else
        {
            for (int i = 0; i < Database.IapProducts.Length; i++)
            {
                PlayerPrefs.SetString(_iapCachesPath + i, string.Empty);
            }
        }
    }
    #endregion
}

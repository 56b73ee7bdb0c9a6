using UnityEngine;

/// <summary>
/// A tappable level on the world map. It starts the level held by its level asset; tapping an
/// unlocked point opens the level info through MapManager. Refresh updates the lock and star display
/// from the save data.
/// </summary>
public class MapPoint : MonoBehaviour, IInteractable
{
    /// <summary>
    /// Everything a match needs to know about a level: its id and name on the map, the kind of
    /// match, and the CPU opponent (class, looks, forced equipment, stats and AI).
    /// </summary>
    [System.Serializable]
    public class MapPointInfo
    {
        public enum levelType
        {
            Normal,
            Tutorial,
            Boss,
            Test,
            Infinite,
            Multiplayer
        }

        /// <summary>
        /// 0-based index into GameDatabase.Levels, consecutive along the map. Compared with
        /// GameData.MapLevel, the furthest level reached.
        /// </summary>
        [SerializeField]
        private int _levelId;
        public int LevelId { get { return _levelId; } }

        [SerializeField]
        private string _name = string.Empty;
        public string Name { get { return _name; } }

        [SerializeField]
        private levelType _type;
        public levelType Type { get { return _type; } }

        [SerializeField]
        private int _avatarId;
        public int AvatarId { get { return _avatarId; } }

        [SerializeField]
        private GameSetup.characterClass _cpuClass;
        public GameSetup.characterClass CpuClass { get { return _cpuClass; } }

        [SerializeField]
        private ResourceAsset _hudFile;

        /// <summary>
        /// Lowest and highest level of the CPU's equipment.
        /// </summary>
        [SerializeField]
        private int _minLevel;

        [SerializeField]
        private int _maxLevel;

        [SerializeField]
        private Color _clothingColor;
        public Color ClothingColor { get { return _clothingColor; } }

        [SerializeField]
        private Color _hairColor;
        public Color HairColor { get { return _hairColor; } }

        /// <summary>
        /// Items the CPU wears whatever else applies; null leaves the slot to the match setup.
        /// </summary>
        [SerializeField]
        private EquipmentData _forcedHelmet;
        public EquipmentData ForcedHelmet { get { return _forcedHelmet; } }

        [SerializeField]
        private EquipmentData _forcedLeftWeapon;
        public EquipmentData ForcedLeftWeapon { get { return _forcedLeftWeapon; } }

        [SerializeField]
        private EquipmentData _forcedRightWeapon;
        public EquipmentData ForcedRightWeapon { get { return _forcedRightWeapon; } }

        [SerializeField]
        private EquipmentData _forcedArmor;
        public EquipmentData ForcedArmor { get { return _forcedArmor; } }

        [SerializeField]
        private EquipmentData _forcedAccessory;
        public EquipmentData ForcedAccessory { get { return _forcedAccessory; } }

        [SerializeField]
        private StatsUpgrade _cpuUpgrades;

        [SerializeField]
        private int _cpuIntelligence;

        [SerializeField]
        private Hair _hair;
        public Hair Hair { get { return _hair; } }

        [SerializeField]
        private Color _skinColor;
        public Color SkinColor { get { return _skinColor; } }

        [SerializeField]
        private string _skinId;

        [SerializeField]
        private AIEngine _aiEngine;

        /// <summary>
        /// Builds a level that is not on the map (the fight test harness). LevelId stays 0 and Name
        /// empty; a map level asset carries both in its serialized data.
        /// </summary>
        public MapPointInfo(levelType type, int avatarId, GameSetup.characterClass cpuClass, ResourceAsset hudFile,
            int minLevel, int maxLevel, Color clothingColor, Color hairColor,
            EquipmentData forcedHelmet, EquipmentData forcedLeftWeapon, EquipmentData forcedRightWeapon,
            EquipmentData forcedArmor, EquipmentData forcedAccessory, StatsUpgrade cpuUpgrades,
            int cpuIntelligence, Hair hair, Color skinColor, string skinId, AIEngine aiEngine)
        {
            _type = type;
            _avatarId = avatarId;
            _cpuClass = cpuClass;
            _hudFile = hudFile;
            _minLevel = minLevel;
            _maxLevel = maxLevel;
            _clothingColor = clothingColor;
            _hairColor = hairColor;
            _forcedHelmet = forcedHelmet;
            _forcedLeftWeapon = forcedLeftWeapon;
            _forcedRightWeapon = forcedRightWeapon;
            _forcedArmor = forcedArmor;
            _forcedAccessory = forcedAccessory;
            _cpuUpgrades = cpuUpgrades;
            _cpuIntelligence = cpuIntelligence;
            _hair = hair;
            _skinColor = skinColor;
            _skinId = skinId;
            _aiEngine = aiEngine;
        }
    }

    [SerializeField]
    private MapPointLevel _level;
    public MapPointInfo Info { get { return _level.Info; } }

    /// <summary>
    /// Shown while the level is not reached yet; optional.
    /// </summary>
    [SerializeField]
    private GameObject _lockedDisplay;

    /// <summary>
    /// Star objects in order; the first n are shown for n stars won.
    /// </summary>
    [SerializeField]
    private GameObject[] _stars = new GameObject[0];

    /// <summary>
    /// Reached levels are those up to the saved MapLevel, the furthest level reached.
    /// </summary>
    private bool Unlocked
    {
        get { return Info.LevelId <= SaveManager.Instance.GameData.MapLevel; }
    }

    /// <summary>
    /// True when the point is active and its position lies inside the main camera's orthographic
    /// view. A point on a hidden stage is never visible.
    /// </summary>
    public bool Visible
    {
        get
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }
            Camera camera = Camera.main;
            float halfHeight = camera.orthographicSize;
            float halfWidth = halfHeight * camera.aspect;
            Vector3 cameraPosition = camera.transform.position;
            Vector3 position = transform.position;
            return Mathf.Abs(position.x - cameraPosition.x) <= halfWidth
                && Mathf.Abs(position.y - cameraPosition.y) <= halfHeight;
        }
    }

    /// <summary>
    /// Called for a map tap on this point. Locked levels ignore it.
    /// </summary>
    public void Interact()
    {
        if (!Unlocked)
        {
            return;
        }
        MapManager.Instance.ShowMapPointInfo(Info);
    }

    /// <summary>
    /// Updates the lock and the stars from the save data. Stars come from GameData.LevelsData, one
    /// entry per database level.
    /// </summary>
    public void Refresh()
    {
        bool unlocked = Unlocked;
        if (_lockedDisplay)
        {
            _lockedDisplay.SetActive(!unlocked);
        }

        int stars = SaveManager.Instance.GameData.LevelsData[Info.LevelId].Stars;
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].SetActive(unlocked && stars > i);
        }
    }
}

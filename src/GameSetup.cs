using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's configuration asset: the content database, palettes and defaults for new saves, the
/// experience curve and level-up rewards, match rewards and ad cooldowns, prices and UI prefabs.
/// GameManager.Instance.GameSetup and SaveManager.Setup should point at the same asset.
/// </summary>
public class GameSetup : ScriptableObject
{
    /// <summary>
    /// Bit flags: an item's Class holds every class that may use it.
    /// </summary>
    [Flags]
    public enum characterClass
    {
        None = 0,
        Sword = 1,
        SwordAndShield = 2,
        Archer = 4,
        Fighter = 8,
        Mage = 16
    }

    public enum currency { Gold, Gem }

    /// <summary>
    /// Index of each slot in the 5-entry GameData.EquipmentColor array, the order Inventory uses.
    /// </summary>
    public enum equipmentArrayPosition { Helmet = 0, LeftWeapon = 1, RightWeapon = 2, Armor = 3, Accessory = 4 }

    /// <summary>
    /// Where the player is: on the world map or in a fight.
    /// </summary>
    public enum levels { map, fight }

    /// <summary>
    /// A sound: its clip, played through the engine.
    /// </summary>
    [Serializable]
    public class AudioAsset
    {
        [SerializeField]
        private AudioClip _clip;

        public void Play()
        {
            AudioSource.PlayClipAtPoint(_clip, Vector3.zero);
        }
    }

    /// <summary>
    /// An amount of one currency. Negative costs are used for deductions.
    /// </summary>
    [Serializable]
    public class Price
    {
        [SerializeField]
        private currency _currency;
        [SerializeField]
        private int _cost;

        public Price() { }
        public Price(currency currency, int cost)
        {
            _currency = currency;
            _cost = cost;
        }

        public currency Currency { get { return _currency; } }
        public int Cost { get { return _cost; } }
    }

    /// <summary>
    /// A pre-fight boost: BoostAmount is a fraction of bonus damage (0.25 = +25%).
    /// </summary>
    [Serializable]
    public class BoostOption
    {
        [SerializeField]
        private float _boostAmount;
        [SerializeField]
        private Price _price = new Price();

        public float BoostAmount { get { return _boostAmount; } }
        public Price Price { get { return _price; } }
    }

    [SerializeField]
    private GameDatabase _database;
    public GameDatabase Database { get { return _database; } }

    [Space]
    [Header("Levels")]
    [SerializeField]
    private MapPointLevel _tutorialLevel;
    public MapPointLevel TutorialLevel { get { return _tutorialLevel; } }

    [SerializeField]
    private MapPointLevel _hopelessBoss;
    public MapPointLevel HopelessBoss { get { return _hopelessBoss; } }

    [SerializeField]
    private LevelUnlocker _levelUnlocker;
    public LevelUnlocker LevelUnlocker { get { return _levelUnlocker; } }

    /// <summary>
    /// Matches played before an offer may show on the map.
    /// </summary>
    [SerializeField]
    private int _displayOfferFrequency = 3;
    public int DisplayOfferFrequency { get { return _displayOfferFrequency; } }

    [Space]
    [Header("Experience and level up")]
    [SerializeField]
    private LevelProgress _playerLevelProgress = new LevelProgress();
    public LevelProgress PlayerLevelProgress { get { return _playerLevelProgress; } }

    [SerializeField]
    private int _goldByLevelUp;
    public int GoldByLevelUp { get { return _goldByLevelUp; } }

    [SerializeField]
    private int _gemsByLevelUp;
    public int GemsByLevelUp { get { return _gemsByLevelUp; } }

    [SerializeField]
    private int _levelUpRewardDivider = 5;
    public int LevelUpRewardDivider { get { return _levelUpRewardDivider; } }

    [SerializeField]
    private int _skillPointsMultiplier = 1;
    public int SkillPointsMultiplier { get { return _skillPointsMultiplier; } }

    [SerializeField]
    private int _skillPointsDivider = 5;
    public int SkillPointsDivider { get { return _skillPointsDivider; } }

    [Space]
    [Header("Stats")]
    [SerializeField]
    private StatsUpgrade _startPlayerUpgrade = new StatsUpgrade();
    /// <summary>
    /// Base stats of a new character. Each read gives a new copy, because save data keeps and
    /// changes the set it is given.
    /// </summary>
    public StatsUpgrade StartPlayerUpgrade
    {
        get
        {
            StatsUpgrade copy = new StatsUpgrade();
            copy.AddUpgrade(_startPlayerUpgrade);
            return copy;
        }
    }

    /// <summary>
    /// How much of each stat one strength point buys (GenerateStats).
    /// </summary>
    [SerializeField]
    private StatsUpgrade _statsPerStrengthPoint = new StatsUpgrade();

    [Space]
    [Header("Match rewards")]
    [SerializeField]
    private int _winExperience = 100;
    public int WinExperience { get { return _winExperience; } }

    [SerializeField]
    private int _loseExperience = 25;
    public int LoseExperience { get { return _loseExperience; } }

    [SerializeField]
    private int _winGold = 50;
    public int WinGold { get { return _winGold; } }

    [SerializeField]
    private int _loseGold = 10;
    public int LoseGold { get { return _loseGold; } }

    [SerializeField]
    private int _winGems = 1;
    public int WinGems { get { return _winGems; } }

    /// <summary>
    /// Fraction added to the match rewards per level: 0.1 pays level 10 twice what level 0 pays.
    /// </summary>
    [SerializeField]
    private float _rewardGrowthPerLevel = 0.1f;
    public float RewardGrowthPerLevel { get { return _rewardGrowthPerLevel; } }

    /// <summary>
    /// A win earns one star, plus one for each of these times (seconds of fight) it beats.
    /// </summary>
    [SerializeField]
    private float[] _starTimes = { 60f, 30f };
    public float[] StarTimes { get { return _starTimes; } }

    [Space]
    [Header("Infinite mode")]
    [SerializeField]
    private int _infiniteStartStrength = 1000;
    public int InfiniteStartStrength { get { return _infiniteStartStrength; } }

    [SerializeField]
    private int _infiniteStrengthGrowth = 250;
    public int InfiniteStrengthGrowth { get { return _infiniteStrengthGrowth; } }

    [Space]
    [Header("Ads")]
    [SerializeField]
    private Price _videoRewardAmount = new Price();
    public Price VideoRewardAmount { get { return _videoRewardAmount; } }

    /// <summary>
    /// Seconds between two video rewards.
    /// </summary>
    [SerializeField]
    private float _videoRewardCooldown = 1800f;
    public float VideoRewardCooldown { get { return _videoRewardCooldown; } }

    /// <summary>
    /// Seconds between two "double the reward" ads on the result screen.
    /// </summary>
    [SerializeField]
    private float _doubleRewardCooldown = 600f;
    public float DoubleRewardCooldown { get { return _doubleRewardCooldown; } }

    /// <summary>
    /// Seconds between two free chests.
    /// </summary>
    [SerializeField]
    private float _chestRewardCooldown = 14400f;
    public float ChestRewardCooldown { get { return _chestRewardCooldown; } }

    [Space]
    [Header("Shop and inventory")]
    [SerializeField]
    private BoostOption[] _boostOptions = new BoostOption[0];
    public BoostOption[] BoostOptions { get { return _boostOptions; } }

    /// <summary>
    /// Gems per level to upgrade an item, indexed by its rank (Standard, Rare, Epic, Mythic).
    /// Upgrading from level L costs L times this.
    /// </summary>
    [SerializeField]
    private int[] _upgradeCostByRank = { 5, 10, 20, 40 };

    [SerializeField]
    private IAPButton _iapTemplate;
    public IAPButton IapTemplate { get { return _iapTemplate; } }

    [SerializeField]
    private float _initialPreviewCharacterRotation;
    public float InitialPreviewCharacterRotation { get { return _initialPreviewCharacterRotation; } }

    [Space]
    [Header("Colours")]
    [SerializeField]
    private Color[] _colorPickerColors = new Color[0];
    public Color[] ColorPickerColors { get { return _colorPickerColors; } }

    [SerializeField]
    private Color[] _colorPickerSkinColors = new Color[0];
    public Color[] ColorPickerSkinColors { get { return _colorPickerSkinColors; } }

    /// <summary>
    /// The equipment palette in block order; BlockColorId values index it.
    /// </summary>
    public List<Color> ColorPickerColorList { get { return new List<Color>(_colorPickerColors); } }

    [SerializeField]
    private ColorPickerData _defaultEquipmentColor = new ColorPickerData();
    public ColorPickerData DefaultEquipmentColor { get { return _defaultEquipmentColor; } }

    [SerializeField]
    private ColorPickerData _defaultHairColor = new ColorPickerData();
    public ColorPickerData DefaultHairColor { get { return _defaultHairColor; } }

    [SerializeField]
    private ColorPickerData _defaultSkinColor = new ColorPickerData();
    public ColorPickerData DefaultSkinColor { get { return _defaultSkinColor; } }

    [Space]
    [Header("Audio")]
    [SerializeField]
    private float _defaultSfxVolume = 1f;
    public float DefaultSfxVolume { get { return _defaultSfxVolume; } }

    [SerializeField]
    private float _defaultMusicVolume = 1f;
    public float DefaultMusicVolume { get { return _defaultMusicVolume; } }

    [SerializeField]
    private AudioAsset _chestFall = new AudioAsset();
    public AudioAsset ChestFall { get { return _chestFall; } }

    [SerializeField]
    private AudioAsset _chestOpen = new AudioAsset();
    public AudioAsset ChestOpen { get { return _chestOpen; } }

    [SerializeField]
    private AudioAsset _starSound = new AudioAsset();
    public AudioAsset StarSound { get { return _starSound; } }

    /// <summary>
    /// Frame rate applied for each quality option (GlobalData.Resolution 0, 1, 2, ...).
    /// </summary>
    [Space]
    [Header("Quality")]
    [SerializeField]
    private int[] _frameRateByQuality = { 60, 45, 30 };

    /// <summary>
    /// Losses in a row before the result screen shows a tip.
    /// </summary>
    [Space]
    [Header("Tips")]
    [SerializeField]
    private int _tipLoses = 3;
    public int TipLoses { get { return _tipLoses; } }

    [SerializeField]
    private string[] _tips = new string[0];
    public string[] Tips { get { return _tips; } }

    public Color GetSkinColor(int index)
    {
        return _colorPickerSkinColors[index];
    }

    /// <summary>
    /// Gems to upgrade item from level to level + 1. Null when it cannot be upgraded: not owned
    /// (level 0), already at the level cap, or a rank with no cost set.
    /// </summary>
    public Price GetItemPrice(EquipmentData item, int level)
    {
        int rank = (int)item.Rank;
        if (level < 1 || level >= _playerLevelProgress.LevelCap || rank >= _upgradeCostByRank.Length)
        {
            return null;
        }
        return new Price(currency.Gem, _upgradeCostByRank[rank] * level);
    }

    /// <summary>
    /// A stat set worth strength points: every stat gets strength times its per-point value.
    /// </summary>
    public StatsUpgrade GenerateStats(int strength)
    {
        StatsUpgrade stats = new StatsUpgrade();
        stats.AddUpgrade(GameDatabase.stat.Health, _statsPerStrengthPoint.Health * strength);
        stats.AddUpgrade(GameDatabase.stat.Damage, _statsPerStrengthPoint.Damage * strength);
        stats.AddUpgrade(GameDatabase.stat.Armor, _statsPerStrengthPoint.Armor * strength);
        stats.AddUpgrade(GameDatabase.stat.Critical, _statsPerStrengthPoint.Critical * strength);
        stats.AddUpgrade(GameDatabase.stat.LifeSteal, _statsPerStrengthPoint.LifeSteal * strength);
        stats.AddUpgrade(GameDatabase.stat.Cooldown, _statsPerStrengthPoint.Cooldown * strength);
        return stats;
    }

    /// <summary>
    /// Applies a stored quality option. Options outside the configured list keep the current
    /// frame rate.
    /// </summary>
    public void SetResolution(int option)
    {
        if (option >= 0 && option < _frameRateByQuality.Length)
        {
            Application.targetFrameRate = _frameRateByQuality[option];
            Debug.Log("Quality option " + option + ": " + _frameRateByQuality[option] + " fps");
        }
    }
}

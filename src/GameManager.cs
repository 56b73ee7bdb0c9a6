using System.Collections;
using UnityEngine;
using AppAdvisory.Ads;

/// <summary>
/// The game scene's controller. It prepares matches on the fighting engine (map levels, the
/// tutorial and hopeless boss, endless mode, online matches), starts them, turns the result into
/// rewards and save progress and shows it on the WinPanel. It also runs the ad reward timers.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Story progress saved in GameData.HistoryPhase.
    /// </summary>
    public enum historyPhase { Tutorial, HopelessBoss, Map }

    private static GameManager _instance;
    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    private GameSetup _gameSetup;
    public GameSetup GameSetup
    {
        get
        {
            return _gameSetup;
        }
    }

    [SerializeField]
    private Camera _camera;
    public Camera Camera
    {
        get
        {
            return _camera;
        }
    }

    /// <summary>
    /// Result screen, shown by the match end.
    /// </summary>
    [SerializeField]
    private WinPanel _winPanel;
    /// <summary>
    /// Optional pre-fight boost panel, opened (with the game paused) at the start of map and
    /// endless fights.
    /// </summary>
    [SerializeField]
    private BoostPanel _boostPanel;
    /// <summary>
    /// Comic strip played over the result when the last map level is won.
    /// </summary>
    [SerializeField]
    private ComicStripData _lastLevelComic;

    private MapPoint.MapPointInfo _currentLevel;
    public MapPoint.MapPointInfo CurrentLevel
    {
        get
        {
            return _currentLevel;
        }
    }

    private bool _roundStarted;
    public bool RoundStarted
    {
        get
        {
            return _roundStarted;
        }
    }

    private GameSetup.levels _gameLocation = GameSetup.levels.map;
    public GameSetup.levels GameLocation
    {
        get
        {
            return _gameLocation;
        }
    }

    private EquipmentSet _customEquipment;
    /// <summary>
    /// Equipment forced on the player for the next match; SetupMatch uses it once and clears it.
    /// </summary>
    public EquipmentSet CustomEquipment
    {
        set
        {
            _customEquipment = value;
        }
    }

    private StatsUpgrade _customUpgrade;
    /// <summary>
    /// Stats forced on the player for the next match; SetupMatch clears it, so it holds for one match.
    /// </summary>
    public StatsUpgrade CustomUpgrade
    {
        set
        {
            _customUpgrade = value;
        }
    }

    /// <summary>
    /// Seconds until the video reward can be watched again; exactly 0 when it can.
    /// </summary>
    public double VideoRewardTimeLeft
    {
        get
        {
            return TimeLeft(SaveManager.Instance.GameData.LastRewardAd, _gameSetup.VideoRewardCooldown, System.DateTime.Now);
        }
    }

    /// <summary>
    /// Seconds until the result screen's "double the reward" ad is available; exactly 0 when it is.
    /// </summary>
    public double VideoDoubleRewardTimeLeft
    {
        get
        {
            return TimeLeft(SaveManager.Instance.GameData.LastDoubleRewardAd, _gameSetup.DoubleRewardCooldown, System.DateTime.Now);
        }
    }

    /// <summary>
    /// Seconds until the free chest is available; exactly 0 when it is. ShopManager stamps the
    /// chest with PlayFabManager's time, so the same clock is read here.
    /// </summary>
    public double ChestRewardTimeLeft
    {
        get
        {
            System.DateTime now = PlayFabManager.Instance ? PlayFabManager.Instance.Time : System.DateTime.Now;
            return TimeLeft(SaveManager.Instance.GameData.LastChestRewardAd, _gameSetup.ChestRewardCooldown, now);
        }
    }

    /// <summary>
    /// What each fighter wears: items and colours in equipmentArrayPosition order.
    /// </summary>
    private class Outfit
    {
        public EquipmentData[] Items;
        public Color[] Colors;
        public Hair Hair;
        public Color HairColor;
        public Color SkinColor;
    }

    // The prepared match, applied to the engine each time it starts (so Replay starts it again).
    private CharacterInfo _player1Info;
    private CharacterInfo _player2Info;
    private bool _player2Cpu;
    private string _stageName;
    private Outfit _player1Outfit;
    private Outfit _player2Outfit;
    /// <summary>
    /// The player's side: 1, or 2 when joining an online match.
    /// </summary>
    private int _localPlayer = 1;
    /// <summary>
    /// Level the rewards grow with: the map level id, or the endless-mode level.
    /// </summary>
    private int _rewardLevel;
    private bool _opponentHasMoreXP;
    private bool _isInvite;

    /// <summary>
    /// True from the start of a game this manager began until its end. Games started by others
    /// (the fight reporter) end without rewards or result screen.
    /// </summary>
    private bool _playing;
    private float _roundTime;
    private bool _rewardAdSuccess;

    void Awake()
    {
        _instance = this;

        if (UFE.config == null)
        {
            UFE.config = _gameSetup.Database.UfeConfig;
        }
        UFE.OnGameBegin += UFE_OnGameBegin;
        UFE.OnGameEnds += UFE_OnGameEnds;
    }

    void Start()
    {
        if (MapManager.Instance)
        {
            MapManager.Instance.OnBackToMap += BackedToMap;
        }
    }

    void OnDestroy()
    {
        UFE.OnGameBegin -= UFE_OnGameBegin;
        UFE.OnGameEnds -= UFE_OnGameEnds;
    }

    void Update()
    {
        if (_roundStarted)
        {
            _roundTime += Time.deltaTime;
        }

        // The ad callback only sets a flag; the reward is paid here.
        if (_rewardAdSuccess)
        {
            _rewardAdSuccess = false;
            SaveManager.Instance.GameData.LastRewardAd = System.DateTime.Now;
            int paid = SaveManager.Instance.AddCurrency(_gameSetup.VideoRewardAmount);
            print("Video reward: " + paid + " " + _gameSetup.VideoRewardAmount.Currency);
        }
    }

    #region Match setup
    /// <summary>
    /// Prepares a match on level for the player's class: the player against the level's CPU.
    /// fromMap is false for the CPU-versus-CPU test harness, which sets the engine up itself, so
    /// the engine is only set here from the map.
    /// </summary>
    public void SetupMatch(MapPoint.MapPointInfo level, GameSetup.characterClass playerClass, bool fromMap)
    {
        _currentLevel = level;
        _rewardLevel = level.LevelId;
        _localPlayer = 1;
        _gameLocation = GameSetup.levels.fight;

        SaveManager.Data data = SaveManager.Instance.GameData;
        EquipmentData[] items;
        if (_customEquipment != null)
        {
            items = SetItems(_customEquipment);
        }
        else
        {
            items = new EquipmentData[] { data.HelmetEquipment, data.LeftWeaponEquipment, data.RightWeaponEquipment, data.ArmorEquipment, data.AccessoryEquipment };
        }
        Color[] colors = new Color[data.EquipmentColor.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = data.EquipmentColor[i].Color;
        }
        Hair hair = null;
        if (data.Hair >= 0 && data.Hair < _gameSetup.Database.HairStyles.Length)
        {
            hair = _gameSetup.Database.HairStyles[data.Hair];
        }
        _player1Outfit = CreateOutfit(items, colors, hair, data.HairColor.Color, data.Skin.Color);
        _customEquipment = null;
        _customUpgrade = null;

        // The CPU wears the level's forced items and the class defaults in the other slots.
        EquipmentData[] cpuDefaults = SetItems(_gameSetup.Database.GetClassData(level.CpuClass).DefaultEquipment);
        EquipmentData[] forced = { level.ForcedHelmet, level.ForcedLeftWeapon, level.ForcedRightWeapon, level.ForcedArmor, level.ForcedAccessory };
        Color[] cpuColors = new Color[forced.Length];
        for (int i = 0; i < forced.Length; i++)
        {
            if (forced[i])
            {
                cpuDefaults[i] = forced[i];
            }
            cpuColors[i] = level.ClothingColor;
        }
        _player2Outfit = CreateOutfit(cpuDefaults, cpuColors, level.Hair, level.HairColor, level.SkinColor);

        _player1Info = _gameSetup.Database.GetClassData(playerClass).CharacterInfo;
        _player2Info = _gameSetup.Database.GetClassData(level.CpuClass).CharacterInfo;
        // A boss level fights the fixed opponent its avatar id picks from the database's bosses.
        if (level.Type == MapPoint.MapPointInfo.levelType.Boss && level.AvatarId < _gameSetup.Database.Bosses.Length)
        {
            _player2Info = _gameSetup.Database.Bosses[level.AvatarId].Character;
        }
        _player2Cpu = true;
        _stageName = null;
        if (UFE.config.stages.Length > 0)
        {
            _stageName = UFE.config.stages[level.LevelId % UFE.config.stages.Length].stageName;
        }
        if (fromMap)
        {
            ApplyEngineSetup();
        }
    }

    /// <summary>
    /// Prepares and starts the next endless-mode fight: a random class whose stats grow with the
    /// saved InfiniteLevel. continuing is true when chained from the previous fight's result.
    /// </summary>
    public void SetupInfiniteMode(bool continuing)
    {
        SaveManager.Data data = SaveManager.Instance.GameData;
        GameDatabase database = _gameSetup.Database;
        GameSetup.characterClass cpuClass = database.Classes[Random.Range(0, database.Classes.Length)].Class;
        int strength = _gameSetup.InfiniteStartStrength + _gameSetup.InfiniteStrengthGrowth * data.InfiniteLevel;
        Hair hair = database.HairStyles.Length > 0 ? database.GetRandomHair() : null;
        Color skin = Color.white;
        if (_gameSetup.ColorPickerSkinColors.Length > 0)
        {
            skin = _gameSetup.GetSkinColor(Random.Range(0, _gameSetup.ColorPickerSkinColors.Length));
        }

        MapPoint.MapPointInfo level = new MapPoint.MapPointInfo(
            MapPoint.MapPointInfo.levelType.Infinite,
            0,
            cpuClass,
            null,
            data.InfiniteLevel + 1,
            data.InfiniteLevel + 1,
            Random.ColorHSV(),
            Random.ColorHSV(),
            null, null, null, null, null,
            _gameSetup.GenerateStats(strength),
            2,
            hair,
            skin,
            string.Empty,
            AIEngine.FuzzyAI
        );

        SetupMatch(level, data.Class, true);
        _rewardLevel = data.InfiniteLevel;
        BeginGame(.5f, continuing);
    }

    /// <summary>
    /// Sets up and starts an online match against the opponent described by the arguments.
    /// index is this side's player number: 1 for the room's creator, 2 for the player who joined.
    /// equipmentColors is null when the received colours were malformed; the items' default
    /// colours are used then.
    /// </summary>
    public void SetupMultiplayerGame(int index, int stageIndex, GameSetup.characterClass opponentClass, Color[] equipmentColors, EquipmentData helmet, EquipmentData left, EquipmentData right, EquipmentData armor, EquipmentData accessory, Hair hair, Color hairColor, Color skinColor, bool opponentHasMoreXP, bool isInvite)
    {
        // An accepted invite reports both connection events; the first one starts the match.
        if (_playing && _currentLevel != null && _currentLevel.Type == MapPoint.MapPointInfo.levelType.Multiplayer)
        {
            return;
        }

        MapPoint.MapPointInfo level = new MapPoint.MapPointInfo(
            MapPoint.MapPointInfo.levelType.Multiplayer,
            0,
            opponentClass,
            null,
            0,
            0,
            Color.white,
            hairColor,
            helmet, left, right, armor, accessory,
            new StatsUpgrade(),
            0,
            hair,
            skinColor,
            string.Empty,
            AIEngine.FuzzyAI
        );
        SetupMatch(level, SaveManager.Instance.GameData.Class, true);

        EquipmentData[] items = { helmet, left, right, armor, accessory };
        Outfit opponent = CreateOutfit(items, equipmentColors, hair, hairColor, skinColor);
        _localPlayer = index == 2 ? 2 : 1;
        if (_localPlayer == 2)
        {
            CharacterInfo own = _player1Info;
            _player1Info = _player2Info;
            _player2Info = own;
            _player2Outfit = _player1Outfit;
            _player1Outfit = opponent;
        }
        else
        {
            _player2Outfit = opponent;
        }
        _player2Cpu = false;
        _stageName = UFE.config.stages[stageIndex].stageName;
        _opponentHasMoreXP = opponentHasMoreXP;
        _isInvite = isInvite;
        ApplyEngineSetup();

        // Cleared at the end of the match; still set after leaving early, which MultiplayerManager
        // charges as an abandon.
        SaveManager.Instance.GameData.MultiplayerGameInProgress = true;
        SaveManager.Instance.Save(true);

        BeginGame(0f, false);
    }

    /// <summary>
    /// Starts the prepared match after delay seconds. continuing is true when chained from a
    /// result screen (next level, replay, next endless fight); coming from the map instead, the
    /// screen fades out over the delay and back in once the fight is up.
    /// </summary>
    public void BeginGame(float delay, bool continuing)
    {
        StartCoroutine(beginGame(delay, continuing));
    }

    private IEnumerator beginGame(float delay, bool continuing)
    {
        Color fadeColor = UFE.config.gameGUI.screenFadeColor;
        if (!continuing)
        {
            CameraFade.StartAlphaFade(fadeColor, false, delay);
        }
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        _winPanel.gameObject.SetActive(false);
        _roundTime = 0;
        _playing = true;
        ApplyEngineSetup();
        UFE.StartGame(false);

        if (!continuing)
        {
            CameraFade.StartAlphaFade(fadeColor, true, .3f);
        }
        if (TutorialManager.Instance && _gameSetup.TutorialLevel && _currentLevel == _gameSetup.TutorialLevel.Info)
        {
            TutorialManager.Instance.StartTutorial(0);
        }

        MapPoint.MapPointInfo.levelType type = _currentLevel.Type;
        bool boost = type == MapPoint.MapPointInfo.levelType.Normal || type == MapPoint.MapPointInfo.levelType.Boss || type == MapPoint.MapPointInfo.levelType.Infinite;
        if (_boostPanel && boost && !IsStoryLevel(_currentLevel))
        {
            // The fight waits while the player picks; BoostPanel restores the time scale on close.
            Time.timeScale = 0;
            _boostPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the current level again with the same setup.
    /// </summary>
    public void RestartGame()
    {
        if (_currentLevel == null || _currentLevel.Type == MapPoint.MapPointInfo.levelType.Multiplayer)
        {
            return;
        }
        BeginGame(.5f, true);
    }

    /// <summary>
    /// Leaves whatever match is pending or running, without a result, and returns to the map.
    /// displayLevelUp is passed to MapManager.BackToMap.
    /// </summary>
    public void HaltBackToMap(bool displayLevelUp)
    {
        StopAllCoroutines();
        _playing = false;
        _roundStarted = false;
        UFE.EndGame(true);
        Time.timeScale = 1;
        _winPanel.gameObject.SetActive(false);
        if (_boostPanel)
        {
            _boostPanel.gameObject.SetActive(false);
        }
        MapManager.Instance.BackToMap(displayLevelUp);
    }

    private void ApplyEngineSetup()
    {
        UFE.SetPlayer1(_player1Info);
        UFE.SetPlayer2(_player2Info);
        UFE.SetCPU(1, false);
        UFE.SetCPU(2, _player2Cpu);
        if (_stageName != null)
        {
            UFE.SetStage(_stageName);
        }
    }
    #endregion

    #region Match events
    private void UFE_OnGameBegin(CharacterInfo player1, CharacterInfo player2, StageOptions stage)
    {
        _roundStarted = true;
        // Also dresses the fighters of the test harness, which starts the engine itself after
        // SetupMatch.
        if (_player1Outfit != null)
        {
            Dress(UFE.GetPlayer1ControlsScript(), _player1Outfit);
            Dress(UFE.GetPlayer2ControlsScript(), _player2Outfit);
        }
    }

    private void UFE_OnGameEnds(CharacterInfo winner, CharacterInfo loser)
    {
        _roundStarted = false;
        if (!_playing)
        {
            return;
        }
        _playing = false;
        Time.timeScale = 1;
        if (_boostPanel)
        {
            _boostPanel.gameObject.SetActive(false);
        }

        bool win = winner.playerNum == _localPlayer;
        if (_currentLevel.Type == MapPoint.MapPointInfo.levelType.Multiplayer)
        {
            MultiplayerEnd(win);
        }
        else
        {
            MatchEnd(win);
        }
    }

    /// <summary>
    /// Pays a finished offline match and shows its result. A win earns one star plus one per
    /// GameSetup.StarTimes entry the fight time beats; experience and gold grow with the level,
    /// gems come with wins only. A won map level is beaten (MapLevel and stars); a won endless
    /// fight raises InfiniteLevel. The tutorial is passed by winning it, the hopeless boss by
    /// playing it.
    /// </summary>
    private void MatchEnd(bool win)
    {
        SaveManager save = SaveManager.Instance;
        MapPoint.MapPointInfo.levelType type = _currentLevel.Type;
        int stars = 0;
        if (win)
        {
            stars = 1;
            for (int i = 0; i < _gameSetup.StarTimes.Length; i++)
            {
                if (_roundTime <= _gameSetup.StarTimes[i])
                {
                    stars++;
                }
            }
        }

        int previousLevel = save.GameData.PlayerLevel;
        int experience = save.AddExperience(LevelReward(win ? _gameSetup.WinExperience : _gameSetup.LoseExperience));
        bool levelUp = save.GameData.PlayerLevel > previousLevel;
        int gold = save.AddCurrency(new GameSetup.Price(GameSetup.currency.Gold, LevelReward(win ? _gameSetup.WinGold : _gameSetup.LoseGold)));
        int gems = 0;
        if (win)
        {
            gems = save.AddCurrency(new GameSetup.Price(GameSetup.currency.Gem, LevelReward(_gameSetup.WinGems)));
        }

        bool tutorial = _gameSetup.TutorialLevel && _currentLevel == _gameSetup.TutorialLevel.Info;
        if (tutorial)
        {
            save.GlobalData.TutorialPassed = save.GlobalData.TutorialPassed || win;
        }
        else if (_gameSetup.HopelessBoss && _currentLevel == _gameSetup.HopelessBoss.Info)
        {
            save.GlobalData.HopelessBossPassed = true;
        }
        else if (type == MapPoint.MapPointInfo.levelType.Infinite)
        {
            if (win)
            {
                save.GameData.InfiniteLevel++;
            }
        }
        else if (win)
        {
            // LevelId is 0-based; BeatLevel takes the 1-based index, which also unlocks the
            // next level.
            save.BeatLevel(_currentLevel.LevelId + 1, stars);
        }

        if (MapManager.Instance)
        {
            MapManager.Instance.IncreaseOfferFrequency();
        }
        save.Save();

        _winPanel.Win(win, experience, gold, gems, stars, levelUp, type);
        if (tutorial && TutorialManager.Instance)
        {
            StartCoroutine(continueTutorial());
        }
        if (win && _lastLevelComic && _currentLevel.LevelId >= _gameSetup.Database.Levels.Length - 1)
        {
            GameObject strip = (GameObject)Instantiate(_lastLevelComic.Strip.LoadAsset(), _winPanel.transform.parent);
            strip.GetComponent<ComicStrip>().Setup(_lastLevelComic);
        }
    }

    /// <summary>
    /// Resumes the tutorial on the result screen, at the step its TutorialStep adds when the
    /// screen starts, before the screen's first frame.
    /// </summary>
    private IEnumerator continueTutorial()
    {
        yield return null;
        TutorialManager.Instance.ContinueTutorial(0);
    }

    /// <summary>
    /// Scores a finished online match with the MultiplayerSettings points (friendly invite matches
    /// change no points or record) and shows the result; wins pay gems.
    /// </summary>
    private void MultiplayerEnd(bool win)
    {
        SaveManager.Data data = SaveManager.Instance.GameData;
        MultiplayerSettings settings = PlayFabManager.Instance.multiplayerSettings;
        int gems = 0;
        data.MultiplayerGameInProgress = false;

        if (!_isInvite)
        {
            if (win)
            {
                data.MultiplayerXP += _opponentHasMoreXP ? settings.winPointsBetterOpponent : settings.winPoints;
                data.Wins++;
                data.Winstreak++;
                if (data.Winstreak > data.BestWinstreak)
                {
                    data.BestWinstreak = data.Winstreak;
                }
                gems = SaveManager.Instance.AddCurrency(new GameSetup.Price(GameSetup.currency.Gem, _opponentHasMoreXP ? settings.winGemsBetterOpponent : settings.winGems));
            }
            else
            {
                data.MultiplayerXP -= _opponentHasMoreXP ? settings.losePointsBetterOpponent : settings.losePoints;
                if (data.MultiplayerXP < 0)
                {
                    data.MultiplayerXP = 0;
                }
                data.Losses++;
                data.Winstreak = 0;
            }
        }
        SaveManager.Instance.Save(true);

        _winPanel.Win(win, 0, 0, gems, 0, false, MapPoint.MapPointInfo.levelType.Multiplayer);
    }

    private int LevelReward(int amount)
    {
        return Mathf.RoundToInt(amount * (1 + _gameSetup.RewardGrowthPerLevel * _rewardLevel));
    }

    private bool IsStoryLevel(MapPoint.MapPointInfo level)
    {
        return _gameSetup.TutorialLevel && level == _gameSetup.TutorialLevel.Info
            || _gameSetup.HopelessBoss && level == _gameSetup.HopelessBoss.Info;
    }

    private void BackedToMap()
    {
        _gameLocation = GameSetup.levels.map;
        // The map start runs the next story match (hopeless boss) or shows the map once the story is done.
        if (SaveManager.Instance.GameData.HistoryPhase != historyPhase.Map)
        {
            StartCoroutine(reloadAfterLevelUp());
        }
    }

    /// <summary>
    /// Reloads the scene once the level-up summary the return to the map shows is closed.
    /// </summary>
    private IEnumerator reloadAfterLevelUp()
    {
        while (MapManager.Instance.LevelUpPanel.gameObject.activeSelf)
        {
            yield return null;
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
    #endregion

    #region Fighters
    private static EquipmentData[] SetItems(EquipmentSet set)
    {
        return new EquipmentData[] { set.Helmet, set.LeftWeapon, set.RightWeapon, set.Armor, set.Accessory };
    }

    /// <summary>
    /// colors may be null: each item then keeps its default colour.
    /// </summary>
    private static Outfit CreateOutfit(EquipmentData[] items, Color[] colors, Hair hair, Color hairColor, Color skinColor)
    {
        Outfit outfit = new Outfit();
        outfit.Items = items;
        outfit.Colors = new Color[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            if (colors != null && i < colors.Length)
            {
                outfit.Colors[i] = colors[i];
            }
            else
            {
                outfit.Colors[i] = items[i] ? items[i].DefaultColor : Color.white;
            }
        }
        outfit.Hair = hair;
        outfit.HairColor = hairColor;
        outfit.SkinColor = skinColor;
        return outfit;
    }

    /// <summary>
    /// Puts the outfit on a fighter's character model. Fighters without an EquipmentBase model are
    /// left as they are.
    /// </summary>
    private static void Dress(ControlsScript fighter, Outfit outfit)
    {
        EquipmentBase character = fighter ? fighter.GetComponentInChildren<EquipmentBase>() : null;
        if (!character)
        {
            return;
        }

        character.SetupSlots();
        // The same order as equipmentArrayPosition.
        EquipmentSlot[] slots = { character.Helmet, character.LeftWeapon, character.RightWeapon, character.Armor, character.Accessory };
        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i])
            {
                continue;
            }
            if (outfit.Items[i])
            {
                slots[i].Equip(outfit.Items[i], true);
                slots[i].SetColor(outfit.Colors[i]);
            }
            else
            {
                slots[i].Unequip();
            }
        }
        character.SetSkin(outfit.SkinColor);
        // No hair style brings back the model's default hair.
        character.SetHair(outfit.Hair);
        character.SetHairColor(outfit.HairColor);
    }
    #endregion

    #region Ads
    public bool AdsAvailable()
    {
        return AdsManager.instance.IsReadyRewardedVideo();
    }

    /// <summary>
    /// Shows the rewarded video of the timed video reward. A video watched to the end pays
    /// GameSetup.VideoRewardAmount and starts the cooldown.
    /// </summary>
    public void DisplayRewardAd()
    {
        if (VideoRewardTimeLeft > 0 || !AdsAvailable())
        {
            return;
        }
        UFE.StopMusic();
        AdsManager.instance.ShowRewardedVideo(RewardAdComplete);
    }

    private void RewardAdComplete(bool success)
    {
        if (success)
        {
            _rewardAdSuccess = true;
        }
    }

    private static double TimeLeft(System.DateTime last, float cooldown, System.DateTime now)
    {
        double left = cooldown - (now - last).TotalSeconds;
        return left > 0 ? left : 0;
    }
    #endregion
}

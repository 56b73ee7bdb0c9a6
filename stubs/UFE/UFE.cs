// Stand-in for UFE (Universal Fighting Engine): the engine's static entry point (config, players, stage, game start/end).
using UnityEngine;

public static class UFE
{
    public delegate void GameBeginHandler(CharacterInfo player1, CharacterInfo player2, StageOptions stage);
    public delegate void GameEndsHandler(CharacterInfo winner, CharacterInfo loser);

    public static event GameBeginHandler OnGameBegin;
    public static event GameEndsHandler OnGameEnds;

    public static GlobalInfo config;
    public static GameMode gameMode;

    /// <summary>Seconds of fight time after which a CPU-versus-CPU round ends by itself.</summary>
    private const float RoundDuration = 3f;

    private static CharacterInfo _player1;
    private static CharacterInfo _player2;
    private static readonly bool[] _cpu = new bool[3];
    private static string _stageName;
    private static ControlsScript _controls1;
    private static ControlsScript _controls2;
    private static GameObject _stage;
    private static RoundDriver _driver;

    static UFE()
    {
        Host.Resetting += Reset;
    }

    /// <summary>True from StartGame until the round ends (EndRound) or the game ends (EndGame).</summary>
    public static bool IsPlaying { get; private set; }

    public static MultiplayerAPI multiplayerAPI
    {
        get { return Object.FindObjectOfType<MultiplayerAPI>(); }
    }

    public static ControlsScript GetPlayer1ControlsScript()
    {
        return _controls1;
    }

    public static ControlsScript GetPlayer2ControlsScript()
    {
        return _controls2;
    }

    /// <summary>The stage named by SetStage among config.stages, else the first one.</summary>
    public static StageOptions GetStage()
    {
        if (config == null || config.stages == null || config.stages.Length == 0)
            return null;
        foreach (StageOptions stage in config.stages)
        {
            if (stage != null && stage.stageName == _stageName)
                return stage;
        }
        return config.stages[0];
    }

    public static void SetPlayer1(CharacterInfo character)
    {
        _player1 = character;
    }

    public static void SetPlayer2(CharacterInfo character)
    {
        _player2 = character;
    }

    public static void SetCPU(int player, bool cpuToggle)
    {
        _cpu[player] = cpuToggle;
    }

    public static void SetStage(string stageName)
    {
        _stageName = stageName;
    }

    /// <summary>Creates the stage (its prefab) and both fighters and raises OnGameBegin. The flag is not used by the stand-in.</summary>
    public static void StartGame(bool fadeTime)
    {
        if (_player1 == null || _player2 == null)
            throw new System.InvalidOperationException("UFE.StartGame: SetPlayer1 and SetPlayer2 must be called first.");

        DestroyFighters();
        StageOptions stageOptions = GetStage();
        if (stageOptions != null && stageOptions.prefab != null)
            _stage = Object.Instantiate(stageOptions.prefab);
        _controls1 = CreateFighter(1, _player1);
        _controls2 = CreateFighter(2, _player2);
        _controls1.OpControlsScript = _controls2;
        _controls2.OpControlsScript = _controls1;

        if (!_driver)
        {
            GameObject driverObject = new GameObject("UFE");
            Object.DontDestroyOnLoad(driverObject);
            _driver = driverObject.AddComponent<RoundDriver>();
        }
        _driver.Elapsed = 0f;
        IsPlaying = true;

        if (OnGameBegin != null)
            OnGameBegin(_controls1.myInfo, _controls2.myInfo, GetStage());
    }

    /// <summary>Host/test side: ends the running round with the given winner (1 or 2) and raises OnGameEnds.</summary>
    public static void EndRound(int winnerPlayer)
    {
        if (!IsPlaying)
            throw new System.InvalidOperationException("UFE.EndRound: no round is running.");
        if (winnerPlayer != 1 && winnerPlayer != 2)
            throw new System.ArgumentOutOfRangeException("winnerPlayer", winnerPlayer, "must be 1 or 2");

        IsPlaying = false;
        ControlsScript winner = winnerPlayer == 1 ? _controls1 : _controls2;
        ControlsScript loser = winnerPlayer == 1 ? _controls2 : _controls1;
        loser.isDead = true;

        if (OnGameEnds != null)
            OnGameEnds(winner.myInfo, loser.myInfo);
    }

    /// <summary>Host/test side: the fighter (1 or 2) plays its move of that name, as on its input: currentMove is set while
    /// the move plays, its effects are created and its projectiles fly at the opponent.</summary>
    public static void PlayMove(int player, string moveName)
    {
        ControlsScript fighter = player == 1 ? _controls1 : _controls2;
        MoveInfo move = System.Array.Find(fighter.myInfo.moves, known => known.moveName == moveName);
        if (move == null)
            throw new System.ArgumentException(fighter.myInfo.name + " has no move " + moveName, "moveName");
        fighter.PlayMove(move);
    }

    /// <summary>Destroys the stage, the fighters and the round driver. The flag is not used by the stand-in.</summary>
    public static void EndGame(bool killEngine)
    {
        IsPlaying = false;
        DestroyFighters();
        if (_driver)
            Object.Destroy(_driver.gameObject);
        _driver = null;
    }

    /// <summary>The stand-in plays no music.</summary>
    public static void StopMusic()
    {
    }

    private static ControlsScript CreateFighter(int playerNum, CharacterInfo asset)
    {
        // A copy per player, so one asset can be both players with its own playerNum.
        CharacterInfo info = Object.Instantiate(asset);
        info.playerNum = playerNum;

        // The root is the physics container; the character model is its child.
        GameObject root = new GameObject("Player" + playerNum);
        root.transform.position = new Vector3(playerNum == 1 ? -2f : 2f, 0f, 0f);
        PhysicsScript physics = root.AddComponent<PhysicsScript>();
        ControlsScript controls = root.AddComponent<ControlsScript>();
        controls.myInfo = info;
        controls.Physics = physics;

        if (info.characterPrefab != null)
            Object.Instantiate(info.characterPrefab, root.transform);

        return controls;
    }

    private static void DestroyFighters()
    {
        if (_stage)
            Object.Destroy(_stage);
        _stage = null;
        if (_controls1)
            Object.Destroy(_controls1.gameObject);
        if (_controls2)
            Object.Destroy(_controls2.gameObject);
        _controls1 = null;
        _controls2 = null;
    }

    private static void Reset()
    {
        OnGameBegin = null;
        OnGameEnds = null;
        config = null;
        gameMode = GameMode.None;
        _player1 = null;
        _player2 = null;
        _cpu[1] = false;
        _cpu[2] = false;
        _stageName = null;
        _controls1 = null;
        _controls2 = null;
        _stage = null;
        _driver = null;
        IsPlaying = false;
    }

    /// <summary>Ends a CPU-versus-CPU round after RoundDuration seconds of fight time (scaled time times config.gameSpeed), the winner drawn at random.</summary>
    private class RoundDriver : MonoBehaviour
    {
        public float Elapsed;

        private void Update()
        {
            if (!IsPlaying || !_cpu[1] || !_cpu[2])
                return;
            // The engine's game speed runs the fight that much faster.
            Elapsed += Time.deltaTime * (config != null ? config.gameSpeed : 1f);
            if (Elapsed >= RoundDuration)
                EndRound(Random.Range(1, 3));
        }
    }
}

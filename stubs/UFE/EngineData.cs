// Stand-in for UFE (Universal Fighting Engine): data assets and options (characters, config, stages, moves, hits, AI).
using System;
using UnityEngine;

public class CharacterInfo : ScriptableObject
{
    public int playerNum;
    public GameObject characterPrefab;
    /// <summary>The moves the fighter plays (UFE.PlayMove).</summary>
    public MoveInfo[] moves = new MoveInfo[0];
}

public class GlobalInfo : ScriptableObject
{
    public RoundOptions roundOptions = new RoundOptions();
    public float gameSpeed = 1f;
    public StageOptions[] stages = new StageOptions[0];
    public GUIOptions gameGUI = new GUIOptions();
}

[Serializable]
public class RoundOptions
{
    public int totalRounds = 3;
}

[Serializable]
public class GUIOptions
{
    public Color screenFadeColor = Color.black;
}

[Serializable]
public class StageOptions
{
    public string stageName;
    /// <summary>The stage's scene objects, instantiated by StartGame.</summary>
    public GameObject prefab;
}

public class MoveInfo : ScriptableObject
{
    public string moveName;
    /// <summary>How long the move plays, in frames of the engine's 60 a second.</summary>
    public int totalFrames;
    /// <summary>Effect prefabs (a cinematic, a freeze) created when the move plays.</summary>
    public GameObject[] particleEffects = new GameObject[0];
    /// <summary>Projectile prefabs cast from the fighter at the opponent when the move plays.</summary>
    public GameObject[] projectiles = new GameObject[0];
}

[Serializable]
public class Hit
{
}

[Serializable]
public class HitBox
{
}

public class AIInstructionsSetExtended : ScriptableObject
{
}

public class ProjectileMoveScript : MonoBehaviour
{
    /// <summary>The opponent of the fighter who cast the projectile.</summary>
    public ControlsScript opControlsScript;
}

public enum SubStates
{
    Resting,
    Stunned
}

public enum ButtonPress
{
    Up,
    Down
}

public enum GameMode
{
    None
}

public enum AIEngine
{
    FuzzyAI,
    BananaAI
}

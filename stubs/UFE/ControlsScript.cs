// Stand-in for UFE (Universal Fighting Engine): a fighter's controller (state, input, current move, opponent).
using System.Collections.Generic;
using UnityEngine;

public class ControlsScript : MonoBehaviour
{
    public int playerNum;
    public CharacterInfo myInfo;
    public SubStates currentSubState = SubStates.Resting;
    /// <summary>The move being played; null while idle.</summary>
    public MoveInfo currentMove;
    /// <summary>How long each button has been held; positive while held.</summary>
    public Dictionary<ButtonPress, float> inputHeldDown = new Dictionary<ButtonPress, float>();
    public bool isDead;

    public PhysicsScript Physics { get; set; }
    public ControlsScript OpControlsScript { get; set; }
    /// <summary>Extra damage as a fraction (0.1 = +10%).</summary>
    public float BonusDamagePercent { get; set; }
}

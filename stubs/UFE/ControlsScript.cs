// Stand-in for UFE (Universal Fighting Engine): a fighter's controller (state, input, current move, opponent).
using System.Collections.Generic;
using UnityEngine;

public class ControlsScript : MonoBehaviour
{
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

    private float _moveTimeLeft;
    private readonly List<GameObject> _moveObjects = new List<GameObject>();

    /// <summary>The engine's side of UFE.PlayMove: the move's effects and projectiles last while it plays.</summary>
    internal void PlayMove(MoveInfo move)
    {
        EndMove();
        currentMove = move;
        _moveTimeLeft = move.totalFrames / 60f;
        foreach (GameObject effect in move.particleEffects)
        {
            _moveObjects.Add(Instantiate(effect));
        }
        foreach (GameObject prefab in move.projectiles)
        {
            GameObject projectile = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
            projectile.AddComponent<ProjectileMoveScript>().opControlsScript = OpControlsScript;
            _moveObjects.Add(projectile);
        }
    }

    private void Update()
    {
        if (currentMove == null)
            return;
        _moveTimeLeft -= Time.deltaTime;
        if (_moveTimeLeft <= 0f)
            EndMove();
    }

    private void OnDestroy()
    {
        EndMove();
    }

    private void EndMove()
    {
        currentMove = null;
        foreach (GameObject moveObject in _moveObjects)
        {
            Destroy(moveObject);
        }
        _moveObjects.Clear();
    }
}

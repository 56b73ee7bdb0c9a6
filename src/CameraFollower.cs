/*
 * Each frame puts this camera at a fighter's position plus a fixed offset and aims it at that
 * fighter.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    public enum playerType
    {
        Self,
        Opponent
    }

    [SerializeField] private playerType _target;

    private Transform _transform;
    [SerializeField] private Vector3 _targetOffset;

    void Awake()
    {
        _transform = transform;
    }

    void Update()
    {
        var p = Vector3.zero;

        // Only the Opponent setting follows anyone, and it takes whichever player is stunned,
        // player 1 first; with Self or with no stunned player the camera frames the world origin.
        if(_target == playerType.Opponent)
        {
            if(UFE.GetPlayer1ControlsScript().currentSubState == SubStates.Stunned)
            {
                p = UFE.GetPlayer1ControlsScript().transform.position;
            }
            else if(UFE.GetPlayer2ControlsScript().currentSubState == SubStates.Stunned)
            {
                p = UFE.GetPlayer2ControlsScript().transform.position;
            }
        }

        _transform.position = p + _targetOffset;
        _transform.LookAt(p);
    }
}

/*
 * Pins a stunned fighter in place. Start picks the stunned player once, sets its physics freeze
 * flag and records its position, and FixedUpdate writes that position back every physics step.
 * Nothing here clears the flag again.
 */
using UnityEngine;

public class CharacterFreezer : MonoBehaviour
{
    public enum playerType
    {
        Self,
        Opponent
    }

    [SerializeField] private playerType _target;

    private Transform _targetTransform;
    private Vector3 _freezePosition;

    private void Start()
    {
        // Player 1 is checked first; with Self or with no stunned player nothing is frozen and
        // FixedUpdate has no transform to move.
        if (_target == playerType.Opponent)
        {
            if (UFE.GetPlayer1ControlsScript().currentSubState == SubStates.Stunned)
            {
                UFE.GetPlayer1ControlsScript().Physics.freeze = true;
                _targetTransform = UFE.GetPlayer1ControlsScript().transform;
            }
            else if (UFE.GetPlayer2ControlsScript().currentSubState == SubStates.Stunned)
            {

                UFE.GetPlayer2ControlsScript().Physics.freeze = true;
                _targetTransform = UFE.GetPlayer2ControlsScript().transform;
            }
        }
        
        if (_targetTransform)
        {
            _freezePosition = _targetTransform.position;
        }
    }

    void FixedUpdate()
    {
        if (_targetTransform)
        {
            _targetTransform.position = _freezePosition;
        }
    }
}

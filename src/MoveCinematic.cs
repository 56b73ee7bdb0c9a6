/*
 * Places the two fighters for a cinematic. Start takes the stunned player as target and the other
 * as caster, moves this object to the origin and snaps both fighters onto their container
 * transforms. FixedUpdate keeps them on the containers every physics step while the containers
 * move, and Finish destroys the whole cinematic.
 */
using UnityEngine;

public class MoveCinematic : MonoBehaviour
{
    [SerializeField] private Transform _casterContainer;
    [SerializeField] private Transform _targetContainer;
    Transform _caster;
    Transform _target;
    Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    void Start()
    {
        // Player 1 is checked first when both are stunned.
        if (UFE.GetPlayer1ControlsScript().currentSubState == SubStates.Stunned)
        {
            _target = UFE.GetPlayer1ControlsScript().transform;
            _caster = UFE.GetPlayer2ControlsScript().transform;
        }
        else if(UFE.GetPlayer2ControlsScript().currentSubState == SubStates.Stunned)
        {
            _caster = UFE.GetPlayer1ControlsScript().transform;
            _target = UFE.GetPlayer2ControlsScript().transform;
        }

        transform.position = Vector3.zero;
        _target.position = _targetContainer.position;
        _caster.position = _casterContainer.position;
    }

    public void Finish()
    {
        Destroy(gameObject);
    }

    void FixedUpdate()
    {
        _target.position = _targetContainer.position;
        _caster.position = _casterContainer.position;
    }

    private void OnDrawGizmos()
    {
        // Editor markers: a blue sphere for the caster and a red one for the target.
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(_casterContainer.position, 1f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(_targetContainer.position, 1f);
    }
}

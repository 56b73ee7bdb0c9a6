/*
 * Sends a projectile along its local x axis toward its opponent at a fixed speed; the direction is
 * chosen once per start or enable, not re-aimed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileChaserB : MonoBehaviour
{
    [SerializeField] private float _speed;
    private ProjectileMoveScript _projectile;
    private ControlsScript _target;
    private Transform _transform;
    private float _velocity;

    private bool _setup;

    // Start is called before the first frame update
    void Start()
    {
        InitSetup();
        StartCoroutine(Setup());
    }

    private void OnEnable()
    {
        if (_setup)
        {
            StartCoroutine(Setup());
        }
    }

    private void InitSetup()
    {
        if (_setup)
        {
            return;
        }
        _setup = true;

        _projectile = GetComponent<ProjectileMoveScript>();
        _transform = transform;
    }

    private IEnumerator Setup()
    {
        _target = _projectile.opControlsScript;
        // Waits for the end of the frame before comparing positions; until then velocity keeps its
        // old value, zero at first.
        yield return new WaitForEndOfFrame();

        if(_transform.position.x < _target.transform.position.x)
        {
            _velocity = -1;
        }
        else
        {
            _velocity = 1;
        }
        _velocity *= _speed;
    }

    void FixedUpdate()
    {
        // Left times a negative velocity points right: speed 5 with the target to the right gives
        // 5 units per second along local +x.
        _transform.Translate(Vector3.left * _velocity * Time.deltaTime);
    }
}

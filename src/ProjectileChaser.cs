/*
 * Reads the projectile's opponent as the target on start and again on each later enable.
 */
using UnityEngine;

public class ProjectileChaser : MonoBehaviour
{
    private ProjectileMoveScript _projectile;
    private ControlsScript _target;

    private bool _setup;

    // Start is called before the first frame update
    void Start()
    {
        InitSetup();
        Setup();
    }

    private void OnEnable()
    {
        // The first OnEnable runs before Start, when the projectile is not fetched yet; the flag
        // holds the refresh off until InitSetup has run.
        if (_setup)
        {
            Setup();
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
    }

    private void Setup()
    {
        _target = _projectile.opControlsScript;
    }
}

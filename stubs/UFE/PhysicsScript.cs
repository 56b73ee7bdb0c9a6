// Stand-in for UFE (Universal Fighting Engine): a fighter's physics flags; the stand-in does not simulate physics.
using UnityEngine;

public class PhysicsScript : MonoBehaviour
{
    public bool freeze;

    public bool ForceGroundState { get; set; }
}

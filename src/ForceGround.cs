/*
 * Every physics step sets the object's world height to a fixed value and leaves x and z alone.
 */
using UnityEngine;

public class ForceGround : MonoBehaviour
{
    [SerializeField] private float _verticalOffset;
    Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    void FixedUpdate()
    {
        var p = _transform.position;
        p.y = _verticalOffset;
        _transform.position = p;
    }
}

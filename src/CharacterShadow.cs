/*
 * Each frame snaps the shadow to its parent's origin, then flattens its world height to zero.
 */
using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
    Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        _transform.localPosition = Vector3.zero;
        _transform.position = new Vector3(_transform.position.x, 0, _transform.position.z);
    }
}

/*
 * Keeps a background object following the stage camera with a per-axis parallax factor. Two
 * seconds after each enable it records the camera position as its start and moves there. Every
 * frame it sits at that start plus the camera's displacement scaled by _movement, at depth
 * _zOffset, then shifts by _offset in its own local space. It can also copy the camera's x
 * rotation.
 */
using System.Collections;
using UnityEngine;

public class StageBackground : MonoBehaviour
{
    [SerializeField]
    private Vector2 _offset;
    [SerializeField]
    private Vector2 _movement;
    private Vector3 _cameraStart;
    private Transform _camera;
    [SerializeField]
    private float _zOffset;
    [SerializeField]
    private bool _lookAtCamera;

    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
        // Read once in Awake, so GameManager and its camera must exist before this object wakes.
        _camera = GameManager.Instance.Camera.transform;
    }

    void OnEnable()
    {
        StartCoroutine(prepare());
    }

    IEnumerator prepare()
    {
        yield return new WaitForSeconds(2);
        _cameraStart = _camera.position;
        _transform.position = new Vector3(_cameraStart.x, _cameraStart.y, _transform.position.z);
    }

    void Update()
    {
        if (_lookAtCamera)
        {
            Vector3 cameraAngle = _camera.rotation.eulerAngles;
            Vector3 objectAngle = _transform.rotation.eulerAngles;
            // Only the x angle follows the camera; y and z keep the object's own values.
            Vector3 lockedAngle = new Vector3(cameraAngle.x, objectAngle.y, objectAngle.z);
            _transform.rotation = Quaternion.Euler(lockedAngle);
        }

        // If the camera moves 4 units right and _movement.x is 0.5, the background moves 2 units
        // right of its start. z is always set to _zOffset.
        Vector3 offset = _camera.position - _cameraStart;
        _transform.position = new Vector3(_cameraStart.x + offset.x * _movement.x, _cameraStart.y + offset.y * _movement.y, _zOffset);
        // Translate uses local space by default, and the Vector2 gives a z shift of 0.
        _transform.Translate(_offset);
    }
}

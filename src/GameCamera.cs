/*
 * Keeps the camera at a fixed offset from the player and zooms it with the mouse wheel.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    private Transform _transform;
    private Transform _playerTransform;
    private Vector3 CameraShift = Vector2.zero;
    private Camera _camera;

    private const float MAX_ZOOM = 1.6f;
    private const float MIN_ZOOM = 0.6f;
    private const float ZOOM_COEF = -0.1f;

    // Start is called before the first frame update
    void Awake()
    {
        _transform = transform;
        _camera = GetComponent<Camera>();
    }

    private void Start()
    {
        _playerTransform = GameObject.Find("Player").transform;
        // The offset is measured once, after every Awake has run, and its z is zeroed so the
        // camera keeps its own depth.
        CameraShift = _transform.position - _playerTransform.position;
        CameraShift.z = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (_playerTransform)
        {
            _transform.position = new Vector3(_playerTransform.position.x, _playerTransform.position.y, _transform.position.z) + CameraShift;
        }

        // camera zoom
        _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize + Input.mouseScrollDelta.y * ZOOM_COEF, MIN_ZOOM, MAX_ZOOM);
    }
}

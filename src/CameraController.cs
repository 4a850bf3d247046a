using System.Collections;
using UnityEngine;

/// <summary>
/// The following camera: it moves toward its target on x and y, each with its own damping, and
/// keeps its z. Cinematics point it at other targets and lock it on them.
/// </summary>
public class CameraController : StaticInstance<CameraController>
{
    [SerializeField] private Transform _penguinsFollow;
    [SerializeField] private Vector2 _damping;

    private Transform _target;
    private Vector2 _currentDamping;
    private bool _locked;
    private Coroutine _zoom;

    /// <summary>
    /// A locked camera stops the damped follow and holds exactly on its target.
    /// </summary>
    public bool LockCamera
    {
        set => _locked = value;
    }

    protected override void Awake()
    {
        base.Awake();
        _target = _penguinsFollow;
        _currentDamping = _damping;
    }

    private void LateUpdate()
    {
        if (_target == null)
            return;

        Vector3 position = transform.position;
        Vector3 target = _target.position;
        position.x = Follow(position.x, target.x, _currentDamping.x);
        position.y = Follow(position.y, target.y, _currentDamping.y);
        transform.position = position;
    }

    /// <summary>
    /// Damping is about the time to close most of the distance; 0 snaps.
    /// </summary>
    private float Follow(float current, float target, float damping)
    {
        if (_locked || damping <= 0f)
            return target;
        return Mathf.Lerp(current, target, 1f - Mathf.Exp(-Time.deltaTime / damping));
    }

    public Vector3 GetCameraPosition()
    {
        return transform.position;
    }

    public Transform GetCameraTransform()
    {
        return transform;
    }

    public void ChangeCameraFollowTarget(Transform target)
    {
        _target = target;
    }

    public void RestoreCameraFollowTarget()
    {
        _target = _penguinsFollow;
    }

    public Vector2 GetDamping()
    {
        return _damping;
    }

    public void SetDamping(Vector2 damping)
    {
        _currentDamping = damping;
    }

    public void RestoreDamping()
    {
        _currentDamping = _damping;
    }

    /// <summary>
    /// Changes the main camera's orthographic size to size over time seconds.
    /// </summary>
    public void CameraZoom(float size, float time)
    {
        if (_zoom != null)
            StopCoroutine(_zoom);
        _zoom = StartCoroutine(Zoom(size, time));
    }

    private IEnumerator Zoom(float size, float time)
    {
        Camera camera = Camera.main;
        float start = camera.orthographicSize;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            camera.orthographicSize = Mathf.Lerp(start, size, t / time);
            yield return null;
        }
        camera.orthographicSize = size;
    }
}

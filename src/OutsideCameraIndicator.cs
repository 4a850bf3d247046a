using UnityEngine;

public class OutsideCameraIndicator : MonoBehaviour
{
    /// <summary>
    /// This one RectTransform is shown, moved and scaled every frame; it is never instantiated
    /// here.
    /// </summary>
    [SerializeField] private RectTransform _indicatorPrefab;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private float _scale;
    [SerializeField] private Transform _target;
    [SerializeField] private float _edgeOffset = 10f;
    [SerializeField] private float _maxDistance = 50f;

    private Camera _mainCamera;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _mainCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (_mainCamera == null || _target == null || _indicatorPrefab == null)
            return;

        Vector3 targetViewportPosition = _mainCamera.WorldToViewportPoint(_target.position);

        // Viewport coordinates run 0 to 1 inside the view; anything outside counts as off-screen.
        bool isTargetOffScreen = targetViewportPosition.x < 0 || targetViewportPosition.x > 1 || targetViewportPosition.y < 0 || targetViewportPosition.y > 1;

        if (isTargetOffScreen)
        {
            _indicatorPrefab.gameObject.SetActive(true);
            Vector3 hittingEdgePosition = _mainCamera.WorldToScreenPoint(_target.position);
            Vector2 canvasPosition = ClampToScreenEdge(hittingEdgePosition);
            _indicatorPrefab.position = canvasPosition;

            float distanceToTarget = Vector3.Distance(_mainCamera.transform.position, _target.position);

            // Scale the indicator based on the distance to the target
            float normalizedDistance = Mathf.Clamp01(distanceToTarget / _maxDistance);
            _indicatorPrefab.localScale = Vector3.one * normalizedDistance * _scale;
        }
        else
        {
            _indicatorPrefab.gameObject.SetActive(false);
        }
    }

    private Vector2 ClampToScreenEdge(Vector3 screenPosition)
    {
        // Clamp the screen position to confine it to the edges
        float clampedX = Mathf.Clamp(screenPosition.x, _edgeOffset, Screen.width - _edgeOffset);
        float clampedY = Mathf.Clamp(screenPosition.y, _edgeOffset, Screen.height - _edgeOffset);

        // If the position is off-screen, adjust it to align with the corresponding edge
        if (screenPosition.x < 0 || screenPosition.x > Screen.width)
        {
            clampedY = Mathf.Clamp(screenPosition.y, _edgeOffset, Screen.height - _edgeOffset);
        }
        else if (screenPosition.y < 0 || screenPosition.y > Screen.height)
        {
            clampedX = Mathf.Clamp(screenPosition.x, _edgeOffset, Screen.width - _edgeOffset);
        }

        return new Vector2(clampedX, clampedY);
    }
}

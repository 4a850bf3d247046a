/*
 * Toggles a zoomed view on submit and lets movement input pan the camera while zoomed. Start
 * records the camera's position and orthographic size. Zooming in sets the size to _zoom; zooming
 * out restores the size and the position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ManualZoom : MonoBehaviour
{
	[SerializeField] private Camera _camera;
	[SerializeField] private float _zoom;
	[SerializeField] private float _cameraSpeed;

	private Vector3 _maxPosition;
	private Vector3 _cameraOriginalPosition;
	private bool _zoomed;
	private float _cameraSize;


	private void Start()
	{
		StaticInstance<UIManager>.Instance.UISubmitDown += DoZoom;
		StaticInstance<UIManager>.Instance.UIMovement += MoveCamera;
		_cameraOriginalPosition = _camera.transform.position;
		_cameraSize = _camera.orthographicSize;
	}

	private void OnDestroy()
	{
		StaticInstance<UIManager>.Instance.UISubmitDown -= DoZoom;
		StaticInstance<UIManager>.Instance.UIMovement -= MoveCamera;
	}

	private void DoZoom()
	{
		if(_zoomed)
		{
			_zoomed = false;
			_camera.orthographicSize = _cameraSize;
			_camera.transform.position = _cameraOriginalPosition;
			return;
		}
		_camera.orthographicSize = _zoom;
		_zoomed = true;
	}

	/// <summary>
	/// An axis takes input only while the camera is inside a box of ±10 on x and ±5 on y around its
	/// starting position. Movement is scaled by _cameraSpeed and unscaled time. Any overshoot is
	/// then clamped to the box edge; for example, y at start + 4.9 moved up 0.5 gives 5.4, which is
	/// set back to start + 5.
	/// </summary>
	private void MoveCamera(Vector2 movement)
	{
		if(!_zoomed)
		{
			return;
		}

		Vector3 movementToAdd = Vector3.zero;
		if(_camera.transform.position.y <= _cameraOriginalPosition.y + 5 && _camera.transform.position.y >= _cameraOriginalPosition.y - 5)
		{
			movementToAdd.y = movement.y;
		}
		if (_camera.transform.position.x <= _cameraOriginalPosition.x + 10 && _camera.transform.position.x >= _cameraOriginalPosition.x - 10)
		{
			movementToAdd.x = movement.x;
		}
		_camera.transform.position += movementToAdd * _cameraSpeed * Time.unscaledDeltaTime;
		bool clamp = false;
		movementToAdd = _camera.transform.position;

		if (_camera.transform.position.y > _cameraOriginalPosition.y + 5)
		{
			movementToAdd.y = _cameraOriginalPosition.y + 5;
			clamp = true;
		}
		if (_camera.transform.position.y < _cameraOriginalPosition.y - 5)
		{
			movementToAdd.y = _cameraOriginalPosition.y - 5;
			clamp = true;
		}
		if (_camera.transform.position.x > _cameraOriginalPosition.x + 10)
		{
			movementToAdd.x = _cameraOriginalPosition.x + 10;
			clamp = true;
		}
		if (_camera.transform.position.x < _cameraOriginalPosition.x - 10)
		{
			movementToAdd.x = _cameraOriginalPosition.x - 10;
			clamp = true;
		}
		if (clamp)
		{
			_camera.transform.position = movementToAdd;
		}
	}
}

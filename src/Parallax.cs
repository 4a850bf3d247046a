/*
 * Places this object by mapping the camera's position within one rectangle onto a position within
 * another, axis by axis, so the layer moves a scaled amount as the camera travels. ExecuteAlways
 * makes Update run in the editor too. The two Set methods record the current camera and object
 * positions as a matching corner pair for one axis.
 */
using AlleNex.Utilities;
using UnityEngine;

[ExecuteAlways]
public class Parallax : MonoBehaviour
{
    [SerializeField]
    private Transform _camera;

    [SerializeField]
    private Vector2 _leftBottomCorner;

    [SerializeField]
    private Vector2 _rightTopCorner;

    [SerializeField]
    private Vector2 _leftBottomCameraCorner;

    [SerializeField]
    private Vector2 _rightTopCameraCorner;

    private float _parallaxSpeed = 10;

    // Update is called once per frame
    void Update()
    {
        // If Mathp.Remap gives 0.25 for the camera's x and the object corners span -5 to 5 on x,
        // the Lerp below places the object at -2.5. Mathf.Lerp clamps the factor, so the object
        // stays inside its corners.
        float cameraPosRemapX = Mathp.Remap(_camera.position.x, _leftBottomCameraCorner.x, _rightTopCameraCorner.x);
        float cameraPosRemapY = Mathp.Remap(_camera.position.y, _leftBottomCameraCorner.y, _rightTopCameraCorner.y);

        Vector2 objPosition = Vector2.zero;
        objPosition.x = Mathf.Lerp(_leftBottomCorner.x, _rightTopCorner.x, cameraPosRemapX);
        objPosition.y = Mathf.Lerp(_leftBottomCorner.y, _rightTopCorner.y, cameraPosRemapY);

        // Assigning a Vector2 to position sets z to 0.
        transform.position = objPosition;
    }

    /// <summary>
    /// Records the current camera and object positions as the lower-left pair for the chosen axis,
    /// so moving both to that extreme and then calling this sets up that end of the mapping.
    /// </summary>
    public void SetBottomLeftCorner(bool xAxis)
    {
        if (xAxis)
        {
            _leftBottomCameraCorner.x = _camera.position.x;
            _leftBottomCorner.x = transform.position.x;
        }
        else
        {
            _leftBottomCameraCorner.y = _camera.position.y;
            _leftBottomCorner.y = transform.position.y;
        }
	}

    /// <summary>
    /// The same as SetBottomLeftCorner, for the upper-right pair.
    /// </summary>
    public void SetTopRightCorner(bool xAxis)
    {
        if (xAxis)
        {
            _rightTopCameraCorner.x = _camera.position.x;
            _rightTopCorner.x = transform.position.x;
        }
        else
        {
            _rightTopCameraCorner.y = _camera.position.y;
            _rightTopCorner.y = transform.position.y;
        }
	}
}

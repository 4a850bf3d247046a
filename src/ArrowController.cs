/*
 * Moves this arrow to follow the UI selection. When the EventSystem's selected object changes, the
 * arrow snaps to that object's child at index childCount and takes its starting scale and z
 * rotation combined with the child's.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArrowController : MonoBehaviour
{
    [SerializeField] private UIControllers.UIController _controller;

    public EventSystem events;
    public int childCount;
    
    private GameObject _currentSelected;
    
    private Vector3 _startScale;
    private float _startRotation;

    private void Start()
    {
        _currentSelected = _controller.FirstSelectedGameObject;
        // Every selectable the arrow visits needs more than childCount children, or GetChild
        // throws.
        transform.position = _currentSelected.transform.GetChild(childCount).transform.position;
        _startScale = transform.localScale;
        _startRotation = transform.localRotation.eulerAngles.z;
    }

    private void Update()
    {
        // A null selection is ignored, so losing focus leaves the arrow where it was.
        if (events.currentSelectedGameObject != _currentSelected && events.currentSelectedGameObject != null)
        {
            _currentSelected = events.currentSelectedGameObject;
            
            var selected = _currentSelected.transform.GetChild(childCount).transform;
            
            transform.position = selected.position;
            transform.localScale = Vector3.Scale(_startScale, selected.localScale);
            transform.localRotation = Quaternion.Euler(0, 0, _startRotation + selected.localRotation.eulerAngles.z);
        }
    }
}

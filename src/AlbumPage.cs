/*
 * Drives selection on an album page. Each time the page is enabled, the initial button becomes the
 * EventSystem's selection and the outline moves onto it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AlbumPage : MonoBehaviour
{
    [SerializeField] private GameObject _initialButton;
    [SerializeField] private EventSystem _eventSystem;

    [SerializeField] private GameObject _selectionOutline;

    private void OnEnable()
    {
        SetSelectedPhoto(_initialButton);
        SetOutline(_initialButton);
    }

    /// <summary>
    /// Turns the event system back on, so a page destroyed while input was switched off does not
    /// leave the UI without input.
    /// </summary>
    private void OnDestroy()
    {
        EnableEventSystem(true);
    }

    public void SetOutline(GameObject target)
    {
        _selectionOutline.transform.position = target.transform.position;
    }

    public void EnableEventSystem(bool value)
    {
        _eventSystem.enabled = value;
    }


    public void SetSelectedPhoto(GameObject gameObject)
    {
        _eventSystem.SetSelectedGameObject(gameObject);
    }
}

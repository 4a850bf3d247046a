using UnityEngine;

/// <summary>
/// Something a penguin can use with Interact: the icon shows while either penguin is within range,
/// and Interact runs when a penguin in range presses the button.
/// </summary>
public class InteractableObject : MonoBehaviour
{
    [SerializeField] protected float _range;
    [SerializeField] protected GameObject _interactIcon;

    private void Start()
    {
        PenguinInputController.OnInteract.AddListener(OnInteract);
    }

    private void OnDestroy()
    {
        PenguinInputController.OnInteract.RemoveListener(OnInteract);
    }

    protected virtual void Update()
    {
        _interactIcon.SetActive(InRange(Bread.Instance.PenguinTransform) || InRange(Fred.Instance.PenguinTransform));
    }

    /// <summary>
    /// Hides the icon until the next Update.
    /// </summary>
    protected virtual void Interact()
    {
        _interactIcon.SetActive(false);
    }

    private void OnInteract(int penguinID, Transform penguin)
    {
        if (InRange(penguin))
            Interact();
    }

    private bool InRange(Transform penguin)
    {
        return (penguin.position - transform.position).magnitude <= _range;
    }
}

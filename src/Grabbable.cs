using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An object a penguin can carry (layer 13). While held it rides its holder without physics;
/// released without force it drops where it is.
/// </summary>
public class Grabbable : MonoBehaviour
{
    public UnityEvent OnObjectGrabbed = new UnityEvent();
    public UnityEvent OnObjectReleased = new UnityEvent();

    private Rigidbody2D _rigidbody;
    private Transform _originalParent;
    private bool _ungrabbable;

    public bool Grabbed { get; private set; }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _originalParent = transform.parent;
    }

    /// <summary>
    /// False when it is already held, can no longer be grabbed or is disabled.
    /// </summary>
    public bool Grab(Transform holder)
    {
        if (Grabbed || _ungrabbable || !enabled)
            return false;

        Grabbed = true;
        transform.parent = holder;
        _rigidbody.bodyType = RigidbodyType2D.Kinematic;
        _rigidbody.velocity = Vector2.zero;
        OnObjectGrabbed.Invoke();
        return true;
    }

    public void ReleaseObjectNoForce()
    {
        if (!Grabbed)
            return;

        Grabbed = false;
        transform.parent = _originalParent;
        _rigidbody.bodyType = RigidbodyType2D.Dynamic;
        _rigidbody.velocity = Vector2.zero;
        OnObjectReleased.Invoke();
    }

    public void MakeUngrabbable()
    {
        _ungrabbable = true;
    }

    public void MakeGrabbable()
    {
        _ungrabbable = false;
    }
}

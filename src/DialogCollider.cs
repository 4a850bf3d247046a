/*
 * Counts trigger contacts from colliders on layer 9. It raises OnTriggerEnter once the count
 * reaches the configured threshold, and OnTriggerExit when it falls back to zero. Exits from
 * static bodies or from colliders without a Rigidbody2D are ignored.
 */
using UnityEngine;
using UnityEngine.Events;


public class DialogCollider : MonoBehaviour
{
    [SerializeField]
    int _penguinCounterNeeded = 2;
    public UnityEvent OnTriggerEnter { get; private set; } = new UnityEvent();
    public UnityEvent OnTriggerExit { get; private set; } = new UnityEvent();

    int _counter;

    void Awake()
    {
        // Awake replaces the instances made by the property initializers, so listeners added
        // before Awake are dropped.
        OnTriggerEnter = new UnityEvent();
        OnTriggerExit = new UnityEvent();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer != 9) return;
        // The count stops at the threshold. With the default of 2, a third contact is not counted
        // and the enter event fires only on the second.
        if (_counter < _penguinCounterNeeded)
        {
            _counter++;
        }
        else
        {
            return;
        }

        if (_counter == _penguinCounterNeeded)
        {
            OnTriggerEnter?.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer != 9) return;
        if (collision.TryGetComponent(out Rigidbody2D body))
        {
            if (body.bodyType == RigidbodyType2D.Static)
            {
                return;
            }
        }
        else
        {
            return;
        }

        if (_counter > 0)
        {
            _counter--;
        }

        if (_counter == 0)
        {
            OnTriggerExit?.Invoke();
        }
    }
}

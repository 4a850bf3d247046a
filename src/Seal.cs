/*
 * Plays the seal's grabbed or idle animation when its Grabbable is picked up or released. At Start
 * it removes the whole seal object if Seal_Delivered is already complete.
 */
using UnityEngine;

public class Seal : MonoBehaviour
{
    [SerializeField] private Grabbable _grabbable;
    [SerializeField] private Animator _animator;

    void Start()
    {
        _grabbable.OnObjectGrabbed.AddListener(GrabSeal);
        _grabbable.OnObjectReleased.AddListener(ReleaseSeal);

        if(DialogMisionController.Instance.IsMisionCompleted(DialogMision.Seal_Delivered))
        {
            Destroy(gameObject);
        }
    }

    private void GrabSeal()
    {
        _animator.Play("Seal_Grabbed");
    }

    private void ReleaseSeal()
    {
        _animator.Play("Seal_Idle");
    }
}

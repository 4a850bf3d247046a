/*
 * When a collider on the grab layer enters this trigger, its Grabbable is released without force,
 * made ungrabbable and disabled.
 */
using UnityEngine;

public class DLCObjectZone : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerUtils.GRABS)
        {
            Grabbable grab = collision.GetComponent<Grabbable>();
            if(grab == null)
            {
                return;
            }
            grab.ReleaseObjectNoForce();
            grab.MakeUngrabbable();
            grab.enabled = false;
        }
    }
}

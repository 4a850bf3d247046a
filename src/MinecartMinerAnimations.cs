/*
 * Counts colliders on layer 9 entering and leaving this trigger, up to two. The enter animation
 * plays on the first arrival and the exit animation plays when the count falls back to zero. Seal
 * picks the seal variant of both.
 */
using UnityEngine;

public class MinecartMinerAnimations : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    public bool Seal;
    /// <summary>
    /// Both trigger handlers keep this between 0 and 2, so a third entry is not counted.
    /// </summary>
    private int _penguinsInMinecart;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 9)
        {
            if (_penguinsInMinecart == 0)
            {
                if(Seal)
                {
                    _animator.Play("EnterSeal");
                }
                else
                {
                    _animator.Play("Enter");
                }
                
            }
            if (_penguinsInMinecart < 2)
            {
                _penguinsInMinecart++;
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Exit ignores colliders whose Rigidbody2D is Static and needs that component to be
        // present.
        if (collision.gameObject.layer == 9 && collision.GetComponent<Rigidbody2D>().bodyType != RigidbodyType2D.Static)
        {
            if (_penguinsInMinecart > 0)
            {
                _penguinsInMinecart--;
            }
            // Example: two counted colliders leave one after the other; the count goes 2, 1, 0,
            // and only the second exit plays the animation.
            if (_penguinsInMinecart == 0)
            {
                if(Seal)
                {
                    _animator.Play("ExitSeal");
                    return;
                }
                _animator.Play("Exit");
            }
        }
    }


}

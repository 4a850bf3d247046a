using UnityEngine;

namespace Map.Circuits
{
    /// <summary>
    /// Sits on a timed button's renderer. The button's animator, set by TimedButton.Start, runs only
    /// while the renderer is on screen.
    /// </summary>
    public class TimedButtonVisible : MonoBehaviour
    {
        public Animator animator;

        private void OnBecameVisible()
        {
            // TimedButton copies its animator even when it has none.
            if (animator != null)
            {
                animator.enabled = true;
            }
        }

        private void OnBecameInvisible()
        {
            if (animator != null)
            {
                animator.enabled = false;
            }
        }
    }
}

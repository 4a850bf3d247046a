/*
 * Accepts an object tagged "Seal" entering on the grabbable layer. It plays the NPC's ObtainSeal
 * animation, shows this zone's own seal, switches the minecart to its seal animations, completes
 * Seal_Delivered and destroys the delivered object. The achievement is granted one second later.
 * Start restores the shown seal and the minecart mode if the mission was already done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SealZone : MonoBehaviour
{
    [SerializeField] private Animator _npcAnimator;
    [SerializeField] private GameObject _seal;
    [SerializeField] private MinecartMinerAnimations _minecartMinerAnimations;
    [SerializeField] private Achievements _achievement;

    private void Start()
    {
        if(DialogMisionController.Instance.IsMisionCompleted(DialogMision.Seal_Delivered))
        {
            _seal.SetActive(true);
            // Sets the minecart to use its seal animations on later enter and exit triggers.
            _minecartMinerAnimations.Seal = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.layer == LayerUtils.GRABS)
        {
            if(collision.gameObject.tag != "Seal")
            {
                return;
            }

            _npcAnimator.Play("ObtainSeal");

            _seal.SetActive(true);
            _minecartMinerAnimations.Seal = true;
            DialogMisionController.Instance.MisionCompleted(DialogMision.Seal_Delivered);
            // The coroutine runs on this component, so destroying the delivered object next does
            // not stop it.
            StartCoroutine(CallNotificationsWithDelay());
            collision.GetComponent<Grabbable>().ReleaseObjectNoForce();
            Destroy(collision.gameObject);
        }
    }

    private IEnumerator CallNotificationsWithDelay()
    {
        yield return new WaitForSeconds(1f);
        CollectablesManager.Instance.AchievementCompleted(_achievement, true, false);
    }
}

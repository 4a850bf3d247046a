/*
 * Reacts when a grab-layer object tagged Ball enters its trigger. It spawns confetti, marks the
 * ball-delivery dialog mission complete, and reports the configured achievement after a short
 * delay.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Basket : MonoBehaviour
{
    [SerializeField] private Transform _confettiSpawnPoint;
    [SerializeField] private GameObject _confettiParticlePrefab;
    [SerializeField] private Achievements _achievement;

    // When the ball enters, spawn the effects.
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerUtils.GRABS)
        {
            if (collision.tag != "Ball")
            {
                return;
            }
            // Passing the spawn point as parent places the confetti under it in the hierarchy.
            Instantiate(_confettiParticlePrefab, _confettiSpawnPoint);
            StartCoroutine(CallNotificationsWithDelay());
            StaticInstance<DialogMisionController>.Instance.MisionCompleted(DialogMision.Ball_Delivered);
        }
    }

    private IEnumerator CallNotificationsWithDelay()
    {
        // The achievement call runs 0.8 seconds after the mission is marked complete.
        yield return new WaitForSeconds(0.8f);
        StaticInstance<CollectablesManager>.Instance.AchievementCompleted(_achievement, true, false);
    }
}

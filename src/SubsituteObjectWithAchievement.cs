/*
 * Swaps this object for _newGameObject once _requiredAchievement is held. Each time the
 * CollectablesManager reports updated achievements, it checks the achievement and, if held,
 * activates the replacement and deactivates itself. Nothing is checked at Awake, so the swap waits
 * for the next update.
 */
using UnityEngine;

public class SubsituteObjectWithAchievement : MonoBehaviour
{
    [SerializeField] private Achievements _requiredAchievement;
    [SerializeField] private GameObject _newGameObject;

    private void Awake()
    {
        StaticInstance<CollectablesManager>.Instance.OnAchievementsUpdated.AddListener(CheckCondition);
    }

    private void OnDestroy()
    {
        StaticInstance<CollectablesManager>.Instance.OnAchievementsUpdated.RemoveListener(CheckCondition);
    }

    private void CheckCondition()
    {
        if (StaticInstance<CollectablesManager>.Instance.HasAchievement(_requiredAchievement))
        {
            _newGameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}

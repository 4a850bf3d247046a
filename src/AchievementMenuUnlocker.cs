/*
 * Shows one of two serialized objects for a single achievement in a menu. On Awake it asks the
 * CollectablesManager instance whether _achievement is held, then activates the unlocked object or
 * the locked one and deactivates the other.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementMenuUnlocker : MonoBehaviour
{
    [SerializeField] private Achievements _achievement;
    
    [SerializeField] private GameObject _unlockedAchievementGO;
    [SerializeField] private GameObject _lockedAchievementGO;

    private void Awake()
    {
        if (StaticInstance<CollectablesManager>.Instance.HasAchievement(_achievement))
        {
            _unlockedAchievementGO.SetActive(true);
            _lockedAchievementGO.SetActive(false);
        }
        else
        {
            _unlockedAchievementGO.SetActive(false);
            _lockedAchievementGO.SetActive(true);
        }
    }
}

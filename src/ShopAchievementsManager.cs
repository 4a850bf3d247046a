/*
 * Unlocks platform achievements for whichever store ShopSelector reports. UnlockAchievement turns
 * an Achievements value into its string key with GetAchievementKey, then routes that key to the
 * Steam, GOG or Epic unlock method. For Steam the key is set and stats are stored through
 * Steamworks, provided SteamManager is initialized. On a GOG build, Start also launches a
 * coroutine that yields one frame.
 */
using Steamworks;
using UnityEngine;
using System.Collections;

public class ShopAchievementsManager : MonoBehaviour
{
    private void Start()
    {
        if (StaticInstance<ShopSelector>.Instance.CurrentShop == ShopSelector.Shops.GOG)
        {
            StartCoroutine(RequestGOGStatsWithDelay());
        }
    }

    IEnumerator RequestGOGStatsWithDelay()
    {
        yield return null;
    }

    /// <summary>
    /// This will unlock an achievement on the current shop based on the enum given
    /// </summary>
    public void UnlockAchievement(Achievements achievement)
    {
        // Achievements.None and any value without a case both give an empty key.
        string key = GetAchievementKey(achievement);

        // Only Steam, GOG and Epic are matched; any other CurrentShop value unlocks nothing.
        if (StaticInstance<ShopSelector>.Instance.CurrentShop == ShopSelector.Shops.Steam)
        {
            UnlockSteamAchievement(key);
        }
        else if (StaticInstance<ShopSelector>.Instance.CurrentShop == ShopSelector.Shops.GOG)
        {
            UnlockGOGAchievement(key);
        }
        else if (StaticInstance<ShopSelector>.Instance.CurrentShop == ShopSelector.Shops.Epic)
        {
            UnlockEpicAchievement(key);
        }
    }

    /// <summary>
    /// Maps each enum value to the key passed unchanged to the store's unlock call, e.g.
    /// Achievements.Fall100M gives "ouch_achievement".
    /// </summary>
    private string GetAchievementKey(Achievements achievement)
    {
        switch (achievement)
        {
            case Achievements.None:
                return "";
            case Achievements.Mision1:
                return "kobe_achievement";
            case Achievements.Mision2:
                return "lostSouls_achievement";
            case Achievements.Mision3:
                return "muse_achievement";
            case Achievements.Mision4:
                return "reunion_achievement";
            case Achievements.AllMisions:
                return "goodNeightbour_achievements";
            case Achievements.ReachMines:
                return "somethingSmellsFishy_achievement";
            case Achievements.ReachWind:
                return "dontForgetYourJacket_achievement";
            case Achievements.ReachLastZone:
                return "everything_achievement";
            case Achievements.Fall100M:
                return "ouch_achievement";
            case Achievements.TalkAllNPC:
                return "extrovert_achievement";
            case Achievements.CollectAllPhtos:
                return "memories_achievement";
            case Achievements.CompleteManual:
                return "graduation_achievement";
            case Achievements.FinishSingle:
                return "bff_achievement";
            case Achievements.FinishMulty:
                return "weDidIt_achievement";
            case Achievements.Complete100:
                return "emperorPenguins_achievement";
            case Achievements.PlayRPS:
                return "procastination_achievement";
            case Achievements.RunOutStamina:
                return "iCantHoldLonger_achievement";
            case Achievements.NoFall100:
                return "computerPrecision_achievement";
            case Achievements.CompleteGame2H:
                return "whatApair_achievement";
            case Achievements.Ball5Times:
                return "jugglers_achievement";
            case Achievements.AllMoles:
                return "allMoles_achievement";
            case Achievements.Speedrun2:
                return "speedrun2_achievement";
            case Achievements.AllPlatinum:
                return "allPlatinum_achievement";
            case Achievements.AllMusic:
                return "allMusic_achievement";
            case Achievements.AllTrials:
                return "allTrials_achievement";
            case Achievements.AllSkinsSingle:
                return "allSkinsSingle_achievement";
            default:
                return "";
        }
    }

    /// <summary>
    /// This will unlock a gog achievement based on the given key
    /// </summary>
    private void UnlockGOGAchievement(string achievementKey)
    {

    }

    /// <summary>
    /// This function will unlock a steam achievement based on the given key
    /// </summary>
    private void UnlockSteamAchievement(string achievementKey)
    {

        // The call is skipped while Steam is not initialized and is not retried later.
        // SetAchievement changes the local stats state; StoreStats then sends it to Steam.
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(achievementKey);
            SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// That function will unclock an epic achievement based on the given key
    /// </summary>
    private void UnlockEpicAchievement(string achievementKey)
    {

    }
}

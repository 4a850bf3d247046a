/*
 * Keeps the player's collected photos, skins, manual pages, music and achievements as flag enums,
 * plus a platinum time-trial count, and moves them to and from SaveSystem under fixed string keys.
 * Awake ties save, load and client-load to SaveSystem events, so persistence runs when SaveSystem
 * raises them, not when this object asks. Unlock methods share one pattern: return if the flag is
 * already held, optionally show a notification, OR in the flag, then cascade into
 * AchievementCompleted for completion rewards. AchievementCompleted in turn unlocks mapped skins,
 * may grant Complete100 recursively and forwards to the shop manager. ClientLoad methods overwrite
 * whole sets with values sent to an online client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired.UI.ControlMapper;
using AlleNex.Utilities;
using BF.Multiplayer;
using UnityEngine.Events;
using Steamworks;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using BF.PHZ.Maps;
using Unity.Netcode;

/// <summary>
/// Reached through Singleton&lt;CollectablesManager&gt;.Instance; all state lives in this single
/// component.
/// </summary>
public class CollectablesManager : Singleton<CollectablesManager>
{
    /// <summary>
    /// Raised after a load, after each newly set achievement and after a client receives
    /// achievements; listeners should re-read CollectedAchievements.
    /// </summary>
    [HideInInspector] public UnityEvent OnAchievementsUpdated = new UnityEvent();
    /// <summary>
    /// The ClientLoad methods raise these three events only after overwriting their collection from
    /// network data.
    /// </summary>
    [HideInInspector] public UnityEvent OnClientSkinsLoaded = new UnityEvent();
    [HideInInspector] public UnityEvent OnClientPhotosLoaded = new UnityEvent();
    [HideInInspector] public UnityEvent OnClientManualPagesLoaded = new UnityEvent();
    public int TimeTrialsPlatinumObtained
    {
        get => _timeTrialsPlatinumObtained;
        set => _timeTrialsPlatinumObtained = value;
    }

    [SerializeField] private PhotosToCollect _photosCollected;
    [SerializeField] private Achievements _achievementsCompleted;
    /// <summary>
    /// Plain int read only from the "SkinsCollected" key; it is never saved and matters only to
    /// CheckNewSkinsSystem, which splits its bits into the two skin flag sets.
    /// </summary>
    [SerializeField] private int _skinsCollected;
    [SerializeField] private Skins _multiSkinsCollected;
    [SerializeField] private SingleSkins _singleSkinsCollected;
    [SerializeField] private ManualPages _manualPages;
    [SerializeField] private Music _musicUnlocked;
    /// <summary>
    /// Compared with _maxTimeTrials during a load to grant AllPlatinum.
    /// </summary>
    [SerializeField] private int _timeTrialsPlatinumObtained;

    [Header("Notifications")]
    [Space(10)]
    [SerializeField] private NotificationData _photoNotificationData;
    [SerializeField] private NotificationData _manualNotificationData;
    [SerializeField] private NotificationData _newTimeTrialNotificationData;

    /// <summary>
    /// Looked up with Find by skin, page, achievement or music value each time a notification is
    /// shown.
    /// </summary>
    [SerializeField] public List<ManualNotification> _manualPagesNotifications;
    [SerializeField] public List<AchievementNotification> _achievementsNotifications;
    [SerializeField] public List<SkinNotification> _skinsNotifications;
    [SerializeField] public List<SingleSkinNotification> _singleNotifications;
    [SerializeField] public List<MusicNotification> _musicNotifications;

    [SerializeField] private ShopAchievementsManager _shopAchievementsManager;

    /// <summary>
    /// Reset in Awake; ShowNewTimeTrialNotification clears the first flag, while the other two are
    /// only set and read outside the code here.
    /// </summary>
    [HideInInspector] public bool _showNewTimeTrialNotification;
    [HideInInspector] public bool _showNewAllTimeTrialsAchievement;
    [HideInInspector] public bool _showNewAllPlatinumAchievement;
    /// <summary>
    /// Used both as the AllPlatinum threshold and to build the save key of the last time trial,
    /// e.g. 10 gives "TimeTrial10_Time".
    /// </summary>
    [SerializeField] public int _maxTimeTrials;

    /// <summary>
    /// The side that did not change is passed as None: multiplayer unlocks send (skin,
    /// SingleSkins.None), single-player unlocks send (Skins.None, skin).
    /// </summary>
    public UnityEvent<Skins, SingleSkins> OnSkinUncloked;

    /// <summary>
    /// Set through LockAchievements; while true, AchievementCompleted returns at once, so no
    /// achievements, their skins or their shop unlocks are granted.
    /// </summary>
    private bool _achievementsLocked;

    protected override void Awake()
    {
        // Listeners are added before base.Awake, and OnDestroy removes the same three delegates.
        SaveSystem.OnLoad.AddListener(LoadCollectables);
        SaveSystem.OnSave.AddListener(SaveCollectables);
        SaveSystem.OnLoadClient.AddListener(LoadClientColectables);
        base.Awake();

        _showNewTimeTrialNotification = false;
        _showNewAllTimeTrialsAchievement = false;
        _showNewAllPlatinumAchievement = false;
    }

    public void SaveCollectables()
    {
        SaveSystem.SaveData<PhotosToCollect>("PhotosCollected", _photosCollected);
        SaveSystem.SaveData<Achievements>("AchievementsCompleted", _achievementsCompleted);
        SaveSystem.SaveData<Skins>("MultiSkinsCollected", _multiSkinsCollected);
        SaveSystem.SaveData<SingleSkins>("SingleSkinsCollected", _singleSkinsCollected);
        SaveSystem.SaveData<ManualPages>("ManualPagesCollected", _manualPages);
        SaveSystem.SaveData<Music>("MusicUnlocked", _musicUnlocked);
        SaveSystem.SaveData<int>("TimeTrialsPlatinumObtained", _timeTrialsPlatinumObtained);
    }

    public void LoadCollectables()
    {
        // With no save file for the selected slot, every set goes to its new-game defaults:
        // SuperHero is the only skin and Base plus Random the only music.
        if (!SaveSystem.FileExist(GameManager.Instance.SaveFileSelected))
        {
            _photosCollected = PhotosToCollect.None;
            _multiSkinsCollected = Skins.None;
            _multiSkinsCollected |= Skins.SuperHero;
            _singleSkinsCollected = SingleSkins.None;
            _achievementsCompleted = Achievements.None;
            _manualPages = ManualPages.None;
            _musicUnlocked = Music.Base | Music.Random;
            _timeTrialsPlatinumObtained = 0;
        }
        else
        {
            // Each key is read only if present, so a missing key leaves that field's current
            // in-memory value in place.
            if (SaveSystem.KeyExist("PhotosCollected"))
            {
                _photosCollected = SaveSystem.LoadData<PhotosToCollect>("PhotosCollected");
            }
            if (SaveSystem.KeyExist("SkinsCollected"))
            {
                _skinsCollected = (int)SaveSystem.LoadData<Skins>("SkinsCollected");
            }
            if (SaveSystem.KeyExist("MultiSkinsCollected"))
            {
                _multiSkinsCollected = SaveSystem.LoadData<Skins>("MultiSkinsCollected");
            }
            if (SaveSystem.KeyExist("SingleSkinsCollected"))
            {
                _singleSkinsCollected = SaveSystem.LoadData<SingleSkins>("SingleSkinsCollected");
            }
            if (SaveSystem.KeyExist("AchievementsCompleted"))
            {
                _achievementsCompleted = SaveSystem.LoadData<Achievements>("AchievementsCompleted");
            }
            if (SaveSystem.KeyExist("ManualPagesCollected"))
            {
                _manualPages = SaveSystem.LoadData<ManualPages>("ManualPagesCollected");
            }
            if (SaveSystem.KeyExist("MusicUnlocked"))
            {
                _musicUnlocked = SaveSystem.LoadData<Music>("MusicUnlocked");
            }
            // Coming back from a time trial keeps the in-memory platinum count instead of
            // re-reading the saved one.
            if (SaveSystem.KeyExist("TimeTrialsPlatinumObtained") && GameManager.Instance.PrevState != GameStates.TimeTrial)
            {
                _timeTrialsPlatinumObtained = SaveSystem.LoadData<int>("TimeTrialsPlatinumObtained");
            }

            OnAchievementsUpdated.Invoke();

            // Achievements earned elsewhere are granted after the load, but only when returning
            // from character select and without notifications.
            if(GameManager.Instance.PrevState == GameStates.CharacterSelect)
            {
                if (HasAchievement(Achievements.FinishMulty) && !HasMultiplayerSkin(Skins.Nuclear))
                {
                    UnlockMultiplayerSkin(Skins.Nuclear, false);
                }

                // AllTrials follows from a saved time for the last trial, index _maxTimeTrials.
                if(!HasAchievement(Achievements.AllTrials) && SaveSystem.KeyExist("TimeTrial" + _maxTimeTrials.ToString() + "_Time"))
                {
                    AchievementCompleted(Achievements.AllTrials, true, false);
                }

                if (!HasAchievement(Achievements.AllPlatinum) && _timeTrialsPlatinumObtained >= _maxTimeTrials)
                {
                    AchievementCompleted(Achievements.AllPlatinum, true, false);
                }
            }

            // Base and Random music are re-added silently in case the saved Music value lacks
            // them.
            UnlockMusic(Music.Base, false);
            UnlockMusic(Music.Random, false);
            // Runs last so that it sees the loaded flag sets and only seeds sets that are still
            // empty.
            CheckNewSkinsSystem();
        }
    }

    void LoadClientColectables()
    {
        // Only an online client that is not the host asks the server for collectables; the host
        // and offline play use local saves.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
        {
            NetworkSingleton<PlayerManager>.Instance.LoadClientCollectablesServerRPC();
        }
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad?.RemoveListener(LoadCollectables);
        SaveSystem.OnSave?.RemoveListener(SaveCollectables);
        SaveSystem.OnLoadClient?.RemoveListener(LoadClientColectables);
    }

    public void ShowNewTimeTrialNotification()
    {
        // The flag is cleared before the notification is queued, so each pending notice is shown
        // once.
        _showNewTimeTrialNotification = false;
        NotificationManager.Instance.ShowNotification(_newTimeTrialNotificationData);
    }

    /// <summary>
    /// Resets only memory to the new-game defaults; no event is raised, nothing is saved and
    /// _skinsCollected is left as is.
    /// </summary>
    public void RemoveAllProgress()
    {
        _photosCollected = PhotosToCollect.None;
        _multiSkinsCollected = Skins.None;
        _multiSkinsCollected |= Skins.SuperHero;
        _singleSkinsCollected = SingleSkins.None;
        _achievementsCompleted = Achievements.None;
        _manualPages = ManualPages.None;
        _musicUnlocked = Music.Base | Music.Random;
        _timeTrialsPlatinumObtained = 0;
    }

    public void PhotoCollected(PhotosToCollect collected)
    {
        if (HasPhoto(collected)) return;
        // The notification is shown before the flag is set, and only for a photo not already held.
        NotificationManager.Instance.ShowNotification(_photoNotificationData);
        _photosCollected |= collected;

        if (HasAllPhotos())
        {
            AchievementCompleted(Achievements.CollectAllPhtos);
            DialogMisionController.Instance.MisionCompleted(DialogMision.Completed_Album);
        }
    }
    public bool HasPhoto(PhotosToCollect collected)
    {
        return _photosCollected.HasFlag(collected);
    }

    private bool HasAllPhotos()
    {
        // Exact equality with the twelve photos, so any extra bit in the stored value makes this
        // false.
        return _photosCollected == (PhotosToCollect.Photo1 | PhotosToCollect.Photo2 | PhotosToCollect.Photo3 | PhotosToCollect.Photo4 | PhotosToCollect.Photo5 | PhotosToCollect.Photo6 | PhotosToCollect.Photo7 | PhotosToCollect.Photo8 | PhotosToCollect.Photo9 | PhotosToCollect.Photo10 | PhotosToCollect.Photo11 | PhotosToCollect.Photo12);
    }

    public void ClientLoadPhotos(PhotosToCollect photos)
    {
        _photosCollected = photos;
        OnClientPhotosLoaded?.Invoke();
    }
    public PhotosToCollect CollectedPhotos()
    {
        return _photosCollected;
    }

    private void CheckNewSkinsSystem()
    {
        // Zero means no "SkinsCollected" value was loaded, so nothing is converted.
        if (_skinsCollected == 0)
        {
            return;
        }

        if ((int)_multiSkinsCollected == 0)
        {
            // Bits 0 to 11 of _skinsCollected seed the multiplayer skins, bits 12 to 16 the
            // single-player skins, each only if that set is zero.
            _multiSkinsCollected = (Skins)((int)_multiSkinsCollected | GetEnumFromInt(0, 11, _skinsCollected));
        }
        if ((int)_singleSkinsCollected == 0)
        {
            _singleSkinsCollected = (SingleSkins)((int)_singleSkinsCollected | GetEnumFromInt(12, 16, _skinsCollected));
        }
    }
    private int GetEnumFromInt(int rangeMin, int rangeMax, int value)
    {
        // Finds the highest set bit of value within [rangeMin, rangeMax], relative to rangeMin,
        // and returns a mask of every bit below it. Example: rangeMin 12 and bit 14 as the highest
        // set bit in range gives skin = 1 << 2 = 4 and a return of 3. No bit in range returns 0.
        BitArray bits = new BitArray(new int[] { value });
        int skin = 0;
        for (int i = rangeMin; i <= rangeMax; i++)
        {
            if (bits[i])
            {
                skin = 1 << (i - rangeMin);
            }
        }

        if (skin != 0)
        {
            return skin - 1;
        }

        return skin;
    }

    public void UnlockMultiplayerSkin(Skins skin, bool notification = true)
    {
        if (HasMultiplayerSkin(skin)) return;
        if (notification)
        {
            // The notification entry is found by matching skin value in _skinsNotifications.
            NotificationManager.Instance.ShowNotification(_skinsNotifications.Find(n => n.Skin == skin).Data);
        }
        _multiSkinsCollected |= skin;
        OnSkinUncloked?.Invoke(skin, SingleSkins.None);
    }
    public void UnlockSingleSkins(SingleSkins skin, bool notification = true)
    {
        if (HasSinglePlayerSkin(skin)) return;

        if (notification)
        {
            NotificationManager.Instance.ShowNotification(_singleNotifications.Find(n => n.Skin == skin).Data);
        }

        _singleSkinsCollected |= skin;

        // HasAllFlags is checked after each new single skin; reaching it grants AllSkinsSingle
        // with a notification.
        if (_singleSkinsCollected.HasAllFlags())
        {
            AchievementCompleted(Achievements.AllSkinsSingle);
        }

        OnSkinUncloked?.Invoke(Skins.None, skin);
    }
    public bool HasMultiplayerSkin(Skins skin)
    {
        return _multiSkinsCollected.HasFlag(skin);
    }
    public bool HasSinglePlayerSkin(SingleSkins skin)
    {
        return _singleSkinsCollected.HasFlag(skin);
    }

    public void ClientLoadSkins(Skins skins)
    {
        _multiSkinsCollected = skins;
        OnClientSkinsLoaded?.Invoke();
    }

    public Skins CollectedSkins()
    {
        return _multiSkinsCollected;
    }

    public void UnlockManualPage(ManualPages page)
    {
        if(HasManualPage(page)) return;

        // The first page collected also shows the general manual notification before the page's
        // own one.
        if (_manualPages == ManualPages.None)
        {
            NotificationManager.Instance.ShowNotification(_manualNotificationData);
        }
        NotificationManager.Instance.ShowNotification(_manualPagesNotifications.Find(n => n.ManualPage == page).Data);
        _manualPages |= page;

        if (HasCompletedManual()) 
        { 
            // Granted with a notification and never re-granted.
            AchievementCompleted(Achievements.CompleteManual, true, false);
        }
        
    }
    public bool HasManualPage(ManualPages page)
    {
        return _manualPages.HasFlag(page);
    }

    public bool HasManual()
    {
        return _manualPages != ManualPages.None;
    }

    public bool HasCompletedManual()
    {
        return _manualPages == (ManualPages.Swing | ManualPages.Grab | ManualPages.Mines | ManualPages.Ice | ManualPages.Wind | ManualPages.Assist | ManualPages.Emotes);
    }

    public void ClientLoadManualPages(ManualPages pages)
    {
        _manualPages = pages;
        OnClientManualPagesLoaded?.Invoke();
    }

    public ManualPages CollectedManualPages()
    {
        return _manualPages;
    }

    public void CheckForAllAchievements()
    {
        // Unlike the check inside AchievementCompleted, this one also passes AllMoles, Speedrun2,
        // AllPlatinum, AllMusic, AllTrials and AllSkinsSingle to HasAllFlagsExcept.
        if (_achievementsCompleted.HasAllFlagsExcept(Achievements.Complete100, Achievements.AllMoles | Achievements.Speedrun2 | Achievements.AllPlatinum | Achievements.AllMusic | Achievements.AllTrials | Achievements.AllSkinsSingle))
        {
            AchievementCompleted(Achievements.Complete100);
        }
    }

    public void AchievementCompleted(Achievements achievement, bool notification = true, bool unlockAgain = false)
    {
        // Checked before anything else, so a locked state also blocks recursive grants such as
        // AllMisions and Complete100.
        if (_achievementsLocked)
        {
            return;
        }

        // unlockAgain lets a held achievement run through again, re-showing its notification if
        // asked and re-sending it to the shop manager.
        if (HasAchievement(achievement) && !unlockAgain)
        {
            return;
        }

        if (notification)
        {
            NotificationManager.Instance.ShowNotification(_achievementsNotifications.Find(n => n.Achievement == achievement).Data);
        }
        _achievementsCompleted |= achievement;
        OnAchievementsUpdated.Invoke();

        // Only the four mission achievements can lead to AllMisions.
        if(achievement == Achievements.Mision1 || achievement == Achievements.Mision2 || achievement == Achievements.Mision3 || achievement == Achievements.Mision4)
        {
            CheckMisionAchievement();
        }

        // Resolves to the private Achievements overload, which maps the achievement to its reward
        // skin.
        UnlockMultiplayerSkin(achievement, notification);

        // The recursion ends because the inner call for Complete100 finds it already held and
        // returns, since it passes unlockAgain as false. The shop manager therefore gets
        // Complete100 before the achievement that triggered it.
        if (_achievementsCompleted.HasAllFlagsExcept(Achievements.Complete100))
        {
            AchievementCompleted(Achievements.Complete100);
        }
       
        _shopAchievementsManager.UnlockAchievement(achievement);
    }

    /// <summary>
    /// Shows the achievement's notification and, if it has a reward skin, the skin's notification
    /// too, without changing any state.
    /// </summary>
    public void ShowAchievementNotification(Achievements achievement)
    {
        NotificationManager.Instance.ShowNotification(_achievementsNotifications.Find(n => n.Achievement == achievement).Data);
        Skins skin = GetAchievementSkin(achievement);
        if (skin != Skins.None)
        {
            NotificationManager.Instance.ShowNotification(_skinsNotifications.Find(n => n.Skin == skin).Data);
        }
    }

    /// <summary>
    /// Same mapping as the private UnlockMultiplayerSkin overload, except that FinishMulty's silent
    /// Nuclear skin is not reported here.
    /// </summary>
    private Skins GetAchievementSkin(Achievements achievement)
    {
        switch (achievement)
        {
            case Achievements.Mision1:
                return Skins.Bread;
            case Achievements.Mision2:
                return Skins.Fish;
            case Achievements.Mision3:
                return Skins.Box;
            case Achievements.Mision4:
                return Skins.Skeleton;
            case Achievements.Fall100M:
                return Skins.Inverted;
            case Achievements.CollectAllPhtos:
                return Skins.Fruit;
            case Achievements.FinishMulty:
                return Skins.Robot;
            case Achievements.RunOutStamina:
                return Skins.Pot;
            case Achievements.NoFall100:
                return Skins.Knight;
            case Achievements.Ball5Times:
                return Skins.Animals;

        }
        return Skins.None;
    }

    private void UnlockMultiplayerSkin(Achievements achievement, bool notification = true)
    {
        switch (achievement)
        {
            case Achievements.Mision1:
                UnlockMultiplayerSkin(Skins.Bread, notification);
                break;
            case Achievements.Mision2:
                UnlockMultiplayerSkin(Skins.Fish, notification);
                break;
            case Achievements.Mision3:
                UnlockMultiplayerSkin(Skins.Box, notification);
                break;
            case Achievements.Mision4:
                UnlockMultiplayerSkin(Skins.Skeleton, notification);
                break;
            case Achievements.Fall100M:
                UnlockMultiplayerSkin(Skins.Inverted, notification);
                break;
            case Achievements.CollectAllPhtos:
                UnlockMultiplayerSkin(Skins.Fruit, notification);
                break;
            case Achievements.FinishMulty:
                UnlockMultiplayerSkin(Skins.Robot, notification);
                // FinishMulty is the only achievement giving two skins; the second is always added
                // without a notification.
                UnlockMultiplayerSkin(Skins.Nuclear, false);
                break;
            case Achievements.RunOutStamina:
                UnlockMultiplayerSkin(Skins.Pot, notification);
                break;
            case Achievements.NoFall100:
                UnlockMultiplayerSkin(Skins.Knight, notification);
                break;
            case Achievements.Ball5Times:
                UnlockMultiplayerSkin(Skins.Animals, notification);
                break;
        }
    }

    private void CheckMisionAchievement()
    {
        if (HasAchievement(Achievements.AllMisions))
        {
            return;
        }

        // HasFlag with the combined mask is true only when all four mission bits are set.
        Achievements value = Achievements.Mision1 | Achievements.Mision2 | Achievements.Mision3 | Achievements.Mision4;
        if (HasAchievement(value))
        {
            AchievementCompleted(Achievements.AllMisions, true, false);
        }
    }

    public bool HasAchievement(Achievements achievement)
    {
        // For a combined value, HasFlag needs every bit in it.
        return _achievementsCompleted.HasFlag(achievement);
    }

    public void ClientLoadAchievements(Achievements achievements)
    {
        // Replaces the whole set with no cascade, so no skins or shop unlocks follow.
        _achievementsCompleted = achievements;
        OnAchievementsUpdated.Invoke();
    }

    public Achievements CollectedAchievements()
    {
        return _achievementsCompleted;
    }

    internal void UnlockEverything()
    {
        // Sets flags directly without notifications, events, skins or shop unlocks; music and
        // single skins are untouched.
        _manualPages |= ManualPages.Swing | ManualPages.Grab | ManualPages.Mines | ManualPages.Ice | ManualPages.Wind | ManualPages.Assist | ManualPages.Emotes;
        _photosCollected |= PhotosToCollect.Photo1 | PhotosToCollect.Photo2 | PhotosToCollect.Photo3 | PhotosToCollect.Photo4 | PhotosToCollect.Photo5 | PhotosToCollect.Photo6 | PhotosToCollect.Photo7 | PhotosToCollect.Photo8 | PhotosToCollect.Photo9 | PhotosToCollect.Photo10 | PhotosToCollect.Photo11 | PhotosToCollect.Photo12;
        _achievementsCompleted |= Achievements.Mision1 | Achievements.Mision2 | Achievements.Mision3 | Achievements.Mision4 | Achievements.AllMisions | Achievements.ReachMines | Achievements.ReachWind | Achievements.ReachLastZone | Achievements.Fall100M | Achievements.TalkAllNPC | Achievements.CollectAllPhtos | Achievements.CompleteManual | Achievements.FinishSingle | Achievements.FinishMulty | Achievements.Complete100 | Achievements.PlayRPS | Achievements.RunOutStamina | Achievements.NoFall100 | Achievements.CompleteGame2H | Achievements.Ball5Times;
    }

    public void UnlockMusic(Music music, bool notification = true)
    {
        if (HasMusic(music)) 
        {
            return;
        }

        if (notification)
        {
            NotificationManager.Instance.ShowNotification(_musicNotifications.Find(n => n.Music == music).Data);
        }
        _musicUnlocked |= music;

        // AllMusic is checked only when new music is added, so a fully unlocked Music value from a
        // load does not grant it.
        if (_musicUnlocked.HasAllFlags())
        {
            AchievementCompleted(Achievements.AllMusic);
        }
    }
    public bool HasMusic(Music music)
    {
        return _musicUnlocked.HasFlag(music);
    }

    public void ShowMusicNotification(Music music)
    {
        NotificationManager.Instance.ShowNotification(_musicNotifications.Find(n => n.Music == music).Data);
    }

    public Music CollectedMusic()
    {
        return _musicUnlocked;
    }

    public void ClientLoadMusic(Music music)
    {
        // Unlike the other ClientLoad methods, this one raises no event.
        _musicUnlocked = music;
    }

    public void LockAchievements(bool value)
    {
        _achievementsLocked = value;
    }

    public void UnlockAllCurrentAchievements()
    {
        // Enum.GetValues lists every value defined in Achievements, and each one held is re-run
        // with unlockAgain so its skins and shop unlock are applied again, silently.
        foreach (Enum achievement in Enum.GetValues(_achievementsCompleted.GetType()))
        {
			Achievements converted = (Achievements)(object)achievement;
			if (_achievementsCompleted.HasFlag(converted))
            {
                AchievementCompleted(converted, false, true);
			}
        }

		// AllSkinsSingle is also re-run when every single-player skin is held.
		if (_singleSkinsCollected.HasAllFlags())
		{
			AchievementCompleted(Achievements.AllSkinsSingle, false, true);
		}
	}
}

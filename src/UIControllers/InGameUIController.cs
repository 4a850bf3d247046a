using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace UIControllers
{
    /// <summary>
    /// Gameplay screen controller. Host or single player decides in Awake whether a cinematic plays
    /// or input starts at once. An online client follows the host's choice in Start. It also writes
    /// the per-mode save markers and shows completion notifications.
    /// </summary>
    public class InGameUIController : UIController
    {
        [SerializeField] UnityEngine.Playables.PlayableDirector _initialTimeline;
        [SerializeField] UnityEngine.Playables.PlayableDirector _loopTimeline;
        [SerializeField] UnityEngine.Playables.PlayableDirector _dlcTimeline;
        [SerializeField] UnityEngine.Playables.PlayableDirector _dlcEntranceTimeline;
        [SerializeField] int _gameMode;
        [SerializeField] GameObject _blackFade;

        public Transform[] NPCs;
        public NotificationData[] NotificationDatas;

        public WindController WindController;

        public override void Awake()
        {
            base.Awake();
            // WaitForSeconds below uses scaled time, so the scale is forced back to 1 in case the
            // previous screen left it at 0.
            Time.timeScale = 1f;
            StaticInstance<CollectablesManager>.Instance.LockAchievements(false);

            // Only the host or a single player runs the game setup below
            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            {
                // Online clients stop here. They play their cinematic in Start, based on
                // HasToPlayInitialTimeline, which the host writes further down.
                return;
            }

            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
            {
                 NetworkSingleton<PlayerManager>.Instance.LoadClientGameJustCompletedServerRPC();
                 NetworkSingleton<PlayerManager>.Instance.LoadClientDLCTimeLineShownServerRPC();
            }


            bool PlaySecuence = true; // Determines if the initial intro cinematic plays
            // Damping is zeroed so the camera does not ease while the scene and any loaded save
            // are set up. RestoreDampingWithDelay puts it back at the end of the frame.
            StaticInstance<CameraController>.Instance?.SetDamping(Vector2.zero);

            // --- Load/Restore Game State ---
            if (SaveSystem.FileExist(StaticInstance<GameManager>.Instance.SaveFileSelected))
            {
                if (_gameMode==GameModes.Cooperative) // Multiplayer mode
                {
                    // Check if it's a resumed multiplayer game
                    if (SaveSystem.KeyExist("Multiplayer_Saved"))
                    {
                        // Start writes this marker on every entry, so only the first entry with
                        // this save file plays the intro. Later entries load the save instead.
                        PlaySecuence = false;
                        SaveSystem.LoadGame();
                    }
                    else if (StaticInstance<GameManager>.Instance.SpeedRunMode)
                    {
                         StaticInstance<Timer>.Instance.LoadTimers();
                    }
                }
                if (_gameMode==1) // Single Player mode
                {
                    // Check if it's a resumed single player game
                    if (SaveSystem.KeyExist("SinglePlayer_Saved"))
                    {
                        PlaySecuence = false;
                        SaveSystem.LoadGame();
                    }
                    else if (StaticInstance<GameManager>.Instance.SpeedRunMode)
                    {
                        StaticInstance<Timer>.Instance.LoadTimers();
                    }
                }
            }
            // --- End Load/Restore Game State ---


            // --- Check Post-Game Completion State ---
            if (StaticInstance<GameManager>.Instance.GameJustCompleted)
            {
                PlaySecuence = true; // Force the loop timeline to play
            }
            // --- End Post-Game Completion State ---


            // --- Play Timeline or Enable Input ---
            if (PlaySecuence)
            {
                if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    // Set before the branch below, which clears it again when there is no initial
                    // timeline to play.
                    NetworkSingleton<PlayerManager>.Instance.HasToPlayInitialTimeline.Value = true;
                }
                // Both characters' input and audio, and pausing, stay off while a cinematic runs.
                // EnablePlayerInputs turns all of them back on.
                Bread.Instance.DisableInput(); Bread.Instance.MuteAudio(true);
                Fred.Instance.DisableInput(); Fred.Instance.MuteAudio(true);
                StaticInstance<Pause>.Instance.SetEnablePause(false);

                if (StaticInstance<GameManager>.Instance.GameJustCompleted)
                {
                    _loopTimeline.Play();
                    StaticInstance<GameManager>.Instance.GameJustCompleted = false; // Consume the flag
                }
                else if (_initialTimeline == null)
                {
                    if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                    {
                        NetworkSingleton<PlayerManager>.Instance.HasToPlayInitialTimeline.Value = false;
                    }
                    EnablePlayerInputs(); // Enable input directly when there is no initial timeline
                }
                else
                {
                    _initialTimeline.Play();
                }
            }
            else // PlaySecuence is false
            {
                if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    NetworkSingleton<PlayerManager>.Instance.HasToPlayInitialTimeline.Value = false;
                }
                 EnablePlayerInputs(); // Enable input directly if skipping initial intro
            }
            // --- End Play Timeline or Enable Input ---

            StartCoroutine(RestoreDampingWithDelay());
        }

        /// <summary>
        /// Waits until the end of the current frame, after Awake's setup has run, before restoring
        /// camera damping.
        /// </summary>
        IEnumerator RestoreDampingWithDelay()
        {
            yield return new WaitForEndOfFrame();
            StaticInstance<CameraController>.Instance?.RestoreDamping();
        }

        /// <summary>
        /// Reverses the disabling done before cinematics. Timers start only here, so time before
        /// this call is not counted.
        /// </summary>
        public void EnablePlayerInputs()
        {
            Bread.Instance.EnableInput(); Bread.Instance.MuteAudio(false);
            Fred.Instance.EnableInput(); Fred.Instance.MuteAudio(false);
            StaticInstance<Pause>.Instance.SetEnablePause(true);
            StaticInstance<Timer>.Instance.StartTimers();
        }

        public override void Start()
        {
            base.Start();

            // Same host-or-offline rule as Awake, so only one peer processes achievements.
            if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
            {
                StaticInstance<CollectablesManager>.Instance.UnlockAllCurrentAchievements();
                StaticInstance<CollectablesManager>.Instance.CheckForAllAchievements();
            }

            // The black fade is removed one frame later, so the first frame is drawn covered.
            StartCoroutine(DestroyBlackFadeWithDelay());

            if (_gameMode == GameModes.Cooperative) // Multiplayer mode setup
            {
                // Awake reads this marker on the next load of this mode to resume instead of
                // playing the intro.
                if (!SaveSystem.KeyExist("Multiplayer_Saved"))
                {
                    SaveSystem.SaveData("Multiplayer_Saved", true);
                }

                if (StaticInstance<GameManager>.Instance.BellHouseJustCompleted && _dlcEntranceTimeline != null)
                {
                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();
                    StaticInstance<Pause>.Instance.SetEnablePause(false);
                    _dlcEntranceTimeline.Play();
                    // Cleared right after the entrance cinematic starts, so it plays once per
                    // completion.
                    StaticInstance<GameManager>.Instance.BellHouseJustCompleted = false; // Consume the flag
                }

                // Coming back from a time trial in multiplayer shows pending notifications
                // straight away.
                if (StaticInstance<GameManager>.Instance.PrevState==GameStates.TimeTrial)
                {
                    ShowNotifications();
                }
            }

             if (_gameMode == 1) // Single Player setup
            {
                if (!SaveSystem.KeyExist("SinglePlayer_Saved"))
                {
                    SaveSystem.SaveData("SinglePlayer_Saved", true);
                }
            }

            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            {
                // Online client follows the host's timeline state and loads the client game
                if (NetworkSingleton<PlayerManager>.Instance.HasToPlayInitialTimeline.Value
                   && StaticInstance<GameManager>.Instance.PrevState!=GameStates.PauseTimeTrial && StaticInstance<GameManager>.Instance.PrevState!=GameStates.TimeTrial)
                {
                    // The client copies the host's choice, except when returning from a time trial
                    // or its pause, where no cinematic plays.
                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();
                    StaticInstance<Pause>.Instance.SetEnablePause(false);
                    if(!StaticInstance<GameManager>.Instance.GameJustCompleted)
                    {
                        _initialTimeline.Play();
                    }
                    else
                    {
                        _loopTimeline.Play();
                    }
                }
                // Clients load their state and return before SaveGame, so only the host or a
                // single player writes the save.
                SaveSystem.LoadClientGame();
                return;
            }

            // Host/Single Player saves game state
            SaveSystem.SaveGame();
        }

        IEnumerator DestroyBlackFadeWithDelay()
        {
            yield return new WaitForEndOfFrame();
            // Unity's null check also covers a fade object that was never assigned or is already
            // destroyed.
            if(_blackFade!=null)
            {
                Destroy(_blackFade);
            }
        }

        // Plays the initial timeline and disables input
        public void PlayInitialCinematic() 
        { 
            Bread.Instance.DisableInput(); 
            Fred.Instance.DisableInput(); 
            StaticInstance<Pause>.Instance.SetEnablePause(false); 
            _initialTimeline.Play(); 
        }

        // Plays the DLC timeline and disables input, or shows the popup
        public void EndLoopTimeline()
        {
            StaticInstance<GameManager>.Instance.GameJustCompleted = false; // Consume flag

            // With no DLC timeline, or once it has been seen, the popup and notifications show
            // now. Otherwise they wait until the DLC timeline ends.
            if (_dlcTimeline==null || StaticInstance<GameManager>.Instance.DLCTimeLineShown)
            {
                StaticInstance<Timer>.Instance.ShowSpeedrunModePopUp();
                ShowNotifications();

            }
            else
            {
                Bread.Instance.DisableInput();
                Fred.Instance.DisableInput();
                StaticInstance<Pause>.Instance.SetEnablePause(false);
                _dlcTimeline.Play();
                StartCoroutine(WaitDLCTimeline());
            }
        }

        IEnumerator WaitDLCTimeline()
        {
            // Waits for the timeline's length in scaled time. A duration of 0 resumes next frame.
            // The flag is set only after the wait, so leaving early lets the DLC timeline play
            // again.
            yield return new WaitForSeconds((float)_dlcTimeline.duration);
            StaticInstance<GameManager>.Instance.DLCTimeLineShown = true;
            StaticInstance<Timer>.Instance.ShowSpeedrunModePopUp();
            ShowNotifications();
        }

        // Shows the time trial popup after a delay
        public void ShowTimeTrialPopUp()
        {
            StartCoroutine(OpenPopUpWithDelay());
        }

        IEnumerator OpenPopUpWithDelay()
        {
            // Scaled-time delay, so it never ends while timeScale is 0.
            yield return new WaitForSeconds(0.5f);

            // Only Host or Single Player opens the popup and disables input
            if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
            {
                StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.TimeTrialsPopup); // FSM event
                Bread.Instance.DisableInput();
                Fred.Instance.DisableInput();
            }
             // Pause is disabled on every peer, including online clients that do not open the
             // popup.
             StaticInstance<Pause>.Instance.SetEnablePause(false);
        }

        // Reads flags and displays UI notifications
        void ShowNotifications()
        {
            // Each completion flag is cleared after use, so it shows once.
            if (StaticInstance<GameManager>.Instance.GameMode==GameModes.Cooperative && StaticInstance<GameManager>.Instance.MultiPlayerCompleted)
            {
                StaticInstance<CollectablesManager>.Instance.ShowAchievementNotification(Achievements.FinishMulty);
                StaticInstance<CollectablesManager>.Instance.UnlockMusic(Music.Remix1, true);
                StaticInstance<GameManager>.Instance.MultiPlayerCompleted = false;
            }

            if (StaticInstance<GameManager>.Instance.GameMode==1 && StaticInstance<GameManager>.Instance.SinglePlayerCompleted)
            {
                StaticInstance<CollectablesManager>.Instance.ShowAchievementNotification(Achievements.FinishSingle);
                StaticInstance<CollectablesManager>.Instance.UnlockMusic(Music.Remix1, true);
                StaticInstance<GameManager>.Instance.SinglePlayerCompleted = false;
            }
            if (StaticInstance<GameManager>.Instance.CompletedUnder2Hours)
            {
                StaticInstance<CollectablesManager>.Instance.ShowAchievementNotification(Achievements.CompleteGame2H);
                StaticInstance<GameManager>.Instance.CompletedUnder2Hours = false;
            }

            if (StaticInstance<GameManager>.Instance.CompletedUnder30min)
            {
                StaticInstance<CollectablesManager>.Instance.ShowAchievementNotification(Achievements.Speedrun2);
                StaticInstance<GameManager>.Instance.CompletedUnder30min = false;
            }

            if (StaticInstance<CollectablesManager>.Instance._showNewTimeTrialNotification)
            {
                if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    // Online, the PlayerManager coroutine runs in addition to the local
                    // notification, not instead of it.
                    StartCoroutine(NetworkSingleton<PlayerManager>.Instance.ShowNewTimeTrialNotificationWithDelay());
                }
                 StaticInstance<CollectablesManager>.Instance.ShowNewTimeTrialNotification();
            }

             if (StaticInstance<CollectablesManager>.Instance._showNewAllTimeTrialsAchievement)
            {
                 if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    StartCoroutine(NetworkSingleton<PlayerManager>.Instance.AllTimeTrialsAchievementWithDelay());
                }
                 StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.AllTrials, true, false);
                 StaticInstance<CollectablesManager>.Instance._showNewAllTimeTrialsAchievement = false;
            }

             if (StaticInstance<CollectablesManager>.Instance._showNewAllPlatinumAchievement)
            {
                 if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    StartCoroutine(NetworkSingleton<PlayerManager>.Instance.AllPlatinumsAchievementWithDelay());
                }
                 StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.AllPlatinum, true, false);
                 StaticInstance<CollectablesManager>.Instance._showNewAllPlatinumAchievement = false;
            }
        }
    }
}

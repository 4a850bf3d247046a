/*
 * Runs one time-trial level: on start it stops music, locks achievements, freezes both players and
 * the camera, plays the intro, then resets the run timer and starts music. When a player enters
 * this trigger it stops the timer, grades the time into a medal and plays the final cinematic;
 * once that ends it saves the best time and medal for the scene unless infinite jumps were used,
 * and returns the UI to the game state. Medals are stored as MedalToInt values under the scene
 * name plus "_Medal", times in ticks under "_Time".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using System.Collections;
using Unity.Netcode;


public class TimeTrialController : MonoBehaviour
{
    #region Variables
    [SerializeField] private PlayableDirector _initialCinematic, _finalCinematic, _bearCinematic;

    /// <summary>
    /// Whole-second thresholds compared with the run timer's TotalSeconds; CheckMedal tests them
    /// from platinum down, so each better medal needs a smaller value.
    /// </summary>
    [SerializeField] private int _timeForCopper, _timeForSilver, _timeForGold, _timeForPlatinum;
    [SerializeField] private Transform _cameraFollow;

    [SerializeField] private GameObject _confetti;
    private Medal _medal;
    private TimeTrialFinalCinematic _timeTrialFinalCinematic;

    /// <summary>
    /// Set as soon as infinite jumps are seen on any frame and never cleared; it blocks saving this
    /// run's time and medal.
    /// </summary>
    private bool _usedInfinityJumps;
    private bool _ttFinished;


    #endregion

    private enum Medal
    {
        Bronze,
        Silver,
        Gold,
        Platinum,
        None
    }

    private void Awake()
    {
        StaticInstance<MusicManager>.Instance.StopMusic();
      
        StaticInstance<CollectablesManager>.Instance.LockAchievements(true);
    }

    /// <summary>
    /// Infinite jumps are switched off here, before Update starts polling, so an assist setting
    /// from earlier does not mark this run.
    /// </summary>
    private void Start()
    {
        _medal = Medal.None;
        _timeTrialFinalCinematic = _finalCinematic.gameObject.GetComponent<TimeTrialFinalCinematic>();

        StaticInstance<Timer>.Instance.ResetTimers();
        StaticInstance<Timer>.Instance.StopTimers();
        StaticInstance<GameManager>.Instance.IsInTimeTrial = true;

        StartCoroutine(PlayInitialCinematic());
       

        StaticInstance<AssistModeManager>.Instance.InfiniteJumps = false;

        DisablePlayerMovement();
    }

    private void Update()
    {
        if (StaticInstance<AssistModeManager>.Instance.InfiniteJumps)
        {
            _usedInfinityJumps = true;
        }
    }

    private void DisablePlayerMovement()
    {
        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();

        StaticInstance<Pause>.Instance.SetEnablePause(false);

        StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_cameraFollow);
        StaticInstance<CameraController>.Instance.LockCamera = true;
    }

    public void EnablePlayerMovement()
    {
        Bread.Instance.EnableInput();
        Fred.Instance.EnableInput();

        StaticInstance<Pause>.Instance.SetEnablePause(true);

        StaticInstance<CameraController>.Instance.LockCamera = false;
        StaticInstance<CameraController>.Instance.RestoreCameraFollowTarget();
    }

    /// <summary>
    /// Achievements are unlocked here as well, so leaving the level before the final cinematic does
    /// not keep them locked.
    /// </summary>
    private void OnDestroy()
    {
        StaticInstance<CollectablesManager>.Instance.LockAchievements(false);

        if (StaticInstance<GameManager>.Instance != null)
        {//Due to disabled the gamemanager at the start we are doing a null check
            StaticInstance<GameManager>.Instance.IsInTimeTrial = false;
        }
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        //Check if player is passing through

        //layer 9 = player
        if (collision.gameObject.layer != 9 || _ttFinished)
            return;

        _ttFinished = true;

        StaticInstance<Timer>.Instance.StopTimers();

        if (_confetti != null)
        {
            _confetti.SetActive(true);
        }

        //Disable player input
        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();

        StaticInstance<Pause>.Instance.SetEnablePause(false);

        CheckMedal();

        if (_timeTrialFinalCinematic != null)
        {
            _timeTrialFinalCinematic.SetCinematicValues(MedalToInt(_medal));
        }

        _finalCinematic.Play();

        StartCoroutine(PlayFinalCinematic());

    }

    /// <summary>
    /// Checks from fastest to slowest and the first match wins. With platinum 60, gold 90, silver
    /// 120 and copper 150, a 100-second run misses platinum and gold and gets Silver; over 150
    /// seconds gets None.
    /// </summary>
    private void CheckMedal()
    {
        if (StaticInstance<Timer>.Instance.RunTimer.TotalSeconds <= _timeForPlatinum)
        {
            _medal = Medal.Platinum;
        }
        else if (StaticInstance<Timer>.Instance.RunTimer.TotalSeconds <= _timeForGold)
        {
            _medal = Medal.Gold;
        }
        else if (StaticInstance<Timer>.Instance.RunTimer.TotalSeconds <= _timeForSilver)
        {
            _medal = Medal.Silver;
        }
        else if (StaticInstance<Timer>.Instance.RunTimer.TotalSeconds <= _timeForCopper)
        {
            _medal = Medal.Bronze;
        }
        else
        {
            _medal = Medal.None;
        }
    }

    private IEnumerator PlayInitialCinematic()
    {

        // Online, the intro waits until the shared HasLoaded flag is true.
        if (PlayerManager.Instance.IsOnline.Value)
            yield return new WaitUntil(() => PlayerManager.Instance.HasLoaded.Value);

        _initialCinematic.Play();

        // The timer is reset only after the intro's full duration, so time spent in the cinematic
        // does not count.
        yield return new WaitForSeconds((float)_initialCinematic.duration);

        StaticInstance<Pause>.Instance.SetPause(false);

        StaticInstance<Timer>.Instance.ResetTimers();

        if (_bearCinematic != null)
        {
            _bearCinematic.Play();
        }

        StaticInstance<MusicManager>.Instance.PlayMusic();
    }


    private IEnumerator PlayFinalCinematic()
    {
        //wait for the cinematic to end
        yield return new WaitForSeconds((float)_finalCinematic.duration);

        StaticInstance<CollectablesManager>.Instance.LockAchievements(false);

        // For a level with a saved medal, the stored time is replaced only by fewer ticks and the
        // medal only by a higher value, so a worse run never lowers the record.
        if (SaveSystem.KeyExist(SceneManager.GetActiveScene().name + "_Medal") && !_usedInfinityJumps)
        {
            long time = SaveSystem.LoadData<long>(SceneManager.GetActiveScene().name + "_Time");

            if (time > StaticInstance<Timer>.Instance.RunTimer.Ticks)
            {
                SaveSystem.SaveData(SceneManager.GetActiveScene().name + "_Time", StaticInstance<Timer>.Instance.RunTimer.Ticks);
            }

            int medal = SaveSystem.LoadData<int>(SceneManager.GetActiveScene().name + "_Medal");

            if (medal < MedalToInt(_medal))
            {
                SaveSystem.SaveData<int>(SceneManager.GetActiveScene().name + "_Medal", MedalToInt(_medal));
            }

            // Only a level not already stored as platinum (4) can add to the platinum count, so
            // replaying a platinum level does not count it twice.
            if (medal != 4)
                CheckAllPlatinum();
        }
        else if (!_usedInfinityJumps)
        {
            // First clear of this level saves whatever this run earned, even None (0).
            SaveSystem.SaveData<int>(SceneManager.GetActiveScene().name + "_Medal", MedalToInt(_medal));
            SaveSystem.SaveData(SceneManager.GetActiveScene().name + "_Time", StaticInstance<Timer>.Instance.RunTimer.Ticks);

            // Reads the trial number from a scene name such as "TimeTrial3", giving 3; below
            // _maxTimeTrials it flags a new-trial notification, otherwise the all-trials
            // achievement unless already held.
            if (int.Parse(SceneManager.GetActiveScene().name.Replace("TimeTrial", "")) < StaticInstance<CollectablesManager>.Instance._maxTimeTrials)
            {
                StaticInstance<CollectablesManager>.Instance._showNewTimeTrialNotification = true;
            }
            else if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.AllTrials))
            {
                StaticInstance<CollectablesManager>.Instance._showNewAllTimeTrialsAchievement = true;
            }

            if (_medal == Medal.Platinum)
                CheckAllPlatinum();
        }

        // The host clears HasLoaded so the next online intro waits again.
        if (PlayerManager.Instance.IsOnline.Value && NetworkManager.Singleton.IsHost)
            PlayerManager.Instance.HasLoaded.Value = false;

        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Game);

    }


    private int MedalToInt(Medal medalToChange)
    {
        switch (medalToChange)
        {
            case Medal.None:
                return 0;
            case Medal.Bronze:
                return 1;
            case Medal.Silver:
                return 2;
            case Medal.Gold:
                return 3;
            case Medal.Platinum:
                return 4;
        }

        return 0;
    }

    /// <summary>
    /// Counts toward all-platinum only for a platinum run while that achievement is not yet held;
    /// reaching _maxTimeTrials raises its notification flag.
    /// </summary>
    private void CheckAllPlatinum()
    {
        if(_medal == Medal.Platinum && !StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.AllPlatinum))
        { 
            StaticInstance<CollectablesManager>.Instance.TimeTrialsPlatinumObtained++;
            if (StaticInstance<CollectablesManager>.Instance.TimeTrialsPlatinumObtained >= StaticInstance<CollectablesManager>.Instance._maxTimeTrials)
            {
                StaticInstance<CollectablesManager>.Instance._showNewAllPlatinumAchievement = true;
            }
        }
    }
}

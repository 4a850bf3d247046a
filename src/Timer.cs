/*
 * Tracks the total play time and the current run time. Each is a stored TimeSpan offset plus a
 * Stopwatch running since Awake or the last reset, and the public properties add the two. Awake
 * subscribes to the SaveSystem events. On save, it writes the sums as ticks together with several
 * GameManager flags. On load, it restores the offsets from the selected slot; on a client load, it
 * asks the server through RPCs instead. Pause events stop and start both stopwatches. The
 * run-reset and speedrun pop-up methods coordinate with GameManager and, when online, with
 * PlayerManager RPCs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Timer : StaticInstance<Timer>
{
    [SerializeField] private GameObject _popUp;
    private Stopwatch _currentTotalTimer;
    private Stopwatch _currentRunTimer;
    private TimeSpan _runTime;
    private TimeSpan _totalTime;
    /// <summary>
    /// For example, a loaded 90 s offset plus 30 s of stopwatch time reads as 120 s.
    /// </summary>
    public TimeSpan RunTimer => _runTime + _currentRunTimer.Elapsed;
    public TimeSpan TotalTimer => _totalTime + _currentTotalTimer.Elapsed;
    /// <summary>
    /// Set true when a run time is restored from the save, and cleared when SetClientRunTime
    /// applies a value.
    /// </summary>
    public bool LoadClientRunTimer { get; set; }
    private bool _popUpShowed;
    private UIControllers.InGameUIController _gameUIController;
    /// <summary>
    /// The stopwatches start here, before Start subscribes to pause events, so they count from
    /// object creation.
    /// </summary>
    protected override void Awake()
    {
        _currentTotalTimer = new Stopwatch();
        _currentRunTimer = new Stopwatch();
        _currentTotalTimer.Start();
        _currentRunTimer.Start();
        
        SaveSystem.OnSave.AddListener(SaveTimers);
        SaveSystem.OnLoad.AddListener(LoadTimers);
        SaveSystem.OnLoadClient.AddListener(LoadClientTimers);

        _gameUIController = FindObjectOfType<UIControllers.InGameUIController>();
        
        base.Awake();
    }

    /// <summary>
    /// Pause.Instance must already exist here, because it is dereferenced without a null check.
    /// </summary>
    public void Start()
    {
        Pause.Instance.onGamePaused.AddListener(StopTimers);
        Pause.Instance.onGameResumed.AddListener(StartTimers);
    }

    /// <summary>
    /// The SaveSystem events are static, so without these removals a destroyed Timer would still be
    /// called on later saves and loads.
    /// </summary>
    private void OnDestroy()
    {
        Pause.Instance?.onGamePaused.RemoveListener(StopTimers);
        Pause.Instance?.onGameResumed.RemoveListener(StartTimers);
        SaveSystem.OnSave.RemoveListener(SaveTimers);
        SaveSystem.OnLoad.RemoveListener(LoadTimers);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientTimers);
    }

    /// <summary>
    /// Each stored value is offset plus elapsed ticks, and saving does not reset the stopwatches.
    /// The pop-up flag is stored per game mode, so mode 1 uses "PopUpShowed1".
    /// </summary>
    private void SaveTimers()
    {
        SaveSystem.SaveData("TotalTimer", _totalTime.Ticks + _currentTotalTimer.Elapsed.Ticks);
        SaveSystem.SaveData("RunTimer", _runTime.Ticks + _currentRunTimer.Elapsed.Ticks);
        SaveSystem.SaveData($"PopUpShowed{GameManager.Instance.GameMode}", _popUpShowed);
        SaveSystem.SaveData("GameJustCompleted", GameManager.Instance.GameJustCompleted);
        SaveSystem.SaveData("DLCTimeLineShown", GameManager.Instance.DLCTimeLineShown);
        SaveSystem.SaveData("SpeedrunModeActive", GameManager.Instance.SpeedRunMode);
        SaveSystem.SaveData("IsSpeedrunMode", GameManager.Instance.SpeedRunMode);
    }

    /// <summary>
    /// Restored values replace the offsets while the stopwatches keep running, so a 100 s load with
    /// 5 s elapsed reads 105 s.
    /// </summary>
    public void LoadTimers()
    {
        // Right after a run reset, one load is skipped and the flag is cleared, so the zeroed run
        // is not overwritten from the save.
        if (GameManager.Instance.GameJustReseted)
        {
            GameManager.Instance.GameJustReseted = false;
            return;
        }

        if (SaveSystem.KeyExist("TotalTimer"))
        {
            _totalTime = new TimeSpan(SaveSystem.LoadData<long>("TotalTimer"));
        }
        // After a completed game, the stored run time is not restored and _runTime keeps its
        // current value.
        if (SaveSystem.KeyExist("RunTimer") && !GameManager.Instance.GameJustCompleted)
        {
            _runTime = new TimeSpan(SaveSystem.LoadData<long>("RunTimer"));
            LoadClientRunTimer = true;
        }
        if (SaveSystem.KeyExist($"PopUpShowed{GameManager.Instance.GameMode}"))
            _popUpShowed = SaveSystem.LoadData<bool>($"PopUpShowed{GameManager.Instance.GameMode}");
    }

    /// <summary>
    /// Instead of reading the local save, this sends two server RPCs asking for the total time and
    /// the run time.
    /// </summary>
    private void LoadClientTimers()
    {
        NetworkSingleton<PlayerManager>.Instance.LoadClientTotalTimeServerRPC();
        NetworkSingleton<PlayerManager>.Instance.LoadClientRunTimeServerRPC();
    }

    /// <summary>
    /// Only the offset is replaced; the running stopwatch still adds its elapsed time on top.
    /// </summary>
    public void SetClientTotalTime(long value)
    {
        _totalTime = new TimeSpan(value);
    }

    /// <summary>
    /// A value of 0 starts a fresh run by restarting the stopwatch, so RunTimer then reads only the
    /// time since this call. The host sends 0 from ShowSpeedrunModePopUp.
    /// </summary>
    public void SetClientRunTime(long value)
    {
        if (value == 0)
        {
            _currentRunTimer = new Stopwatch();
            _currentRunTimer.Start();
        }
        
        _runTime = new TimeSpan(value);
        LoadClientRunTimer = false;
    }

    public void StartTimers()
    {
        _currentTotalTimer.Start();
        _currentRunTimer.Start();
    }

    public void StopTimers()
    {
        _currentTotalTimer.Stop();
        _currentRunTimer.Stop();
    }

    /// <summary>
    /// Only the stopwatches are replaced, so a 100 s total offset makes TotalTimer restart from 100
    /// s. The new stopwatches run even while the game is paused.
    /// </summary>
    public void ResetTimers()
    {
        _currentTotalTimer = new Stopwatch();
        _currentRunTimer = new Stopwatch();
        _currentTotalTimer.Start();
        _currentRunTimer.Start();
    }

    /// <summary>
    /// Shows at most once while the flag stays set, and never in speedrun mode. The pop-up is
    /// placed at the camera's x and y with z set to 0.
    /// </summary>
    public void ShowSpeedrunModePopUp()
    {
        if (_popUpShowed || GameManager.Instance.SpeedRunMode) return;

        _popUpShowed = true;
        
        var pos = CameraController.Instance.GetCameraPosition();
        pos.z = 0;
        var popup = Instantiate(_popUp, pos, Quaternion.identity);

        // The host spawns the pop-up as a network object so that it also exists on clients.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value &&
            Unity.Netcode.NetworkManager.Singleton.IsHost)
            popup.GetComponent<Unity.Netcode.NetworkObject>().Spawn(true);
        
        GameManager.Instance.GameJustCompleted = false;
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            NetworkSingleton<PlayerManager>.Instance.SetSpeedRunModeServerRPC(true);
            NetworkSingleton<PlayerManager>.Instance.SetGameJustCompletedServerRPC(false);
        }

        // The host tells clients to restart their run time at 0.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value &&
            Unity.Netcode.NetworkManager.Singleton.IsHost)
            NetworkSingleton<PlayerManager>.Instance.LoadClientRunTimeClientRPC(0);
    }
    /// <summary>
    /// Offline, the reset runs locally; online, it is delegated entirely to the server RPC.
    /// </summary>
    public void ResetRun()
    {
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            StartCoroutine(RestartRunWithDelay());
            return;
        }
        else
        {
            NetworkSingleton<PlayerManager>.Instance.ResetRunServerRPC();
            return;
        }
    }

    /// <summary>
    /// Waits until the end of the frame before idling both characters and clearing the run.
    /// </summary>
    public IEnumerator RestartRunWithDelay()
    {
        yield return new WaitForEndOfFrame();
        Bread.Instance.SetIdle();
        Fred.Instance.SetIdle();
        
        // LoadTimers consumes this flag and skips its next restore.
        GameManager.Instance.GameJustReseted = true;
        // The replacement stopwatch stays stopped, so RunTimer reads zero until StartTimers runs;
        // the total time is untouched.
        _currentRunTimer = new Stopwatch();
        _runTime = new TimeSpan(0);
        _currentRunTimer.Stop();
        // Collectable progress is cleared and saved before the scene reload.
        CollectablesManager.Instance.RemoveAllProgress();
        CollectablesManager.Instance.SaveCollectables();
        
        if (GameManager.Instance.GameMode == GameModes.Cooperative)
        {
            TransitionSystem.Instance.LoadScene(Scenes.VictorGame, UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        if (GameManager.Instance.GameMode == 1)
            TransitionSystem.Instance.LoadScene(Scenes.SinglePlayer, UnityEngine.SceneManagement.LoadSceneMode.Single);

        // The Game UI event is sent after the scene load request, whichever branch ran.
        GameManager.Instance.SendEvent(UIStateMachineEvents.Game);
    }
}

using System;
using Unity.Netcode;

/// <summary>
/// Holds the assist toggles of the current save. The assist menu's toggles change them through the
/// Set methods: offline the value is saved at once; online it goes through the host to both peers
/// (PlayerManager.SetAssistMode*ServerRPC), and the host saves when UpdateAssistModes is raised.
/// Turning an assist on marks the save with UsedAssistMode, which denies the no-assist badge.
/// </summary>
public class AssistModeManager : StaticInstance<AssistModeManager>
{
    private const string INFINITE_JUMPS = "AssistInfiniteJumps";
    private const string PULLING_ROPE = "AssistPullingRope";
    private const string CHECKPOINTS = "AssistCheckPoints";
    private const string BETTER_GRAB = "AssistBetterGrab";
    private const string USED_ASSIST_MODE = "UsedAssistMode";

    public bool InfiniteJumps { get; set; }
    public bool PullingRope { get; set; }
    public bool CheckPoints { get; set; }
    public bool BetterGrab { get; set; }
    public bool UsedAssistMode { get; set; }

    private static bool IsOnline => PlayerManager.Instance.IsOnline.Value;

    protected override void Awake()
    {
        base.Awake();
        // Raised on a guest's game load.
        SaveSystem.OnLoadClient.AddListener(LoadAssistOptions);
    }

    private void Start()
    {
        PlayerManager.Instance.UpdateAssistModes.AddListener(SaveAssistOptions);
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoadClient.RemoveListener(LoadAssistOptions);
    }

    /// <summary>
    /// Reads the toggles of the selected save; missing keys are off. A guest asks the host instead.
    /// </summary>
    public void LoadAssistOptions()
    {
        if (IsOnline && !NetworkManager.Singleton.IsHost)
        {
            PlayerManager.Instance.LoadClientAssistOptionsServerRPC();
            return;
        }

        InfiniteJumps = Load(INFINITE_JUMPS);
        PullingRope = Load(PULLING_ROPE);
        CheckPoints = Load(CHECKPOINTS);
        BetterGrab = Load(BETTER_GRAB);
        UsedAssistMode = Load(USED_ASSIST_MODE);
    }

    /// <summary>
    /// Called when the game is finished: without assists, the save earns the "SecretBadge".
    /// </summary>
    public void SaveNoAssistVictory()
    {
        if (!UsedAssistMode)
            SaveSystem.SaveData("SecretBadge", true);
    }

    #region Assist menu

    public void SetInfiniteJumps(bool value)
    {
        Change(value, INFINITE_JUMPS, v => InfiniteJumps = v, PlayerManager.Instance.SetAssistModeInfiniteJumpsServerRPC);
    }

    public void SetPullingRope(bool value)
    {
        Change(value, PULLING_ROPE, v => PullingRope = v, PlayerManager.Instance.SetAssistModePullingRopeServerRPC);
    }

    public void SetCheckPoints(bool value)
    {
        Change(value, CHECKPOINTS, v => CheckPoints = v, PlayerManager.Instance.SetAssistModeCheckPointsServerRPC);
    }

    public void SetBetterGrab(bool value)
    {
        Change(value, BETTER_GRAB, v => BetterGrab = v, PlayerManager.Instance.SetAssistModeBetterGrabServerRPC);
    }

    /// <summary>
    /// Online, UsedAssistMode is sent before the toggle, so it is set when UpdateAssistModes saves.
    /// </summary>
    private void Change(bool value, string key, Action<bool> set, Action<bool> sendToHost)
    {
        if (value && !UsedAssistMode)
        {
            if (IsOnline) PlayerManager.Instance.SetUsedAssistModeServerRPC(true);
            else
            {
                UsedAssistMode = true;
                SaveSystem.SaveData(USED_ASSIST_MODE, true);
            }
        }

        if (IsOnline)
        {
            sendToHost(value);
            return;
        }
        set(value);
        SaveSystem.SaveData(key, value);
    }

    #endregion

    private void SaveAssistOptions()
    {
        SaveSystem.SaveData(INFINITE_JUMPS, InfiniteJumps);
        SaveSystem.SaveData(PULLING_ROPE, PullingRope);
        SaveSystem.SaveData(CHECKPOINTS, CheckPoints);
        SaveSystem.SaveData(BETTER_GRAB, BetterGrab);
        SaveSystem.SaveData(USED_ASSIST_MODE, UsedAssistMode);
    }

    private static bool Load(string key)
    {
        return SaveSystem.KeyExist(key) && SaveSystem.LoadData<bool>(key);
    }
}

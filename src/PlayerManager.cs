/*
 * Keeps a two-player session running over Netcode for GameObjects. It tracks the host and client
 * ids, the penguin each player chose and the online/loaded flags in NetworkVariables, and it
 * measures ping and packet counts in coroutines started from the connect callback.
 * OnClientDisconnected and its helpers tear the session down, return to the main menu and reset
 * shared state. Most of the remaining members come in pairs: a ServerRpc that any peer may call
 * reads or relays host-side state, and a matching ClientRpc applies it on every peer. Many of
 * those ClientRpcs return early on the host, which already holds the data.
 */
using System;
using System.Collections;
using TMPro;
using DG.Tweening.Plugins;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using AddRopeSkin = UpdateRopeSkin.AddRopeSkin;
using _Scripts.Electric_Objects;

public partial class PlayerManager : NetworkSingleton<PlayerManager>
{
    /// <summary>
    /// Cached from NetworkManager.Singleton in Start; the connect callback reads IsHost from it to
    /// decide which branch runs.
    /// </summary>
    private NetworkManager _networkManager;

    // Netcode General
    [HideInInspector] public NetworkVariable<ulong> HostID = new NetworkVariable<ulong>(0);
    /// <summary>
    /// Written by the host when a second client connects; HostID is written when the host's own
    /// connection is reported.
    /// </summary>
    [HideInInspector] public NetworkVariable<ulong> ClientID = new NetworkVariable<ulong>(0);
    /// <summary>
    /// Holds a Penguin enum value as an int. Every change on any peer runs ChangeHostPenguinName,
    /// which refreshes HostPenguinName; the reset paths set it back to Penguin.None.
    /// </summary>
    public NetworkVariable<int> _hostPenguin = new NetworkVariable<int>(0);
    public NetworkVariable<int> _clientPenguin = new NetworkVariable<int>(0);
    [HideInInspector] public string HostPenguinName;
    [HideInInspector] public string ClientPenguiName;
    [HideInInspector] public NetworkVariable<bool> IsOnline = new NetworkVariable<bool>(false);
    [HideInInspector] public NetworkVariable<bool> HasLoaded = new NetworkVariable<bool>(false);
    [HideInInspector] public NetworkVariable<bool> HasToPlayInitialTimeline = new NetworkVariable<bool>(false);
    /// <summary>
    /// True on the host from its first connect callback until DisconnectServer or OnSceneLoaded
    /// clears it. OnClientDisconnected uses it to choose between the immediate client teardown and
    /// the delayed host teardown.
    /// </summary>
    private bool hosting;
    [HideInInspector] public bool DoingTransition;

    #region Events

    /// <summary>
    /// Raised on every peer after each assist-mode ClientRpc writes its new flag, so listeners read
    /// values that are already updated.
    /// </summary>
    [HideInInspector] public UnityEvent UpdateAssistModes = new UnityEvent();
    [HideInInspector] public UnityEvent UnselectTimeTrial = new UnityEvent();

    #endregion

    #region Netcode

    // Ping

    [SerializeField] private TMP_Text _pingText;

    // Direct IP: the web service that answers with the caller's public address

    [SerializeField] private string _ipService = "https://icanhazip.com/";

    /// <summary>
    /// Time.timeSinceLevelLoad at the latest ping send. Only the most recent send is kept, so each
    /// reply is timed against the latest send.
    /// </summary>
    private float _pingSendTime;

    /// <summary>
    /// Sum of round-trip seconds since PrintAveragePing last cleared it.
    /// </summary>
    private float _totalPingTimer;

    /// <summary>
    /// Number of round trips added into _totalPingTimer in the current three-second window.
    /// </summary>
    private int _pingTicks;

    /// <summary>
    /// Seconds during which _currentPing has stayed at zero or below; Update forces a disconnect at
    /// 15.
    /// </summary>
    private float _pingTimeOutTimer;

    /// <summary>
    /// One-way latency in milliseconds from the last window. Update treats zero or less as "no
    /// answer".
    /// </summary>
    private float _currentPing;

    // Dump Data

    [HideInInspector] public int PacketsSentTotal;

    /// <summary>
    /// Running totals that PrintPacketsInfo zeroes when it starts and logs as per-minute
    /// differences.
    /// </summary>
    [HideInInspector] public int PacketsReceivedTotal;

    /// <summary>
    /// Sum of received packet sizes, divided by PacketsReceivedTotal to log an average size.
    /// </summary>
    [HideInInspector] public int PacketsSizeRecieved;

    #region Network Setup

    private void Start()
    {
        hosting = false;
        HostPenguinName = String.Empty;
        ClientPenguiName = String.Empty;
        // Clears session state before any connection exists, so a fresh run starts offline with no
        // penguins chosen.
        IsOnline.Value = false;
        _hostPenguin.Value = (int)Penguin.None;
        _clientPenguin.Value = (int)Penguin.None;
        _networkManager = NetworkManager.Singleton;
        // Runs on every peer for each reported connection. On the host, the branch depends on
        // whether the id is this object's owner.
        _networkManager.OnClientConnectedCallback += (id) =>
        {
            // The host's own connection: only the id and the hosting flag are recorded, and no
            // ping runs yet because there is no partner.
            if (_networkManager.IsHost && id == OwnerClientId)
            {
                HostID.Value = id;
                hosting = true;
                Debug.Log($"User {id} started hosting");
            }
            else if (_networkManager.IsHost && id != OwnerClientId)
            {
                // A second client joined the host. Setting IsOnline here is the only place the
                // session goes online, and the client's coroutines wait for this value to sync.
                ClientID.Value = id;
                hosting = true;
                Debug.Log($"Client {id} connected");
                IsOnline.Value = true;
                _pingText.gameObject.SetActive(true);
                // The accumulators are zeroed before the coroutines start, so the first average
                // holds no stale samples.
                _totalPingTimer = 0;
                _pingTicks = 0;
                StartCoroutine(PrintAveragePing());
                // The host opens each ping exchange itself; the client side uses CheckClientPing
                // instead.
                StartCoroutine(CheckHostPing());
                StartCoroutine(PrintPacketsInfo());
            }
            else if (!_networkManager.IsHost)
            {
                // Non-host side. IsOnline is not set here; PrintAveragePing and CheckClientPing
                // block until the host's value arrives.
                Debug.Log("Connected to host successfully");
                _pingText.gameObject.SetActive(true);
                _totalPingTimer = 0;
                _pingTicks = 0;
                StartCoroutine(PrintAveragePing());
                StartCoroutine(CheckClientPing());
                StartCoroutine(PrintPacketsInfo());
            }
        };

        // Disconnects reported by Netcode use the same teardown as the timeout in Update and
        // DisconnectClientServerRPC.
        _networkManager.OnClientDisconnectCallback += OnClientDisconnected;

        // Keeps the display names in step with the replicated penguin ints on every peer.
        _hostPenguin.OnValueChanged += ChangeHostPenguinName;

        _clientPenguin.OnValueChanged += ChangeClientPenguinName;
    }

    /// <summary>
    /// Watchdog that ends the session when no ping has been measured for 15 seconds in a row.
    /// </summary>
    private void Update()
    {
        if (!IsOnline.Value) return;

        if (_currentPing <= 0)
        {
            _pingTimeOutTimer += Time.deltaTime;
        }
        else
        {
            _pingTimeOutTimer = 0;
        }

        // Example: with _currentPing at 0 and about 60 frames per second, the timer reaches 15
        // after roughly 900 frames, then resets and disconnects.
        if (_pingTimeOutTimer >= 15)
        {
            _pingTimeOutTimer = 0;
            // The local id is passed, and the branch taken inside still depends only on the
            // hosting flag.
            OnClientDisconnected(NetworkManager.Singleton.LocalClientId);
        }
    }

    #endregion

    #region Network Manager

    // Connection checking
    private IEnumerator CheckNetworkConnectivityEnumerator;
    private IEnumerator CheckNetworkConnectivityPeriodicallyEnumerator;

    /// <summary>
    /// Waits until the lobby exists and reports a networked state, then hands over to the
    /// one-second loop.
    /// </summary>
    private IEnumerator StartCheckingNetworkConnectivity()
    {
        yield return new WaitUntil(() => EOSLobby.Instance != null && EOSLobby.Instance.IsNetworked());

        // Stored so OnClientDisconnected can stop this loop during teardown.
        CheckNetworkConnectivityPeriodicallyEnumerator = CheckNetworkConnectionPeriodically();
        yield return StartCoroutine(CheckNetworkConnectivityPeriodicallyEnumerator);
    }

    /// <summary>
    /// Loops forever until stopped, waiting one second and then running CheckNetworkConnection to
    /// completion each time.
    /// </summary>
    private IEnumerator CheckNetworkConnectionPeriodically()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(CheckNetworkConnection());
        }
    }

    public IEnumerator CheckNetworkConnection()
    {
        yield break;
    }

    /// <summary>
    /// Logs traffic once a minute while online. It keeps the previous minute's totals so each log
    /// shows both the last minute and the running total.
    /// </summary>
    private IEnumerator PrintPacketsInfo()
    {
        PacketsSentTotal = 0;
        PacketsReceivedTotal = 0;
        PacketsSizeRecieved = 0;

        int PacketsSentBeforeLastMinute = 0;
        int PacketsReceivedBeforeLastMinute = 0;
        int PacketsSizeReceivedBeforeLastMinute = 0;

        int PacketsDelta = 0;
        int PacketsReceivedDelta = 0;
        int PacketsSizeRecievedDelta = 0;

        // Waits for the session to go online, so the first minute is counted from the connection
        // rather than from the call.
        yield return new WaitUntil(() => IsOnline.Value);

        while (IsOnline.Value)
        {
            yield return new WaitForSeconds(60);

            // Example: if the totals are 1200 now and 900 a minute ago, 300 packets are reported
            // for the last minute.
            PacketsDelta = PacketsSentTotal - PacketsSentBeforeLastMinute;
            PacketsReceivedDelta = PacketsReceivedTotal - PacketsReceivedBeforeLastMinute;
            PacketsSizeRecievedDelta = PacketsSizeRecieved - PacketsSizeReceivedBeforeLastMinute;

            // Math.Max(1, ...) keeps the integer divisions defined when no packets arrived.
            // Example: 3000 bytes over 30 packets gives 100, and 0 bytes over 0 packets gives 0.
            Debug.Log("Packets Sent in las minute = " + PacketsDelta + "\nPackets Recieved in las minute = " + PacketsReceivedDelta + "\nAverage Packet Size in last minute = " + PacketsSizeRecievedDelta/Math.Max(1, PacketsReceivedDelta) + "\nPackets Sent in total = " + PacketsSentTotal + "\nPackets Recieved in total = " + PacketsReceivedTotal + "\nAverage Packet Size total = " + PacketsSizeRecieved/Math.Max(1, PacketsReceivedTotal));

            // The current totals become the baseline for the next minute's differences.
            PacketsSentBeforeLastMinute = PacketsSentTotal;
            PacketsReceivedBeforeLastMinute = PacketsReceivedTotal;
            PacketsSizeReceivedBeforeLastMinute = PacketsSizeRecieved;
        }

        yield break;
    }
    #endregion

    #region Ping

    /// <summary>
    /// Returns how many round trips are in the current window. PrintAveragePing also zeroes this
    /// count every three seconds.
    /// </summary>
    public int GetPingTicks()
    {
        return _pingTicks;
    }

    public void ResetPingTicks()
    {
        _pingTicks = 0;
    }

    /// <summary>
    /// Every three seconds, turns the summed round trips into a one-way latency in whole
    /// milliseconds and shows it, then starts a new window.
    /// </summary>
    private IEnumerator PrintAveragePing()
    {
        yield return new WaitUntil(() => IsOnline.Value);
        while (IsOnline.Value)
        {
            yield return new WaitForSeconds(3);
            // Dividing the total by the tick count gives the average round trip, and halving it
            // gives one way. Example: 30 ticks totalling 1.8 s give 0.06 s, then 0.03 s, then 30
            // ms.
            _currentPing = Mathf.RoundToInt((_totalPingTimer / _pingTicks / 2) * 1000);
            _pingText.text = "Ping: " + _currentPing;
            _totalPingTimer = 0;
            _pingTicks = 0;
        }
        yield break;
    }

    /// <summary>
    /// Client side of the ping: every 0.1 s it stamps the send time and asks the server to echo.
    /// </summary>
    private IEnumerator CheckClientPing()
    {

        yield return new WaitUntil(() => IsOnline.Value);
        while (IsOnline.Value)
        {
            yield return new WaitForSeconds(0.1f);
            _pingSendTime = Time.timeSinceLevelLoad;
            CheckClientPingServerRPC();
        }
        yield break;
    }
    /// <summary>
    /// RequireOwnership is false, so the non-owning client may call this. The server answers at
    /// once with a ClientRpc to every peer.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void CheckClientPingServerRPC()
    {
        CheckClientPingClientRPC();
    }

    [ClientRpc]
    private void CheckClientPingClientRPC()
    {
        // The host also receives the echo and skips it. Only the client that sent the request adds
        // a sample.
        if (IsHost) return;
        _totalPingTimer += Time.timeSinceLevelLoad - _pingSendTime;
        _pingTicks++;

    }

    /// <summary>
    /// Host side of the ping: every 0.1 s it stamps the send time and sends a ClientRpc that
    /// non-host peers bounce back.
    /// </summary>
    private IEnumerator CheckHostPing()
    {
        yield return new WaitUntil(() => IsOnline.Value);
        while (IsOnline.Value)
        {
            yield return new WaitForSeconds(0.1f);
            _pingSendTime = Time.timeSinceLevelLoad;
            CheckHostPingClientRPC();
        }

        yield break;
    }

    /// <summary>
    /// Runs on the host when a client bounces the ping back, and adds one round trip measured from
    /// the host's stamp.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void CheckHostPingServerRPC()
    {
        _totalPingTimer += Time.timeSinceLevelLoad - _pingSendTime;
        _pingTicks++;

    }

    [ClientRpc]
    private void CheckHostPingClientRPC()
    {
        // The host skips its own copy, so only remote clients answer and each sample is a true
        // network round trip.
        if (IsHost) return;
        CheckHostPingServerRPC();
    }

    #endregion

    #region OnClientDisconnected

    /// <summary>
    /// Lets any peer set the host's penguin. The server writes the NetworkVariable, and the
    /// value-changed handler then updates names on every peer.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ChangeHostPenguinNameServerRPC(int newValue)
    {
        _hostPenguin.Value = newValue;
    }


    [ServerRpc(RequireOwnership = false)]
    public void ChangeClientPenguinNameServerRPC(int newValue)
    {
        _clientPenguin.Value = newValue;
    }


    /// <summary>
    /// Lets a client ask the server to run the full teardown on the server side.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void DisconnectClientServerRPC(ulong clientID)
    {
        OnClientDisconnected(clientID);
    }

    /// <summary>
    /// Shared teardown: it reports lost connection to the lobby, stops the connectivity loops and
    /// then leaves the session. A non-host leaves at once; the host goes through DisconnectServer.
    /// </summary>
    public void OnClientDisconnected(ulong clientID)
    {
        // The lobby is told about the loss first, before any shutdown.
        EOSLobby.Instance.ConnectionLost((int)Epic.OnlineServices.Result.NoConnection);

        // Both stored coroutines are stopped; either may be null if StartNetworking was never
        // called.
        if (CheckNetworkConnectivityEnumerator != null) StopCoroutine(CheckNetworkConnectivityEnumerator);
        if (CheckNetworkConnectivityPeriodicallyEnumerator != null) StopCoroutine(CheckNetworkConnectivityPeriodicallyEnumerator);

        if (!hosting)
        {
            // The non-host shuts down and returns to the menu at once, with time scale and pause
            // restored first so the menu is not frozen.
            NetworkManager.Singleton.Shutdown(true);
            Time.timeScale = 1;
            if (Pause.Instance != null) Pause.Instance.SetPause(false);
            _pingText.gameObject.SetActive(false);
            SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
            // Subscribing just after LoadScene still works because a non-async LoadScene completes
            // on the next frame.
            SceneManager.sceneLoaded += OnSceneLoaded;
            return;
        }

        StartCoroutine(DisconnectServer(clientID));
    }
    /// <summary>
    /// Host teardown: it restores time and pause, saves progress except during a time trial, then
    /// shuts down and loads the main menu.
    /// </summary>
    IEnumerator DisconnectServer(ulong clientID)
    {
        Time.timeScale = 1;
        if (Pause.Instance != null) Pause.Instance.SetPause(false);
        hosting = false;
        if (GameManager.Instance != null && !GameManager.Instance.IsInTimeTrial)
        {
            SaveSystem.SaveGame();
        }
        // WaitForSeconds uses scaled time, so resetting Time.timeScale to 1 above lets this wait
        // end even if the game was paused at scale 0.
        yield return new WaitForSeconds(0.5f);
        NetworkManager.Singleton.Shutdown(true);
        _pingText.gameObject.SetActive(false);
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Runs once after the menu loads. It sets the state machine to match the scene and resets
    /// shared state.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GameManager.Instance.SetFSMState(GameManager.Instance.GetFSMStateName(scene.name));
        // The NetworkVariable resets are written between StartHost and the Shutdown call that
        // follows.
        NetworkManager.StartHost();
        StartCoroutine(EOSLobby.Instance.HideConnectionLostError());
        IsOnline.Value = false;
        HasLoaded.Value = false;
        _hostPenguin.Value = (int)Penguin.None;
        _clientPenguin.Value = (int)Penguin.None;
        EOSLobby.Instance.IsConnecting = false;
        EOSLobby.Instance.WaitingForClient = false;
        NetworkManager.Singleton.Shutdown(true);
        hosting = false;
        // Unsubscribes itself so later scene loads do not repeat the reset.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Prepares a new session. It starts the connectivity watcher and keeps its enumerator for
    /// stopping later, hides any earlier connection-lost error and clears the session flags and
    /// penguin choices.
    /// </summary>
    public void StartNetworking()
    {
        CheckNetworkConnectivityEnumerator = StartCheckingNetworkConnectivity();
        StartCoroutine(CheckNetworkConnectivityEnumerator);

        StartCoroutine(EOSLobby.Instance.HideConnectionLostError());
        IsOnline.Value = false;
        HasLoaded.Value = false;
        _hostPenguin.Value = (int)Penguin.None;
        _clientPenguin.Value = (int)Penguin.None;

        hosting = false;
        EOSLobby.Instance.IsConnecting = false;
        EOSLobby.Instance.WaitingForClient = false;
    }


    /// <summary>
    /// Maps the replicated penguin int to its display name. Any value other than Bread or Fred,
    /// including Penguin.None, gives an empty name.
    /// </summary>
    private void ChangeHostPenguinName(int oldValue, int newValue)
    {
        switch (newValue)
        {
            case (int)Penguin.Bread:
                HostPenguinName = "Bread";
                break;
            case (int)Penguin.Fred:
                HostPenguinName = "Fred";
                break;
            default:
                HostPenguinName = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Mirror of ChangeHostPenguinName for the client's penguin.
    /// </summary>
    private void ChangeClientPenguinName(int oldValue, int newValue)
    {
        switch (newValue)
        {
            case (int)Penguin.Bread:
                ClientPenguiName = "Bread";
                break;
            case (int)Penguin.Fred:
                ClientPenguiName = "Fred";
                break;
            default:
                ClientPenguiName = string.Empty;
                break;
        }

    }

    /// <summary>
    /// Downloads the public address synchronously, blocking the caller, and drops the final
    /// character of the reply. An empty reply makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    public string GetIP()
    {
        string externalIP;
        externalIP = new System.Net.WebClient().DownloadString(_ipService);
        externalIP = externalIP.Substring(0, externalIP.Length - 1);
        return externalIP;
    }
    #endregion

    #endregion

    #region Load Client

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientAssistOptionsServerRPC()
    {
    // Sends the host's four assist flags in one ClientRpc, so a joining client matches the host's
    // settings.
    LoadClientAssistOptionsClientRPC(AssistModeManager.Instance.InfiniteJumps,
    AssistModeManager.Instance.PullingRope,
    AssistModeManager.Instance.CheckPoints,
    AssistModeManager.Instance.BetterGrab);
    }

    [ClientRpc]
    void LoadClientAssistOptionsClientRPC(bool infiniteJumps, bool pullingRope, bool checkPoints, bool betterGrab)
    {
        // The host already owns these values and skips its copy.
        if (IsHost) return;
        AssistModeManager.Instance.InfiniteJumps = infiniteJumps;
        AssistModeManager.Instance.PullingRope = pullingRope;
        AssistModeManager.Instance.CheckPoints = checkPoints;
        AssistModeManager.Instance.BetterGrab = betterGrab;
    }

    /// <summary>
    /// Each assist setter relays through the server, so both peers apply the same value and raise
    /// UpdateAssistModes.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SetAssistModeCheckPointsServerRPC(bool value)
    {
        SetAssistModeCheckPointsClientRPC(value);
    }

    [ClientRpc]
    void SetAssistModeCheckPointsClientRPC(bool value)
    {
        AssistModeManager.Instance.CheckPoints = value;
        UpdateAssistModes.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetAssistModePullingRopeServerRPC(bool value)
    {
        SetAssistModePullingRopeClientRPC(value);
    }

    [ClientRpc]
    void SetAssistModePullingRopeClientRPC(bool value)
    {
        AssistModeManager.Instance.PullingRope = value;
        UpdateAssistModes.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetAssistModeInfiniteJumpsServerRPC(bool value)
    {
        SetAssistModeInfiniteJumpsClientRPC(value);
    }

    [ClientRpc]
    void SetAssistModeInfiniteJumpsClientRPC(bool value)
    {
        AssistModeManager.Instance.InfiniteJumps = value;
        UpdateAssistModes.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetAssistModeBetterGrabServerRPC(bool value)
    {
        SetAssistModeBetterGrabClientRPC(value);
    }

    [ClientRpc]
    void SetAssistModeBetterGrabClientRPC(bool value)
    {
        AssistModeManager.Instance.BetterGrab = value;
        UpdateAssistModes.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetUsedAssistModeServerRPC(bool value)
    {
        SetUsedAssistModeClientRPC(value);
    }

    [ClientRpc]
    void SetUsedAssistModeClientRPC(bool value)
    {
        // Unlike the assist setters, this one raises no UpdateAssistModes event.
        AssistModeManager.Instance.UsedAssistMode = value;
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientCollectablesServerRPC()
    {
        // Sends each of the host's collected sets (skins, photos, manual pages, achievements,
        // music) in its own ClientRpc.
        LoadClientSkinsClientRPC(CollectablesManager.Instance.CollectedSkins());
        LoadClientPhotosClientRPC(CollectablesManager.Instance.CollectedPhotos());
        LoadClientManualPagesClientRPC(CollectablesManager.Instance.CollectedManualPages());
        LoadClientAchievementsClientRPC(CollectablesManager.Instance.CollectedAchievements());
        LoadClientMusicClientRPC(CollectablesManager.Instance.CollectedMusic());
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientEquippedRopeSkinServerRPC()
    {
        // Reads the selected rope skin from the RopeSkinController under the checkpoint controller
        // and sends its index.
        LoadClientEquippedRopeSkinClientRPC(CheckpointController.Instance.transform.GetComponentInChildren<RopeSkinController>()._ropeSelected);
    }

    [ClientRpc]
    void LoadClientEquippedRopeSkinClientRPC(int skins)
    {
        if (IsHost) return;
        // The true argument is passed with the host's index when the client equips it.
        CheckpointController.Instance.transform.GetComponentInChildren<RopeSkinController>().EquipRopeSkin(skins, true);
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientFadeOutServerRPC(string objectName)
    {
        // Nothing is sent unless the host's save marks this object as faded, so the client changes
        // only objects already faded.
        if (SaveSystem.LoadData<bool>(objectName + "_faded"))
        {
            LoadClientFadeOutClientRPC(objectName);
        }
    }

    [ClientRpc]
    void LoadClientFadeOutClientRPC(string objectName)
    {
        if (IsHost) return;
        // The client destroys each sprite object and then the fade object itself, so it matches
        // the host's faded state.
        FadeOutSprites _fadeOut = GameObject.Find(objectName).GetComponent<FadeOutSprites>();
        if (_fadeOut != null)
        {
            foreach(SpriteRenderer spriteRenderer in _fadeOut._spriteRenderers)
            {
                Destroy(spriteRenderer.gameObject);
            }
            Destroy(_fadeOut.gameObject);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientMissionsServerRPC()
    {
        // Sends the host's MissionsCompleted value to the clients.
        LoadClientMissionsClientRPC(DialogMisionController.Instance.MissionsCompleted);
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadDialogServerRPC(string objectName)
    {
        // Looks up the saved dialog option under the object name plus a fixed suffix and sends it
        // with the name.
        LoadDialogClientRPC(objectName, SaveSystem.LoadData<int>(objectName + "_dialogOption"));
    }

    [ClientRpc]
    void LoadDialogClientRPC(string objectName, int currentOption)
    {
        if (IsHost) return;
        DialogManager dialog = GameObject.Find(objectName).GetComponent<DialogManager>();
        if(dialog != null)
        {
            // The client sets only the dialog index and leaves the host's copy unchanged.
            dialog.SetClientCurrentDialogIndex(currentOption);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientLightsServerRPC(string objectName)
    {
        // Sends the saved light intensity for the named object, keyed the same way as the other
        // per-object saves.
        LoadClientLightsClientRPC(objectName, SaveSystem.LoadData<float>(objectName + "_LightIntensity"));
    }

    [ClientRpc]
    void LoadClientLightsClientRPC(string objectName, float intesity)
    {
        if (IsHost) return;
        PenguinLight _light = GameObject.Find(objectName).GetComponentInChildren<PenguinLight>();
        if(_light != null)
        {
            _light.SetClientLight(intesity);
        }
    }


    [ServerRpc(RequireOwnership = false)]
    public void LoadClientTotalTimeServerRPC()
    {
        // Sends the saved total time as stored; the ClientRpc applies it on every peer, the host
        // included.
        long value = SaveSystem.LoadData<long>("TotalTimer");
        LoadClientTotalTimeClientRPC(value);
    }

    [ClientRpc]
    void LoadClientTotalTimeClientRPC(long value)
    {
        Timer.Instance.SetClientTotalTime(value);
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientRunTimeServerRPC()
    {
        var value = SaveSystem.LoadData<long>("RunTimer");
        // When the timer's LoadClientRunTimer flag is off, the client receives 0 and its run time
        // starts from zero.
        if(!Timer.Instance.LoadClientRunTimer)
        {
            value = 0;
        }
        LoadClientRunTimeClientRPC(value);
    }

    [ClientRpc]
    public void LoadClientRunTimeClientRPC(long value)
    {
        Timer.Instance.SetClientRunTime(value);
    }

    [ServerRpc(RequireOwnership = false)]
    public void ResetRunServerRPC()
    {
        ResetRunClientRPC();
    }


    [ClientRpc]
    private void ResetRunClientRPC()
    {
        // Each peer starts the timer's delayed restart as a coroutine hosted on this object.
        StartCoroutine(Timer.Instance.RestartRunWithDelay());
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientSpeedRunModeServerRPC()
    {
        // Reuses the speedrun ClientRpc to push the host's current mode to the client.
        SetSpeedRunModeClientRPC(GameManager.Instance.SpeedRunMode);
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetSpeedRunModeServerRPC(bool value)
    {
        SetSpeedRunModeClientRPC(value);
    }


    [ClientRpc]
    private void SetSpeedRunModeClientRPC(bool value)
    {
        GameManager.Instance.SetSpeedrunMode(value);
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientGameJustCompletedServerRPC()
    {
        // A missing key is sent as false, so the client always receives a value.
        if (SaveSystem.KeyExist("GameJustCompleted"))
        {
            SetGameJustCompletedClientRPC(SaveSystem.LoadData<bool>("GameJustCompleted"));
        }
        else
        {
            SetGameJustCompletedClientRPC(false);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetGameJustCompletedServerRPC(bool value)
    {
        SetGameJustCompletedClientRPC(value);
    }

    [ClientRpc]
    private void SetGameJustCompletedClientRPC(bool value)
    {
        GameManager.Instance.GameJustCompleted = value;
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadClientDLCTimeLineShownServerRPC()
    {
        // Same default rule: with no saved key, the client gets false.
        if (SaveSystem.KeyExist("DLCTimeLineShown"))
        {
            SetDLCTimeLineShownClientRPC(SaveSystem.LoadData<bool>("DLCTimeLineShown"));
        }
        else
        {
            SetDLCTimeLineShownClientRPC(false);
        }
    }


    [ServerRpc(RequireOwnership = false)]
    public void SetDLCTimeLineShownServerRPC(bool value)
    {
        SetDLCTimeLineShownClientRPC(value);
    }

    [ClientRpc]
    private void SetDLCTimeLineShownClientRPC(bool value)
    {
        GameManager.Instance.DLCTimeLineShown = value;
    }

    [ServerRpc(RequireOwnership = false)]
    public void UnloadSceneServerRPC(string scene)
    {
        // Runs the unload on the server through the transition system.
        TransitionSystem.Instance.UnloadScene(scene);
    }

    [ClientRpc]
    public void SetFSMStateClientRPC(string state)
    {
        // The client takes the host's state and then re-enables the event manager that belongs to
        // it.
        if (IsHost) return;
        GameManager.Instance.SetFSMState(state);
        UIManager.Instance.EnableCurrentEventManager();
    }

    [ServerRpc(RequireOwnership = false)]
    public void InvokeUISubmitServerRPC()
    {
        // Relays a UI submit press through the server, so the event fires on both peers.
        InvokeUISubmitClientRPC();
    }

    [ClientRpc]
    private void InvokeUISubmitClientRPC()
    {
        UIManager.Instance.UISubmitDown?.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void InvokeUICancelDownServerRPC()
    {
        InvokeUICancelDownClientRPC();
    }

    [ClientRpc]
    private void InvokeUICancelDownClientRPC()
    {
        UIManager.Instance.UICancelDown?.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void InvokeUICancelUpServerRPC()
    {
        InvokeUICancelUpClientRPC();
    }

    [ClientRpc]
    private void InvokeUICancelUpClientRPC()
    {
        UIManager.Instance.UICancelUp?.Invoke();
    }

    [ServerRpc(RequireOwnership = false)]
    public void LoadCLientMolesServerRPC()
    {
        // Sends the host's current mole index.
        LoadCLientMolesClientRPC(MoleOrderController.Instance._currentMole);
    }

    [ClientRpc]
    void LoadCLientMolesClientRPC(int currentMole)
    {
        if (IsHost) return;
        MoleOrderController.Instance.LoadClientMoles(currentMole);
    }

    [ServerRpc(RequireOwnership = false)]
    public void DiskLeftServerRPC()
    {
        DiskLeftClientRPC();
    }

    [ClientRpc]
    private void DiskLeftClientRPC()
    {
        // Both peers play the same disk animation; the left button passes 1 and the right passes
        // -1.
        StartCoroutine(Jukebox.Instance.DiskAnimation(1));
    }

    [ServerRpc(RequireOwnership = false)]
    public void DiskRightServerRPC()
    {
        DiskRightClientRPC();
    }

    [ClientRpc]
    private void DiskRightClientRPC()
    {
        StartCoroutine(Jukebox.Instance.DiskAnimation(-1));
    }

    [ServerRpc(RequireOwnership = false)]
    public void ChangeTrackServerRPC(int direction)
    {
        // Forwards the direction unchanged, so both peers step their jukebox tracks in the same
        // way.
        ChangeTrackClientRPC(direction);
    }

    [ClientRpc]
    private void ChangeTrackClientRPC(int direction)
    {
        Jukebox.Instance.ChangeTrack(direction);
    }

    [ServerRpc(RequireOwnership = false)]
    public void UnselectTimeTrialServerRPC()
    {
        UnselectTimeTrialClientRPC();
    }

    [ClientRpc]
    private void UnselectTimeTrialClientRPC()
    {
        // Raises UnselectTimeTrial on every peer.
        UnselectTimeTrial.Invoke();
    }

    [ClientRpc]
    public void SetHostNameClientRPC(string name)
    {
        // The host already knows its own name and only clients store it.
        if (NetworkManager.Singleton.IsHost) return;
        EOSLobby.Instance.SetHostName(name);
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetClientNameServerRPC(string name)
    {
        // Runs on the server, so the host's lobby records the client's name.
        EOSLobby.Instance.SetClientName(name);
    }

    public IEnumerator ShowNewTimeTrialNotificationWithDelay()
    {
        // Waits until HasLoaded turns true, then another half second, before notifying the client.
        yield return new WaitUntil(() => HasLoaded.Value);
        yield return new WaitForSeconds(0.5f);
        NewTimeTrialNotificationClientRPC();
    }
    [ClientRpc]
    private void NewTimeTrialNotificationClientRPC()
    {
        if (IsHost) return;
        CollectablesManager.Instance.ShowNewTimeTrialNotification();
    }

    public IEnumerator AllTimeTrialsAchievementWithDelay()
    {
        yield return new WaitUntil(() => HasLoaded.Value);
        yield return new WaitForSeconds(0.5f);
        AllTimeTrialsAchievementClientRPC();
    }


    [ClientRpc]
    private void AllTimeTrialsAchievementClientRPC()
    {
        if (IsHost) return;
        // Finds the first achievement notification for AllTrials, shows its data, and clears the
        // flag that requested it.
        NotificationManager.Instance.ShowNotification(CollectablesManager.Instance._achievementsNotifications.Find((AchievementNotification n) => n.Achievement == Achievements.AllTrials).Data);
        CollectablesManager.Instance._showNewAllTimeTrialsAchievement = false;
    }
    public IEnumerator AllPlatinumsAchievementWithDelay()
    {
        yield return new WaitUntil(() => HasLoaded.Value);
        yield return new WaitForSeconds(0.5f);
        AllPlatinumsAchievementClientRPC();
    }


    [ClientRpc]
    private void AllPlatinumsAchievementClientRPC()
    {
        if (IsHost) return;
        // Same pattern for AllPlatinum.
        NotificationManager.Instance.ShowNotification(CollectablesManager.Instance._achievementsNotifications.Find((AchievementNotification n) => n.Achievement == Achievements.AllPlatinum).Data);
        CollectablesManager.Instance._showNewAllPlatinumAchievement = false;
    }
    [ServerRpc(RequireOwnership = false)]
    public void PauseServerRPC()
    {
        // Does nothing while pausing is disabled.
        if (!Pause.Instance.PauseEnabled)
        {
            return;
        }

        // When not paused, it opens the pause. When paused outside a time trial, it reloads the
        // saved scene instead of unpausing. During a time trial, it sends the Pause event again.
        if (!Pause.Instance.Paused)
        {
            GameManager.Instance.SendEvent(UIStateMachineEvents.Pause);
            return;
        }
        else
        {
            if (!GameManager.Instance.IsInTimeTrial)
            {
                GameManager.Instance.LoadSavedScene();
                return;
            }
            else
            {
                GameManager.Instance.SendEvent(UIStateMachineEvents.Pause);
                return;
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void TimeLinePlayedServerRPC(string timelineName)
    {
        // Sends the timeline to clients only when its played flag exists and is true in the host's
        // save.
        if(SaveSystem.KeyExist(timelineName + "_TimelinePlayed") && SaveSystem.LoadData<bool>(timelineName + "_TimelinePlayed"))
        {
            TimeLinePlayedClientRPC(timelineName);
        }
    }

    [ClientRpc]
    void TimeLinePlayedClientRPC(string timelineName)
    {
        if (IsHost) return;
        // Returns quietly when the object is absent in the client's scene. If found, it plays the
        // ElectricTimelinePlayer in its children.
        var _timeline = GameObject.Find(timelineName);
        if(_timeline == null)
        {
            return;
        }
        var _player = _timeline.transform.GetComponentInChildren<ElectricTimelinePlayer>();
        if( _player != null)
        {
            _player.PlayTimeline();
        }
    }

    #endregion
}

/*
 * Runs a two-player online session over Epic Online Services and Netcode for GameObjects. Hosting
 * creates a two-member public lobby whose bucket id is a random six-character code, which is shown
 * and copied to the clipboard, and then starts the transport in host mode. Joining waits for the
 * player to type a code, searches lobbies by that bucket, and starts the transport as a client
 * aimed at the found lobby's owner. The flags _waitingForClient (host side) and _isConnecting
 * (client side) record which flow is pending; the cancel input, the search callback and the
 * connect callback read and reset them. Scene and game-state handlers show or hide the buttons,
 * the code and the name labels, and failures appear through a localized connection-lost message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using PlayEveryWare.EpicOnlineServices;
using PlayEveryWare.EpicOnlineServices.Samples;
using PlayEveryWare.EpicOnlineServices.Samples.Steam;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Epic.OnlineServices;
using Epic.OnlineServices.Lobby;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using LobbyPermissionLevel = Epic.OnlineServices.Lobby.LobbyPermissionLevel;

public class EOSLobby : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Start; later instances leave it unchanged.
    /// EOSLoginController reaches ConnectionLost and InstantHideConnectionLostError through it.
    /// </summary>
    public static EOSLobby Instance;
    
    public ulong LobbyID;

    /// <summary>
    /// Alphabet for GenerateRandomCode: 36 symbols, so a six-character code has 36^6 =
    /// 2,176,782,336 possible values.
    /// </summary>
    private string characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    
    [SerializeField] private Button _hostButton;

    [SerializeField] private Button _clientButton;

    [SerializeField] private TMP_InputField _lobbyIdInputField;

    [SerializeField] private Text _lobbyIdDisplay;

    [SerializeField] private RawImage _hostImageDisplay;
    [SerializeField] private TMP_Text _hostNameDisplay;
    [SerializeField] private TMP_Text _hostNameLowerDisplay;
    
    [SerializeField] private RawImage _clientImageDisplay;
    [SerializeField] private TMP_Text _clientNameDisplay;
    [SerializeField] private TMP_Text _clientNameLowerDisplay;

    [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent _wrongCodeErrorDisplay;

    [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent _connectionLostErrorDisplay;

    /// <summary>
    /// Game states in which the lower name labels replace the upper ones; read by
    /// ChangeNameDisplayWithGameState.
    /// </summary>
    [SerializeField] private List<GameStates> _showLowerNameDisplay;
    
    
    private NetworkManager _networkManager;
    private EOSTransport _transport;
    private EOSTransportManager _transportManager;
    private EOSLobbyManager _lobbyManager;

    /// <summary>
    /// Set by StartClient and cleared on connect, on a successful client start, or by the cancel
    /// input. UIUpdateSearchResults ignores search results once it is false.
    /// </summary>
    private bool _isConnecting;
    public bool IsConnecting
    {
        get => _isConnecting;
        set => _isConnecting = value;
    }

    /// <summary>
    /// Set by StartHost and cleared when a remote client connects, when hosting fails, or by the
    /// cancel input.
    /// </summary>
    private bool _waitingForClient;
    public bool WaitingForClient
    {
        get => _waitingForClient;
        set => _waitingForClient = value;
    }

    private bool _isConnected;
    public bool IsConnected => _isConnected;

    /// <summary>
    /// Keeps WaitForCode paused until OnInputFieldEndEdit sees a six-character entry.
    /// </summary>
    private bool _waitingForCode;
    /// <summary>
    /// Stored so the cancel path can stop a pending code wait. It is reassigned each time
    /// WaitForCode restarts after a failed search.
    /// </summary>
    private Coroutine _waitForCodeCoroutine;
    /// <summary>
    /// Kept as a field so OnDestroy can remove the same delegate that Start added.
    /// </summary>
    private UnityEngine.Events.UnityAction<string> _lobbyIdEndEdit;

    private EOSUserInfoManager _userInfoManager;

    private void Awake()
    {
        _hostButton.onClick.AddListener(() => { StartHost(); });

        _clientButton.onClick.AddListener(() => { StartClient(); });
    }

    private void Start()
    {
        // Managers are fetched before the connect callback is registered because that callback
        // uses them.
        _userInfoManager = EOSManager.Instance.GetOrCreateManager<EOSUserInfoManager>();
        
        SceneManager.sceneLoaded += OnSceneLoaded;

        StaticInstance<UIManager>.Instance.UICancelDown += CancelConnection;
        StaticInstance<GameManager>.Instance.OnGameStateChange.AddListener(ChangeNameDisplayWithGameState);

        _transportManager = EOSManager.Instance.GetOrCreateManager<EOSTransportManager>();
        _lobbyManager = EOSManager.Instance.GetOrCreateManager<EOSLobbyManager>();
        _networkManager = NetworkManager.Singleton;
        _transport = _networkManager.GetComponent<EOSTransport>();
        
        if(Instance == null)
            Instance = this;
        
        // Fires on both sides. The host skips its own local client id, so only a remote join
        // clears _waitingForClient, hides the code and sends the host's name by RPC. On a client
        // the callback ends the connecting state and sends the client's name to the server.
        _networkManager.OnClientConnectedCallback += (id) =>
        {
            if (NetworkManager.Singleton.IsHost)
            {
                if(id == NetworkManager.Singleton.LocalClientId) 
                    return;
                
                _waitingForClient = false;
                _lobbyIdDisplay.gameObject.SetActive(false);
                NetworkSingleton<PlayerManager>.Instance.SetHostNameClientRPC(GetUsername());
            }
            else
            {
                _isConnecting = false;
                SetClientName(GetUsername());
                _clientNameDisplay.gameObject.SetActive(true);
                // Sends the label's text, which SetClientName has just set.
                NetworkSingleton<PlayerManager>.Instance.SetClientNameServerRPC(_clientNameDisplay.text);
            }
        };

        // The submitted string is ignored; OnInputFieldEndEdit reads the field itself.
        _lobbyIdEndEdit = (a) => { OnInputFieldEndEdit(_lobbyIdInputField); };
        _lobbyIdInputField.onEndEdit.AddListener(_lobbyIdEndEdit);
        // Unloading any scene other than the multiplayer popup goes through HideUsers, which can
        // end the session.
        SceneManager.sceneUnloaded += HideUsers;
    }

    private void ChangeNameDisplayWithGameState(GameStates state)
    {
        // The lower labels are shown exactly when the state is in the list; otherwise the upper
        // ones are shown.
        if (_showLowerNameDisplay.Contains(state))
        {
            _hostNameDisplay.gameObject.SetActive(false);
            _clientNameDisplay.gameObject.SetActive(false);
            _hostNameLowerDisplay.gameObject.SetActive(true);
            _clientNameLowerDisplay.gameObject.SetActive(true);
        }
        else
        {
            _hostNameDisplay.gameObject.SetActive(true);
            _clientNameDisplay.gameObject.SetActive(true);
            _hostNameLowerDisplay.gameObject.SetActive(false);
            _clientNameLowerDisplay.gameObject.SetActive(false);
        }
    }
    
    private void OnDestroy()
    {
        _lobbyIdInputField.onEndEdit.RemoveListener(_lobbyIdEndEdit);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= HideUsers;
    }

    private void OnInputFieldEndEdit(TMP_InputField input)
    {
        // Six matches the length of generated codes. Ending an edit with, for example, "AB12C"
        // leaves the wait running, so the player must keep typing.
        if (input.text.Length == 6)
        {
            _waitingForCode = false;
        }
    }

    private void CancelConnection()
    {
        StartCoroutine(CancelInputWithDelay());
    }

    /// <summary>
    /// After a quarter-second wait it checks both flows in turn. A client still entering or
    /// searching for a code goes back to the play menu. A host still waiting for a client also
    /// shuts down networking and leaves the lobby. If neither flag is set, nothing happens.
    /// </summary>
    private IEnumerator CancelInputWithDelay()
    {
        yield return new WaitForSeconds(0.25f);
        if (_isConnecting)
        {
            _isConnected = false;
            _isConnecting = false;
            StopCoroutine(_waitForCodeCoroutine);
            _lobbyIdInputField.gameObject.SetActive(false);
            _hostNameDisplay.gameObject.SetActive(false);
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.PlayMenu);
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.CharacterSelection);
        }

        if (_waitingForClient)
        {
            // The online flag is cleared before shutdown, so OnSceneLoaded later treats
            // CharacterSelection as offline.
            NetworkSingleton<PlayerManager>.Instance.IsOnline.Value = false;
            NetworkManager.Singleton.Shutdown();
            EOSManager.Instance.GetOrCreateManager<EOSLobbyManager>().LeaveLobby(null);
            HideUsers(SceneManager.GetActiveScene());
            _lobbyIdDisplay.gameObject.SetActive(false);
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.PlayMenu);
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.CharacterSelection);
            _waitingForClient = false;
        }
    }

    public bool IsNetworked()
    {
        // True only while a host waits for a client or a client is still connecting; false once
        // connected or cancelled.
        return _waitingForClient || _isConnecting;
    }

    /// <summary>
    /// While the code field has keyboard focus the request is refused and false is returned, so
    /// typing into the field cannot start hosting.
    /// </summary>
    public bool StartHost()
    {
        if (_lobbyIdInputField.isFocused)
            return false;

        InstantHideConnectionLostError();
        NetworkSingleton<PlayerManager>.Instance.StartNetworking();

        _waitingForClient = true;

        _lobbyIdInputField.gameObject.SetActive(false);

        // The code doubles as the lobby's bucket id, which is what joining players search on.
        _lobbyIdDisplay.text = GenerateRandomCode();
        GUIUtility.systemCopyBuffer = _lobbyIdDisplay.text;
        _lobbyIdDisplay.gameObject.SetActive(true);
        _hostButton.gameObject.SetActive(false);
        _clientButton.gameObject.SetActive(false);

        SetHostName(GetUsername());
        _hostNameDisplay.gameObject.SetActive(true);

        // Publicly advertised, with the bucket set to the code, so a client's
        // SearchByAttribute("bucket", code) can find it. Two members is the host plus one client.
        Lobby lobbyDetails = new Lobby();
        lobbyDetails.LobbyOwner = EOSManager.Instance?.GetProductUserId();
        lobbyDetails.LobbyPermissionLevel = LobbyPermissionLevel.Publicadvertised;
        lobbyDetails.BucketId = _lobbyIdDisplay.text;
        lobbyDetails.MaxNumLobbyMembers = 2;

        // Runs asynchronously; the host transport starts only in CreateLobbyCompleted, after the
        // lobby exists.
        _lobbyManager.CreateLobby(lobbyDetails, CreateLobbyCompleted);

        return true;
    }

    private void CreateLobbyCompleted(Result result)
    {
        if (result != Result.Success)
        {
            Debug.LogError($"Failed to create lobby [{result}]");
            StartCoroutine(HostingFailed(result));
            return;
        }

        // A failure in either step goes to HostingFailed. When the lobby succeeded but the
        // transport did not, the error shown carries the Success result's value.
        if (!_transportManager.StartHost())
        {
            Debug.LogError("Failed to start NGO in host mode");
            StartCoroutine(HostingFailed(result));
            return;
        }

        // Points the host's own transport at its own product user id.
        _transport.ServerUserIdToConnectTo = EOSManager.Instance?.GetProductUserId();
    }

    /// <summary>
    /// Leaves the lobby only if one exists. Teardown exceptions are logged so that the coroutine
    /// still waits three seconds, opens the multiplayer popup and hides the error.
    /// </summary>
    private IEnumerator HostingFailed(Result result)
    {
        try
        {
            _waitingForClient = false;
            if (_lobbyManager.GetCurrentLobby() != null)
                _lobbyManager.LeaveLobby(null);

            ConnectionLost((int)result);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        yield return new WaitForSeconds(3);
        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.MultiplayerPopup);
        InstantHideConnectionLostError();
    }

    /// <summary>
    /// Each of the six characters comes from UnityEngine.Random.Range(0, 36), which returns 0 to
    /// 35, so every index is valid. Codes are not checked against existing lobbies.
    /// </summary>
    private string GenerateRandomCode()
    {
        string result = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            result += characters[UnityEngine.Random.Range(0, characters.Length)];
        }
        return result;
    }

    public void StartClient()
    {
        if (_lobbyIdInputField.isFocused)
            return;

        InstantHideConnectionLostError();
        NetworkSingleton<PlayerManager>.Instance.StartNetworking();
        
        _isConnecting = true;
        _lobbyIdInputField.text = "";
        _hostButton.gameObject.SetActive(false);
        _clientButton.gameObject.SetActive(false);
        _lobbyIdInputField.gameObject.SetActive(true);
        _lobbyIdInputField.Select();
        _waitForCodeCoroutine = StartCoroutine(WaitForCode());
    }

    /// <summary>
    /// Pauses until a six-character code is submitted, waits one more second, then searches. Each
    /// restart clears the field and gives it focus again.
    /// </summary>
    private IEnumerator WaitForCode()
    {
        _waitingForCode = true;
        _lobbyIdInputField.text = "";
        _lobbyIdInputField.Select();
        _lobbyIdInputField.ActivateInputField();

        yield return new WaitWhile(() => _waitingForCode);
        yield return new WaitForSeconds(1);

        SearchByBucketAttributeEndEdit(_lobbyIdInputField.text);
        yield return new WaitForSeconds(0.1f);
    }

    void SearchByBucketAttributeEndEdit(string searchAttributeValue)
    {
        // Uppercased so lowercase input matches generated codes, which contain only uppercase
        // letters and digits.
        searchAttributeValue = searchAttributeValue.ToUpperInvariant();
        Debug.Log("BUCKET: " + searchAttributeValue);
        _lobbyManager.SearchByAttribute("bucket", searchAttributeValue, UIUpdateSearchResults);
        Debug.Log("Searching");
    }

    /// <summary>
    /// A search that finishes after a cancel is ignored. Only the first result is examined: a
    /// non-null lobby makes the client connect to its owner and return. A null entry or an empty
    /// result shows the wrong-code error, which restarts the code wait.
    /// </summary>
    private void UIUpdateSearchResults(Result result)
    {
        Debug.Log("Waiting Reult");
        if (!_isConnecting)
            return;

        var lobbyNameInput = _lobbyIdInputField.text.ToUpperInvariant();

        if (result != Result.Success)
        {
            Debug.LogError($"Failed to search for lobby with name {lobbyNameInput} [{result.ToString()}]");
            ShowLobbySearchFailedError(result);
            return;
        }

        foreach (KeyValuePair<Lobby, LobbyDetails> kvp in _lobbyManager.GetSearchResults())
        {
            Debug.Log(string.Format("Key = {0}, Value = {1}", kvp.Key, kvp.Value));
            if (kvp.Key != null)
            {
                Debug.LogError($"Lobby with name {lobbyNameInput} found");
                // The transport needs the owner's product user id set before StartClient.
                _transport.ServerUserIdToConnectTo = kvp.Key.LobbyOwner;
                if (_transportManager.StartClient())
                {
                    _lobbyIdInputField.gameObject.SetActive(false);
                    _isConnecting = false;
                    _isConnected = true;
                    Debug.Log($"Connected to player {kvp.Key.LobbyOwner?.ToString()}");
                    // LoadScene uses single mode, replacing the current scenes; OnSceneLoaded then
                    // handles CharacterSelection.
                    SceneManager.LoadScene("CharacterSelection");
                    // Start already subscribed OnSceneLoaded, so it is taken off first and the
                    // handler runs once per load.
                    SceneManager.sceneLoaded -= OnSceneLoaded;
                    SceneManager.sceneLoaded += OnSceneLoaded;
                }

                return;
            }

            Debug.LogError($"Lobby with name {lobbyNameInput} not found");
            ShowWrongCodeError();
            return;
        }
        
        Debug.LogError($"Lobby with name {lobbyNameInput} not found");
        ShowWrongCodeError();
    }
    
    private void ShowLobbySearchFailedError(Result result)
    {
        // Passing false keeps the names and buttons visible. The code wait restarts and the
        // message hides after three seconds.
        ConnectionLost((int)result, false);
        _waitForCodeCoroutine = StartCoroutine(WaitForCode());
        StartCoroutine(WaitAndHideConnectionLostError());
    }

    private IEnumerator WaitAndHideConnectionLostError()
    {
        yield return new WaitForSeconds(3);
        InstantHideConnectionLostError();
    }

    private void ShowWrongCodeError()
    {
        // WaitForCode clears the field, so the message stays until the player types the first
        // character of the next attempt.
        _wrongCodeErrorDisplay.gameObject.SetActive(true);
        _waitForCodeCoroutine = StartCoroutine(WaitForCode());
        StartCoroutine(HideWrongCodeError());

        // When the multiplayer popup scene is not loaded, the message is also hidden once the game
        // leaves the CharacterSelect state.
        if (!SceneManager.GetSceneByName(Scenes.MultiplayerPopup.ToString()).isLoaded)
        {
            StartCoroutine(HideWrongCodeErrorWhenSceneChanged());
        }
    }

    private IEnumerator HideWrongCodeError()
    {
        yield return new WaitWhile(() => _lobbyIdInputField.text == "");
        
        _wrongCodeErrorDisplay.gameObject.SetActive(false);
        
        StopCoroutine(HideWrongCodeErrorWhenSceneChanged());
    }

    private IEnumerator HideWrongCodeErrorWhenSceneChanged()
    {
        yield return new WaitWhile(() => StaticInstance<GameManager>.Instance.CurrentState == GameStates.CharacterSelect);
        
        _wrongCodeErrorDisplay.gameObject.SetActive(false);
        
        StopCoroutine(HideWrongCodeError());
    }
    
    /// <summary>
    /// With hideAllUI set, the lobby UI is hidden first. If the message is already visible, it and
    /// its code are left as they are, so a later error does not overwrite the first. The code is
    /// written only when the localized string has an "errorCode" IntVariable.
    /// </summary>
    public void ConnectionLost(int errorCode, bool hideAllUI = true)
    {
        if (hideAllUI)
            HideAllUI();
        
        if(_connectionLostErrorDisplay.gameObject.activeSelf)
            return;

        if (_connectionLostErrorDisplay.StringReference.TryGetValue("errorCode", out IVariable variable))
        {
            if (variable is IntVariable intVariable)
                intVariable.Value = errorCode;
        }
        
        _connectionLostErrorDisplay.gameObject.SetActive(true);
    }

    public void InstantHideConnectionLostError()
    {
        _connectionLostErrorDisplay.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Hides the message once the game state is no longer MainMenu.
    /// </summary>
    public IEnumerator HideConnectionLostError()
    {
        yield return new WaitWhile(() => StaticInstance<GameManager>.Instance.CurrentState == GameStates.MainMenu);
        
        _connectionLostErrorDisplay.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// For CharacterSelection, an online session returns early and offline play calls ShowBasicUI.
    /// PlayMenu changes nothing. Any other scene clears _isConnected and hides the lobby controls
    /// but leaves the names.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "CharacterSelection")
        {
            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                return;
            
            ShowBasicUI();
        }
        else if (scene.name == Scenes.PlayMenu.ToString())
        {
            return;
        }
        else
        {
            _isConnected = false;
            _hostButton.gameObject.SetActive(false);
            _lobbyIdDisplay.gameObject.SetActive(false);
            _clientButton.gameObject.SetActive(false);
            _lobbyIdInputField.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A visible host image is taken as a live session, so networking is shut down and the lobby
    /// left before all UI is hidden.
    /// </summary>
    private void HideUsers(Scene scene)
    {
        if (scene.name == Scenes.MultiplayerPopup.ToString())
            return;
        
        if (_hostImageDisplay.gameObject.activeInHierarchy)
        {
            NetworkManager.Singleton.Shutdown();
            EOSManager.Instance.GetOrCreateManager<EOSLobbyManager>().LeaveLobby(null);
        }

        HideAllUI();
    }
    
    /// <summary>
    /// With hideNames false, only the buttons, the code display and the input field are hidden.
    /// </summary>
    public void HideAllUI(bool hideNames = true)
    {
        if (hideNames)
        {
            _hostImageDisplay.gameObject.SetActive(false);
            _hostNameDisplay.gameObject.SetActive(false);
            _hostNameLowerDisplay.gameObject.SetActive(false);
            _clientImageDisplay.gameObject.SetActive(false);
            _clientNameDisplay.gameObject.SetActive(false);
            _clientNameLowerDisplay.gameObject.SetActive(false);
        }
        
        _hostButton.gameObject.SetActive(false);
        _lobbyIdDisplay.gameObject.SetActive(false);
        _clientButton.gameObject.SetActive(false);
        _lobbyIdInputField.gameObject.SetActive(false);
    }

    public void ShowBasicUI()
    {
    }

    /// <summary>
    /// Takes the name from the store the game is running under: the Epic display name or the Steam
    /// persona name, otherwise "Unknown".
    /// </summary>
    private string GetUsername()
    {
        switch (StaticInstance<ShopSelector>.Instance.CurrentShop)
        {
            case ShopSelector.Shops.Epic:
                return _userInfoManager.GetLocalUserInfo().DisplayName;
            case ShopSelector.Shops.Steam:
                return SteamFriends.GetPersonaName();
        }

        return "Unknown";
    }

    /// <summary>
    /// Fills both labels but activates only the upper one; ChangeNameDisplayWithGameState decides
    /// which pair shows.
    /// </summary>
    public void SetHostName(string name)
    {
        _hostNameDisplay.text = name;
        _hostNameLowerDisplay.text = name;
        _hostNameDisplay.gameObject.SetActive(true);
    }

    public void SetClientName(string name)
    {
        _clientNameDisplay.text = name;
        _clientNameLowerDisplay.text = name;
        _clientNameDisplay.gameObject.SetActive(true);
    }
}

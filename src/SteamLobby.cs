/*
 * Links Steam lobbies to Netcode for a two-player session. The host button creates a friends-only
 * lobby; on success the host stores its own Steam ID under HostAddress, starts the Netcode host
 * and opens the invite overlay. A join by typed lobby ID or by a Steam invite ends in
 * OnLobbyEntered, where a non-host loads CharacterSelection, reads the host ID from the lobby and
 * starts a client. Each client connection calls SetUsers to show names and avatars, and every
 * scene unload calls HideUsers.
 */
using System.Collections;
using Netcode.Transports;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SteamLobby : MonoBehaviour
{
    /// <summary>
    /// Set in Start only when Steam is initialized and no instance exists yet; otherwise it stays
    /// null.
    /// </summary>
    public static SteamLobby Instance;

    // Callbacks
    protected Callback<LobbyCreated_t> LobbyCreated;
    /// <summary>
    /// The Callback handles are kept in fields so the registrations made in Start stay referenced
    /// for the component's lifetime.
    /// </summary>
    protected Callback<GameLobbyJoinRequested_t> JoinRequest;
    protected Callback<LobbyEnter_t> LobbyEntered;
    protected Callback<AvatarImageLoaded_t> ImageLoaded;
    protected Callback<GameOverlayActivated_t> SteamUI;
    protected Callback<LobbyChatUpdate_t> LobbyChatUpdated;
    /// <summary>
    /// Steam ID of the lobby last entered. SetUsers, GetPlayerIcon and HideUsers read it, so it has
    /// meaning only after OnLobbyEntered.
    /// </summary>
    public ulong LobbyID;

    /// <summary>
    /// Lobby data key under which the host publishes its own Steam user ID; clients parse it as the
    /// transport target.
    /// </summary>
    private const string _hostAddressKey = "HostAddress";
    private NetworkManager _networkManager;

    [SerializeField] private Button _hostButton;

    [SerializeField] private Button _clientButton;

    [SerializeField] private TMP_InputField _steamIdInputField;
    [SerializeField] private Text _lobbyNameDisplay;

    [SerializeField] private RawImage _hostImageDisplay;
    [SerializeField] private TMP_Text _hostNameDisplay;


    [SerializeField] private RawImage _clientImageDisplay;
    [SerializeField] private TMP_Text _clientNameDisplay;

    private void Awake()
    {
        _hostButton.onClick.AddListener(() =>
        {
            // Asks for a friends-only lobby of at most 2 members; the result arrives later in
            // OnLobbyCreated.
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 2);
        });

        _clientButton.onClick.AddListener(() =>
        {
            // Empty or non-numeric input is ignored. For example, "12ab" fails TryParse and no
            // join is attempted.
            if (!ulong.TryParse(_steamIdInputField.text, out _)) return;
            Debug.Log(ulong.Parse(_steamIdInputField.text));
            SteamMatchmaking.JoinLobby(new CSteamID(ulong.Parse(_steamIdInputField.text)));
        });
    }

    private void Start()
    {
        _networkManager = NetworkManager.Singleton;
        // Without Steam initialized, Start returns before setting Instance or registering any
        // callback, so no result handler runs.
        if (!SteamManager.Initialized) return;
        if (Instance == null)
            Instance = this;
        _networkManager.OnClientConnectedCallback += (id) => SetUsers();
        SceneManager.sceneUnloaded += HideUsers;
        LobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        JoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        LobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        LobbyChatUpdated = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdated);
        ImageLoaded = Callback<AvatarImageLoaded_t>.Create(OnImageLoaded);
        SteamUI = Callback<GameOverlayActivated_t>.Create(OnSteamUI);
    }
    private void OnLobbyCreated(LobbyCreated_t callback)
    {
        // On failure nothing happens and no host is started.
        if (callback.m_eResult != EResult.k_EResultOK) return;

        // Ends any running Netcode session before starting again as host.
        _networkManager.Shutdown();
        Debug.Log("Lobby Created");

        _steamIdInputField.text = callback.m_ulSteamIDLobby.ToString();

        SteamMatchmaking.SetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), _hostAddressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), "name", SteamFriends.GetPersonaName().ToString() + "'s Lobby");

        // Reads back the value just written, so the host's transport target is its own Steam ID.
        _networkManager.GetComponent<SteamNetworkingSocketsTransport>().ConnectToSteamID = ulong.Parse(SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), _hostAddressKey));
        _networkManager.StartHost();
        SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(callback.m_ulSteamIDLobby));
    }
    private void OnJoinRequest(GameLobbyJoinRequested_t callback)
    {
        Debug.Log("Join Lobby Requested");
        SteamMatchmaking.JoinLobby(callback.m_steamIDLobby);
    }
    /// <summary>
    /// Runs for host and client alike whenever this user enters a lobby, including one it just
    /// created; the host returns after showing the lobby name.
    /// </summary>
    private void OnLobbyEntered(LobbyEnter_t callback)
    {
        _hostButton.gameObject.SetActive(false);
        _clientButton.gameObject.SetActive(false);
        LobbyID = callback.m_ulSteamIDLobby;
        _lobbyNameDisplay.text = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), "name");
        if (_networkManager.IsHost) return;
        _networkManager.Shutdown();
        SceneManager.LoadScene("CharacterSelection");
        // The handler is added just after LoadScene. The load finishes later, so OnSceneLoaded
        // still receives it and then unsubscribes itself.
        SceneManager.sceneLoaded += OnSceneLoaded;

        Debug.Log("Joined Lobby: " + SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby),
            _hostAddressKey));


        // If HostAddress is missing or not numeric, ulong.Parse throws and no client is started.
        _networkManager.GetComponent<SteamNetworkingSocketsTransport>().ConnectToSteamID = ulong.Parse(SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), _hostAddressKey));
        _networkManager.StartClient();

    }

    private void OnLobbyChatUpdated(LobbyChatUpdate_t callback)
    {
        // Each case matches a single flag value; any other value, including a combination, reaches
        // the default branch.
        switch (callback.m_rgfChatMemberStateChange)
        {
            case 0x0001: Debug.Log($"User {callback.m_ulSteamIDUserChanged} joined the lobby"); break;
            case 0x0002: Debug.Log($"User {callback.m_ulSteamIDUserChanged} left the lobby"); break;
            case 0x0004: Debug.Log($"User {callback.m_ulSteamIDUserChanged} disconnected from the lobby without leaving first"); break;
            case 0x0008: Debug.Log($"User {callback.m_ulSteamIDUserChanged} kicked from the lobby"); break;
            case 0x0010: Debug.Log($"User {callback.m_ulSteamIDUserChanged} kicked and banned from lobby"); break;
            default: Debug.Log($"User {callback.m_ulSteamIDLobby} state changed"); break;
        }



    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

        GameManager.Instance.SetFSMState(GameManager.Instance.GetFSMStateName(scene.name));



        // The handler removes itself, so the state switch runs only for the first load after
        // joining.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnImageLoaded(AvatarImageLoaded_t callback)
    {
        // The avatar goes to the host slot when it is this user's and this user hosts, or when it
        // is another user's and this user is a client; otherwise it goes to the client slot. For
        // example, a client receiving its own avatar fills the client slot.
        if (callback.m_steamID == SteamUser.GetSteamID() && NetworkManager.Singleton.IsHost || callback.m_steamID != SteamUser.GetSteamID() && !NetworkManager.Singleton.IsHost)
        {
            _hostImageDisplay.texture = GetSteamImageAsTexture(callback.m_iImage);

        }
        else
        {
            _clientImageDisplay.texture = GetSteamImageAsTexture(callback.m_iImage);
        }

    }

    /// <summary>
    /// When hosting, fills the host slot from the local user, but only while that slot is still
    /// inactive. A client fills it from lobby member 0 instead. The client slot is filled from
    /// member 1 once the lobby has more than one member.
    /// </summary>
    public void SetUsers()
    {
        SteamMatchmaking.GetNumLobbyMembers(new CSteamID(LobbyID));

        if (_networkManager.IsHost && !_hostImageDisplay.IsActive())
        {
            _hostNameDisplay.text = SteamFriends.GetPersonaName();
            _hostImageDisplay.texture = GetSteamImageAsTexture(SteamFriends.GetLargeFriendAvatar(SteamUser.GetSteamID()));
            _hostNameDisplay.gameObject.SetActive(true);
            _hostImageDisplay.gameObject.SetActive(true);

        }
        else if (!_networkManager.IsHost)
        {
            _hostNameDisplay.text = SteamFriends.GetFriendPersonaName(SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(LobbyID), 0));
            _hostImageDisplay.texture = GetSteamImageAsTexture(GetPlayerIcon(0));
            _hostNameDisplay.gameObject.SetActive(true);
            _hostImageDisplay.gameObject.SetActive(true);

        }

        if (SteamMatchmaking.GetNumLobbyMembers(new CSteamID(LobbyID)) > 1)
        {
            _clientNameDisplay.text = SteamFriends.GetFriendPersonaName(SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(LobbyID), 1));
            _clientImageDisplay.texture = GetSteamImageAsTexture(GetPlayerIcon(1));
            _clientNameDisplay.gameObject.SetActive(true);
            _clientImageDisplay.gameObject.SetActive(true);

        }
    }

    private Texture2D GetSteamImageAsTexture(int iImage)
    {
        Texture2D texture = null;
        bool isValid = SteamUtils.GetImageSize(iImage, out uint width, out uint height);
        if (isValid)
        {
            // The buffer holds 4 bytes per pixel; a 184x184 image needs 135,424 bytes. The method
            // returns null if either the size or the pixel query fails.
            byte[] image = new byte[width * height * 4];
            isValid = SteamUtils.GetImageRGBA(iImage, image, (int)(width * height * 4));
            if (isValid)
            {
                // Linear texture with no mipmaps, whose RGBA32 layout matches the 4-byte-per-pixel
                // buffer passed to LoadRawTextureData.
                texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                texture.LoadRawTextureData(image);
                texture.Apply();
            }
        }

        return texture;
    }

    /// <summary>
    /// Returns Steam's large-avatar image handle for the lobby member at the given index, which
    /// GetSteamImageAsTexture then converts.
    /// </summary>
    private int GetPlayerIcon(int member)
    {
        SteamMatchmaking.GetNumLobbyMembers(new CSteamID(LobbyID));
        return SteamFriends.GetLargeFriendAvatar(SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(LobbyID), member));
    }

    private void OnSteamUI(GameOverlayActivated_t callback)
    {
        // UI input is turned off while the overlay is open and comes back 0.5 seconds after it
        // closes.
        if (callback.m_bActive == 1)
        {
            UIManager.Instance.InputEnabled = false;
        }
        else
        {
            StartCoroutine(WaitForSteamOverlay());
        }
    }
    IEnumerator WaitForSteamOverlay()
    {
        yield return new WaitForSeconds(0.5f);
        UIManager.Instance.InputEnabled = true;
    }

    /// <summary>
    /// Leaves the lobby only if the host avatar is showing, which happens after SetUsers, then
    /// hides all four user widgets.
    /// </summary>
    public void HideUsers(Scene scene)
    {
        if (_hostImageDisplay.gameObject.activeInHierarchy)
        {
            SteamMatchmaking.LeaveLobby(new CSteamID(LobbyID));
            Debug.Log("LeaveLobby");
        }
        _hostImageDisplay.gameObject.SetActive(false);
        _hostNameDisplay.gameObject.SetActive(false);
        _clientImageDisplay.gameObject.SetActive(false);
        _clientNameDisplay.gameObject.SetActive(false);
    }
}

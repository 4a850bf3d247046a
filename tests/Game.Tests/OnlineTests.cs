/*
 * Tests of the online co-op flow. Each test boots the engine, builds the scene objects it needs in
 * code and assigns their private fields by name, then drives them through the shared Loop clock
 * and the host doubles (NetcodeHost, EosHost, SteamHost, RewiredHost, TextMeshProHost). It then
 * asserts on the singletons, on the FSM events GameManager received and on the log. The helpers
 * share state only through the NetworkManager, PlayerManager and EOSLobbyManager singletons, so
 * Boot must run before anything is built, and the lobby UI must exist before Online when a test
 * reads its labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Netcode.Transports;
using PlayEveryWare.EpicOnlineServices;
using PlayEveryWare.EpicOnlineServices.Samples;
using Steamworks;
using TMPro;
using UIControllers;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using ElectricTimelinePlayer = _Scripts.Electric_Objects.ElectricTimelinePlayer;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Online co-op: the co-op menu, EOS login and lobbies, Steam lobbies, direct IP, ping and
    /// disconnect, the host-to-guest sync and the mirrored actions. The network is this one process:
    /// the other peer joins or leaves through NetcodeHost, and a guest is this process started as
    /// client with the values the host syncs.</summary>
    public class OnlineTests : EngineTest
    {
        /// <summary>
        /// Bound to the connection-lost label's errorCode placeholder, so a test can read the code
        /// that label shows. xUnit makes a new class instance per test, so each test gets a fresh
        /// variable; the success cases expect it still at 0.
        /// </summary>
        readonly IntVariable _errorCode = new IntVariable();

        /// <summary>
        /// These shortcuts look up the singletons on every use, so they follow the instances each
        /// test's Boot creates.
        /// </summary>
        static NetworkManager Net => NetworkManager.Singleton;
        static PlayerManager Players => PlayerManager.Instance;
        /// <summary>
        /// GetOrCreateManager creates the lobby manager on first use, so reading it never needs a
        /// separate setup step.
        /// </summary>
        static EOSLobbyManager Lobbies => EOSManager.Instance.GetOrCreateManager<EOSLobbyManager>();
        /// <summary>
        /// True when the event name is among those PlayMakerHost records for GameManager's
        /// PlayMakerFSM, which is how the tests see menu transitions.
        /// </summary>
        static bool Sent(string fsmEvent) => PlayMakerHost.Received(GameManager.Instance.GetComponent<PlayMakerFSM>()).Contains(fsmEvent);
        /// <summary>
        /// Reads the private field by name and reports activeSelf, not activeInHierarchy, so a
        /// label counts as shown even while its parent is inactive.
        /// </summary>
        static bool Shown(Component c, string field) => Get<Component>(c, field).gameObject.activeSelf;

        /// <summary>
        /// Builds a named child of root and sets its own active flag; labels the lobby reveals on
        /// demand are built hidden.
        /// </summary>
        static GameObject Part(GameObject root, string name, bool shown = true)
        {
            GameObject go = Build(name, root);
            go.SetActive(shown);
            return go;
        }

        /// <summary>The boot scene on that store (on Steam, with its client running), with the lobby UI of the persistent scene and the EOS transport.</summary>
        EOSLobby BootLobby(ShopSelector.Shops shop = ShopSelector.Shops.Steam)
        {
            Boot();
            // Only the Steam store starts with the Steam client running; LoginGoesThroughTheStore
            // narrows this further with its own flag.
            SteamHost.ClientRunning = shop == ShopSelector.Shops.Steam;
            // Writes the selector's private store field by reflection, so ShopSelector.Instance
            // reports the store chosen for this test.
            typeof(ShopSelector).GetField("_currentShop", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ShopSelector.Instance, shop);
            // The EOS transport sits on the NetworkManager's object, where the guest test reads
            // ServerUserIdToConnectTo back through GetComponent.
            Net.gameObject.AddComponent<EOSTransport>();
            GameObject root = Build("Lobby");
            // Keeps the lobby UI alive across the CharacterSelection scene load that a successful
            // join causes.
            Object.DontDestroyOnLoad(root);
            var lost = Part(root, "ConnectionLost", false).AddComponent<LocalizeStringEvent>();
            // Ties the error code variable to the label that is also passed in as
            // _connectionLostErrorDisplay below.
            LocalizationHost.AddVariable(lost.StringReference, "errorCode", _errorCode);
            // The empty _showLowerNameDisplay list means no game state uses the lower name labels
            // until a test adds one.
            EOSLobby lobby = Add<EOSLobby>(root,
                ("_hostButton", Part(root, "Host").AddComponent<Button>()),
                ("_clientButton", Part(root, "Join").AddComponent<Button>()),
                ("_lobbyIdInputField", Part(root, "Code", false).AddComponent<TMP_InputField>()),
                ("_lobbyIdDisplay", Part(root, "CodeShown", false).AddComponent<Text>()),
                ("_hostImageDisplay", Part(root, "HostImage", false).AddComponent<RawImage>()),
                ("_hostNameDisplay", Part(root, "HostName", false).AddComponent<TextMeshProUGUI>()),
                ("_hostNameLowerDisplay", Part(root, "HostNameLow", false).AddComponent<TextMeshProUGUI>()),
                ("_clientImageDisplay", Part(root, "ClientImage", false).AddComponent<RawImage>()),
                ("_clientNameDisplay", Part(root, "ClientName", false).AddComponent<TextMeshProUGUI>()),
                ("_clientNameLowerDisplay", Part(root, "ClientNameLow", false).AddComponent<TextMeshProUGUI>()),
                ("_wrongCodeErrorDisplay", Part(root, "WrongCode", false).AddComponent<LocalizeStringEvent>()),
                ("_connectionLostErrorDisplay", lost),
                ("_showLowerNameDisplay", new List<GameStates>()));
            // The root is activated only after every field is set, and one frame is stepped, so
            // the lobby starts with all its references in place.
            root.SetActive(true);
            Loop.Step();
            return lobby;
        }

        /// <summary>The MultiplayerPopup scene's screen with the CharacterSelection screen it leads to.</summary>
        static MultiplayerPopupController BuildPopup(out EventSystem input, out GameObject noController)
        {
            GameObject root = Build("MultiplayerPopup");
            input = Part(root, "EventSystem").AddComponent<EventSystem>();
            // Starts hidden. CheckControllerConnected shows it only on the local path, as
            // CoopMenuButtonsLeadToCharacterSelect asserts.
            noController = Part(root, "NoController", false);
            Add<CheckControllerConnected>(Part(root, "Check"), ("_noControllerWarning", noController));
            GameObject selection = Part(root, "CharacterSelection");
            // The screen the popup leads to, in state CharacterSelect, with the two markers for a
            // penguin already taken.
            Add<CharacterSelectionController>(selection, ("_state", GameStates.CharacterSelect),
                ("_breadTaken", Part(selection, "BreadTaken")), ("_fredTaken", Part(selection, "FredTaken")));
            // The popup is given the EventSystem it turns off while an online choice is being
            // processed.
            var popup = Add<MultiplayerPopupController>(root, ("_eventSystem", input), ("_state", GameStates.PlayMenu));
            root.SetActive(true);
            Loop.Step();
            return popup;
        }

        /// <summary>The Steam ticket login through the game's controller.</summary>
        static void LogIn()
        {
            EOSLoginController.Instance.StartLogin();
            // Fails the test unless the Connect login finishes within Loop.Until's limit of 2.
            Assert.True(Loop.Until(() => EOSLoginController.Instance.CheckIfLoggedIn(), 2));
        }

        /// <summary>This process as the host with its guest joined, or as the guest with the host's synced IsOnline.</summary>
        static void Online(bool host)
        {
            // The host starts and NetcodeHost then connects the other peer, which receives client
            // id 1, as the ping test checks.
            if (host)
            {
                Net.StartHost();
                NetcodeHost.ConnectRemoteClient();
            }
            else
            {
                Net.StartClient();
                // A guest sets IsOnline itself, to the value a host would sync to it.
                Players.IsOnline.Value = true;
            }
        }

        /// <summary>
        /// The handler is found by name, so "Host" calls OnHostClicked. Only Local keeps input on
        /// at once. Host and Join turn it off, log in, and give it back within a second. Host makes
        /// this process the NetworkManager host, and Join leaves the lobby in its connecting state.
        /// </summary>
        [Theory]
        [InlineData("Local")]
        [InlineData("Host")]
        [InlineData("Join")]
        public void CoopMenuButtonsLeadToCharacterSelect(string button)
        {
            EOSLobby lobby = BootLobby();
            MultiplayerPopupController popup = BuildPopup(out EventSystem input, out GameObject noController);

            // Invoke with null arguments because each handler takes no parameters.
            typeof(MultiplayerPopupController).GetMethod("On" + button + "Clicked").Invoke(popup, null);
            Assert.Equal(button == "Local", input.enabled);
            Loop.Seconds(1);

            Assert.True(input.enabled);
            Assert.True(Sent("CharacterSelect"));
            // Only the two online buttons go through the login, so GameManager.IsLoggedIn stays
            // false for Local.
            Assert.Equal(button != "Local", GameManager.Instance.IsLoggedIn);
            Assert.Equal(button == "Local", noController.activeSelf);
            Assert.Equal(button == "Host", Net.IsHost);
            Assert.Equal(button == "Join", lobby.IsConnecting);
        }

        // The players' names move to their lower labels in the states that ask for it.
        [Fact]
        public void NameLabelsFollowTheGameState()
        {
            EOSLobby lobby = BootLobby();
            // Pause is added to the list, so pausing should move the names to their lower labels.
            Get<List<GameStates>>(lobby, "_showLowerNameDisplay").Add(GameStates.Pause);

            GameManager.Instance.ChangeGameState(GameStates.Pause);
            Assert.True(Shown(lobby, "_hostNameLowerDisplay") && !Shown(lobby, "_hostNameDisplay"));

            // Game is not in the list, so the names return to their upper labels.
            GameManager.Instance.ChangeGameState(GameStates.Game);
            Assert.True(Shown(lobby, "_clientNameDisplay") && !Shown(lobby, "_clientNameLowerDisplay"));
        }

        // A first-time Steam player gets a Connect user; any other failure shows its code for 3 s.
        [Theory]
        [InlineData(Result.InvalidUser, true)]
        [InlineData(Result.NoConnection, false)]
        public void LoginAnswerDecidesTheCoopMenu(Result answer, bool succeeds)
        {
            EOSLobby lobby = BootLobby();
            MultiplayerPopupController popup = BuildPopup(out EventSystem input, out _);
            int failed = 0;
            EOSLoginController.Instance.LoginFailed.AddListener(() => failed++);
            // The next EOS login answers with this result. InvalidUser is then handled by creating
            // a Connect user, while NoConnection counts as a failure.
            EosHost.FailNextLogin(answer);

            popup.OnHostClicked();
            Loop.Seconds(1);
            Assert.Equal(!succeeds, Shown(lobby, "_connectionLostErrorDisplay"));
            // The label shows the numeric Result value itself, so a failure's code is (int)answer
            // and a success leaves 0.
            Assert.Equal(succeeds ? 0 : (int)answer, _errorCode.Value);
            Assert.Equal(succeeds, input.enabled);
            // After three more seconds the error label is gone and input is back, whatever the
            // answer was.
            Loop.Seconds(3);

            Assert.False(Shown(lobby, "_connectionLostErrorDisplay"));
            Assert.True(input.enabled);
            // LoginFailed fires exactly once on failure and never on success.
            Assert.Equal(succeeds ? 0 : 1, failed);
            Assert.Equal(succeeds, Sent("CharacterSelect"));
            // Only a successful login goes on to host and to send CharacterSelect.
            Assert.Equal(succeeds, Net.IsHost);
        }

        // On Steam, signed in means its client runs; on Epic, an Epic login.
        [Theory]
        [InlineData(ShopSelector.Shops.Steam, true, true)]
        [InlineData(ShopSelector.Shops.Steam, false, false)]
        [InlineData(ShopSelector.Shops.Epic, true, true)]
        [InlineData(ShopSelector.Shops.Epic, false, false)]
        [InlineData(ShopSelector.Shops.GOG, false, false)]
        public void LoginGoesThroughTheStore(ShopSelector.Shops shop, bool storeSignedIn, bool loggedIn)
        {
            BootLobby(shop);
            // The &= keeps the Steam client off for non-Steam stores and turns it off on Steam
            // when the store is signed out.
            SteamHost.ClientRunning &= storeSignedIn;
            if (shop == ShopSelector.Shops.Epic && storeSignedIn)
            {
                // For Epic, an exchange-code login with the token "launcher" is started first, so
                // the controller finds an Epic session already in place.
                EOSManager.Instance.StartLoginWithLoginTypeAndToken(LoginCredentialType.ExchangeCode, null, "launcher", null);
                Loop.Step();
            }
            int succeeded = 0, failed = 0;
            EOSLoginController.Instance.LoginSuccess.AddListener(() => succeeded++);
            EOSLoginController.Instance.LoginFailed.AddListener(() => failed++);

            EOSLoginController.Instance.StartLogin();
            // Five seconds gives every store path time to settle before the events are counted.
            Loop.Seconds(5);

            // For example, Steam signed out gives (0, 1), but GOG gives (0, 0): the GOG path
            // raises neither success nor failure.
            Assert.Equal((loggedIn ? 1 : 0, shop != ShopSelector.Shops.GOG && !loggedIn ? 1 : 0), (succeeded, failed));
            Assert.Equal(loggedIn, EOSLoginController.Instance.CheckIfLoggedIn());
        }

        [Fact]
        public void HostGetsASixCharacterCodeAndATwoMemberLobby()
        {
            EOSLobby lobby = BootLobby();
            LogIn();

            // StartHost reports success only after a login, as
            // HostingWithoutAConnectUserFailsBackToThePopup shows by skipping it.
            Assert.True(lobby.StartHost());
            string code = Get<Text>(lobby, "_lobbyIdDisplay").text;
            // The join code is exactly six uppercase letters or digits, and it is also placed on
            // the system clipboard.
            Assert.Matches("^[0-9A-Z]{6}$", code);
            Assert.Equal(code, GUIUtility.systemCopyBuffer);
            Assert.True(Shown(lobby, "_lobbyIdDisplay"));
            // The lobby is only read back after one more frame.
            Loop.Step();

            Lobby created = Lobbies.GetCurrentLobby();
            // The code shown is the lobby's bucket id, and the lobby holds at most two members:
            // host and guest.
            Assert.Equal((code, 2u), (created.BucketId, created.MaxNumLobbyMembers));
            Assert.Same(EOSManager.Instance.GetProductUserId(), created.LobbyOwner);
            Assert.True(Net.IsHost && lobby.WaitingForClient);

            // Once the guest connects, the host stops waiting, hides the code and marks the
            // session online.
            NetcodeHost.ConnectRemoteClient();
            Assert.False(lobby.WaitingForClient || Shown(lobby, "_lobbyIdDisplay"));
            Assert.True(Players.IsOnline.Value);
        }

        [Fact]
        public void HostingWithoutAConnectUserFailsBackToThePopup()
        {
            EOSLobby lobby = BootLobby();

            // No LogIn came first, so there is no Connect user and hosting fails.
            lobby.StartHost();
            Loop.Step();
            Assert.True(Shown(lobby, "_connectionLostErrorDisplay"));
            // The return to the popup is held back while the error shows; right after the failure
            // nothing has started and MultiplayerPopup is not yet sent.
            Assert.False(Net.IsHost || lobby.WaitingForClient || Sent("MultiplayerPopup"));
            // 3.1 s steps just past the 3 s error display, after which MultiplayerPopup has been
            // sent and the label is hidden.
            Loop.Seconds(3.1f);

            Assert.True(Sent("MultiplayerPopup"));
            Assert.False(Shown(lobby, "_connectionLostErrorDisplay"));
        }

        [Fact]
        public void GuestJoinsTheLobbyOfASixCharacterCode()
        {
            EOSLobby lobby = BootLobby();
            LogIn();
            // A lobby whose bucket is AB12CD, owned by this same user, is the one the guest's code
            // should find.
            Lobbies.CreateLobby(new Lobby { BucketId = "AB12CD", LobbyOwner = EOSManager.Instance.GetProductUserId(), MaxNumLobbyMembers = 2 }, null);
            lobby.StartClient();
            var field = Get<TMP_InputField>(lobby, "_lobbyIdInputField");
            Assert.True(field.gameObject.activeSelf);

            // Five characters are too few. After two seconds there is still no connection and no
            // client id 1.
            TextMeshProHost.EndEdit(field, "ab12c");
            Loop.Seconds(2);
            Assert.False(lobby.IsConnected || Net.LocalClientId == 1);
            // The lowercase code still finds the lobby with bucket AB12CD.
            TextMeshProHost.EndEdit(field, "ab12cd");
            Loop.Seconds(1.2f);

            Assert.True(lobby.IsConnected && !lobby.IsConnecting);
            Assert.Equal((1ul, false), (Net.LocalClientId, Net.IsHost));
            // The transport connects to the lobby's owner, which is the same ProductUserId object.
            Assert.Same(Lobbies.GetCurrentLobby().LobbyOwner, Net.GetComponent<EOSTransport>().ServerUserIdToConnectTo);
            Assert.True(SceneManager.GetSceneByName("CharacterSelection").isLoaded);
            Assert.False(field.gameObject.activeSelf);
        }

        [Fact]
        public void ACodeThatMatchesNoLobbyShowsTheWrongCodeLabel()
        {
            EOSLobby lobby = BootLobby();
            LogIn();
            // The FSM is put into CharacterSelect before joining.
            GameManager.Instance.SetFSMState("CharacterSelect");
            lobby.StartClient();
            var field = Get<TMP_InputField>(lobby, "_lobbyIdInputField");

            // No lobby has bucket ZZZZZZ, so the search comes back empty.
            TextMeshProHost.EndEdit(field, "ZZZZZZ");
            Loop.Seconds(1.2f);
            Assert.True(Shown(lobby, "_wrongCodeErrorDisplay"));
            Assert.True(lobby.IsConnecting && !lobby.IsConnected);
            // A failed code clears the field, and the lobby stays in its connecting state so the
            // player can try again.
            Assert.Equal("", field.text);

            // Any new input hides the wrong-code label on the next frame.
            field.text = "A";
            Loop.Step();
            Assert.False(Shown(lobby, "_wrongCodeErrorDisplay"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CancelLeavesTheLobbyForThePlayMenu(bool host)
        {
            EOSLobby lobby = BootLobby();
            LogIn();
            if (host) lobby.StartHost();
            else lobby.StartClient();
            Loop.Step();
            Assert.True(lobby.IsNetworked());

            // UICancel on input slot 3, the same slot MenuInputGoesThroughTheHostToBothPeers uses
            // for menu actions.
            RewiredHost.SetAction(3, "UICancel", 1);
            Loop.Seconds(0.3f);

            Assert.True(Sent("PlayMenu"));
            // Cancel from either role shuts the network down, clears IsOnline, leaves the EOS
            // lobby and hides both code widgets.
            Assert.False(lobby.IsNetworked() || Net.IsHost || Players.IsOnline.Value);
            Assert.Null(Lobbies.GetCurrentLobby());
            Assert.False(Shown(lobby, "_lobbyIdInputField") || Shown(lobby, "_lobbyIdDisplay"));
            if (host) return;

            // The guest path then joins again to check that a search still runs after a cancel.
            lobby.StartClient();
            TextMeshProHost.EndEdit(Get<TMP_InputField>(lobby, "_lobbyIdInputField"), "ZZZZZZ");
            Loop.Seconds(1.2f);
            // Exactly one log line across the whole test mentions BUCKET, so the rejoin's search
            // is logged once.
            Assert.Single(Loop.Log, line => line.Contains("BUCKET"));
        }

        /// <summary>
        /// Callers must Boot and set SteamHost.ClientRunning first. This helper only adds the Steam
        /// sockets transport and builds the lobby UI.
        /// </summary>
        static SteamLobby BuildSteamLobby()
        {
            Net.gameObject.AddComponent<SteamNetworkingSocketsTransport>();
            GameObject root = Build("SteamLobby");
            Object.DontDestroyOnLoad(root);
            SteamLobby lobby = Add<SteamLobby>(root,
                ("_hostButton", Part(root, "Host").AddComponent<Button>()),
                ("_clientButton", Part(root, "Join").AddComponent<Button>()),
                ("_steamIdInputField", Part(root, "LobbyId").AddComponent<TMP_InputField>()),
                ("_lobbyNameDisplay", Part(root, "LobbyName").AddComponent<Text>()),
                ("_hostImageDisplay", Part(root, "HostImage", false).AddComponent<RawImage>()),
                ("_hostNameDisplay", Part(root, "HostName", false).AddComponent<TextMeshProUGUI>()),
                ("_clientImageDisplay", Part(root, "ClientImage", false).AddComponent<RawImage>()),
                ("_clientNameDisplay", Part(root, "ClientName", false).AddComponent<TextMeshProUGUI>()));
            root.SetActive(true);
            Loop.Step();
            return lobby;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SteamHostOpensALobbyAndInvitesOnlyWithSteamRunning(bool running)
        {
            Boot();
            SteamHost.ClientRunning = running;
            SteamLobby lobby = BuildSteamLobby();

            // Hosting on Steam opens a lobby and the invite overlay, and input is turned off while
            // the overlay is up.
            UIHost.Click(Get<Button>(lobby, "_hostButton"));
            Loop.Frames(2);
            Assert.Equal(running, Net.IsHost);
            // Without a running client nothing is hosted and input is never turned off, so the
            // test ends there.
            Assert.Equal(!running, UIManager.Instance.InputEnabled);
            if (!running) return;
            // The host's transport targets its own Steam ID, which is compared as a ulong parsed
            // from CSteamID's text.
            Assert.Equal(ulong.Parse(SteamUser.GetSteamID().ToString()), Net.GetComponent<SteamNetworkingSocketsTransport>().ConnectToSteamID);
            Assert.Equal(SteamFriends.GetPersonaName() + "'s Lobby", Get<Text>(lobby, "_lobbyNameDisplay").text);
            Assert.Equal(SteamFriends.GetPersonaName(), Get<TMP_Text>(lobby, "_hostNameDisplay").text);

            // The overlay-closed callback (m_bActive 0) gives input back within 0.6 s.
            SteamHost.Post(new GameOverlayActivated_t { m_bActive = 0 });
            Loop.Seconds(0.6f);
            Assert.True(UIManager.Instance.InputEnabled);
        }

        [Fact]
        public void SteamInviteJoinsTheHostsLobbyAsClient()
        {
            Boot();
            SteamHost.ClientRunning = true;
            ulong lobbyId = 0;
            // Records the id of the lobby that CreateLobby reports, so the invite below can refer
            // to it.
            Callback<LobbyCreated_t>.Create(created => lobbyId = created.m_ulSteamIDLobby);
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 2);
            Loop.Step();
            // HostAddress in the lobby data is the Steam ID the guest's transport will connect to.
            SteamMatchmaking.SetLobbyData(new CSteamID(lobbyId), "HostAddress", "76561198000000001");
            SteamLobby lobby = BuildSteamLobby();

            // An accepted invite joins that lobby and starts this process as client.
            SteamHost.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = new CSteamID(lobbyId) });
            Loop.Frames(3);

            Assert.Equal(lobbyId, lobby.LobbyID);
            Assert.Equal((1ul, false), (Net.LocalClientId, Net.IsHost));
            // The transport target is the HostAddress value parsed to a ulong.
            Assert.Equal(76561198000000001ul, Net.GetComponent<SteamNetworkingSocketsTransport>().ConnectToSteamID);
            Assert.Equal("CharacterSelection", GameManager.Instance.GetCurrentFSMStateName());
        }

        // The host's button asks the address service (here, its replacement on this machine) and
        // hosts on the answer; the client's button joins the address in the field.
        [Fact]
        public void DirectIpHostsOnItsAnsweredAddressAndTheClientJoinsIt()
        {
            Boot();
            // A local address server is used for the address lookup and is disposed at the end of
            // the test through using.
            using var service = new AddressService.AddressServer();
            // Points PlayerManager's private _ipService at the local server's URL.
            typeof(PlayerManager).GetField("_ipService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Players, service.Url);
            UnityTransport transport = Net.gameObject.AddComponent<UnityTransport>();
            GameObject root = Build("NetworkManagerUI");
            var address = Part(root, "IP").AddComponent<TMP_InputField>();
            Button host = Part(root, "Host").AddComponent<Button>(), join = Part(root, "Client").AddComponent<Button>();
            Add<NetworkManagerUI>(root, ("_hostButton", host), ("_clientButton", join), ("_ipAdress", address));
            root.SetActive(true);

            // With the field empty the join uses an empty address and port 7777, which the
            // transport rejects as ":7777", so no connection is logged.
            UIHost.Click(join);
            Assert.Contains("Error: Invalid network endpoint: :7777.", Loop.Log);
            Assert.DoesNotContain("Log: Connected to host successfully", Loop.Log);

            UIHost.Click(host);
            // Hosting writes the answered address into both the field and the transport, on port
            // 7777.
            Assert.Equal(("127.0.0.1", "127.0.0.1", (ushort)7777), (address.text, Get<string>(transport, "Address"), Get<ushort>(transport, "Port")));
            Assert.True(Net.IsHost);

            // After Shutdown, the join takes the address from the field the host filled and
            // connects to this same process as client 1.
            Net.Shutdown();
            UIHost.Click(join);
            Assert.Equal(("127.0.0.1", (ushort)7777), (Get<string>(transport, "Address"), Get<ushort>(transport, "Port")));
            Assert.Equal((1ul, false), (Net.LocalClientId, Net.IsHost));
            Assert.Contains("Log: Connected to host successfully", Loop.Log);
        }

        // The guest answers each ping 3 frames (50 ms) after the host sent it.
        [Fact]
        public void HostShowsTheGuestsPingEveryThreeSeconds()
        {
            Boot();
            Online(true);
            Assert.True(Players.IsOnline.Value);
            Assert.Equal(1ul, Players.ClientID.Value);
            // The guest's private ping answer, invoked directly in place of an RPC arriving from
            // the other peer.
            MethodInfo answer = typeof(PlayerManager).GetMethod("CheckHostPingServerRPC", BindingFlags.Instance | BindingFlags.NonPublic);

            // frames starts at 3, so no answer is sent before the first ping: the increment makes
            // it 4, and it only equals 3 again after a reset.
            float sent = 0;
            int frames = 3;
            // At 3 frames per 50 ms, 182 steps run just over three seconds, long enough for the
            // label to be updated.
            for (int i = 0; i < 182; i++)
            {
                Loop.Step();
                float at = Get<float>(Players, "_pingSendTime");
                // A changed send time means a new ping went out, so the answer is counted from
                // that frame. The answer goes out on the third frame after the ping.
                if (at != sent) (sent, frames) = (at, 0);
                else if (++frames == 3) answer.Invoke(Players, null);
            }

            Assert.Equal("Ping: 25", Get<TMP_Text>(Players, "_pingText").text);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FifteenSilentSecondsEndTheSessionForBothPeers(bool host)
        {
            EOSLobby lobby = BootLobby();
            Online(host);
            // At 14.5 s of silence the session is still online. At 15.1 s this process still holds
            // its role.
            Loop.Seconds(14.5f);
            Assert.True(Players.IsOnline.Value);
            Loop.Seconds(0.6f);
            Assert.Equal(host, Net.IsHost);

            // By 16 s of silence the session has ended on either side.
            Loop.Seconds(0.9f);

            Assert.False(Players.IsOnline.Value || Net.IsHost);
            Assert.Equal("MainMenu", GameManager.Instance.GetCurrentFSMStateName());
            Assert.True(Shown(lobby, "_connectionLostErrorDisplay"));
            // Save slot 0 exists only when this process was the host.
            Assert.Equal(host, SaveSystem.FileExist(0));
        }

        // The process is the guest; its save folder holds the host's save.
        [Fact]
        public void GuestLoadTakesTheHostsSavedProgress()
        {
            Boot();
            // Seeds the save with two hours of play time, a faded rock and a played door timeline,
            // as the host would have saved them.
            SaveSystem.SaveData("TotalTimer", TimeSpan.FromHours(2).Ticks);
            SaveSystem.SaveData("Rock_faded", true);
            SaveSystem.SaveData("Door_TimelinePlayed", true);
            // The saved keys use the names Rock and Door; the door's timeline sits on a child
            // named Player under Door.
            GameObject level = Build("Level");
            Timer timer = Part(level, "Timer").AddComponent<Timer>();
            GameObject rock = Part(level, "Rock");
            Add<FadeOutSprites>(rock, ("_spriteRenderers", new[] { Part(rock, "Sprite").AddComponent<SpriteRenderer>() }));
            GameObject door = Part(Part(level, "Door"), "Player");
            var timeline = door.AddComponent<PlayableDirector>();
            // The timeline gets a 5 s duration so that PlayablesHost can report it as playing.
            PlayablesHost.SetDuration(timeline, 5);
            Add<ElectricTimelinePlayer>(door, ("_timeline", timeline));
            level.SetActive(true);
            Loop.Step();
            Online(false);

            // Loading as the guest applies the saved progress to the level's objects.
            SaveSystem.LoadClientGame();
            Loop.Step();

            Assert.True(timer.TotalTimer >= TimeSpan.FromHours(2));
            // A destroyed Unity object converts to false, so this checks that the faded rock was
            // removed.
            Assert.False(rock);
            Assert.True(PlayablesHost.IsPlaying(timeline));
        }

        [Theory]
        [InlineData("DLCTimeLineShown", true)]
        [InlineData("GameJustCompleted", false)]
        public void GuestGetsTheDlcTimelineFlagFromItsOwnKey(string savedKey, bool shown)
        {
            Boot();
            // Only a save under DLCTimeLineShown sets the flag. A different key, such as
            // GameJustCompleted, leaves it false.
            SaveSystem.SaveData(savedKey, true);
            Online(true);

            Players.LoadClientDLCTimeLineShownServerRPC();

            Assert.Equal(shown, GameManager.Instance.DLCTimeLineShown);
            // The flag is carried over without any log line that names the key.
            Assert.DoesNotContain(Loop.Log, line => line.Contains("DLCTimeLineShown"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MenuInputGoesThroughTheHostToBothPeers(bool host)
        {
            Boot();
            Online(host);
            int submits = 0, cancels = 0;
            UIManager.Instance.UISubmitDown += () => submits++;
            UIManager.Instance.UICancelDown += () => cancels++;

            // Both actions are pressed in the same frame. Whether this process is host or guest,
            // each must reach UIManager exactly once.
            RewiredHost.SetAction(3, "UISubmit", 1);
            RewiredHost.SetAction(3, "UICancel", 1);
            Loop.Frames(2);

            Assert.Equal((1, 1), (submits, cancels));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PauseOfEitherPeerPausesThroughTheHost(bool host)
        {
            Boot();
            Online(host);
            Pause.Instance.SetEnablePause(true);

            // Pause on input slot 0, with pausing enabled just before.
            RewiredHost.SetAction(0, "Pause", 1);
            Loop.Frames(2);

            Assert.True(Sent("Pause"));
            // Either peer's press sends the Pause event, but only the host ends up paused.
            Assert.Equal(host, Pause.Instance.Paused);
        }

        [Fact]
        public void PenguinChoicesOfBothPeersStartTheGame()
        {
            BootLobby();
            BuildPopup(out _, out _);
            Online(true);

            // The guest claims Bread first, through the RPC, using the enum's int value.
            Players.ChangeClientPenguinNameServerRPC((int)Penguin.Bread);
            CharacterSelectionController.Instance.SelectBread();
            // Bread is taken, so the host's attempt to select it leaves the host's name empty.
            Assert.Equal("", Players.HostPenguinName);
            CharacterSelectionController.Instance.SelectFred();
            Loop.Step();

            // Once both peers have chosen, the names are set and the Game event is sent.
            Assert.Equal(("Fred", "Bread"), (Players.HostPenguinName, Players.ClientPenguiName));
            Assert.True(Sent("Game"));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void NetworkSingletonFindsOrMakesTheOneInstance(int inScene)
        {
            // Builds 0, 1 or 2 PlayerManagers before the singleton is first read.
            for (int i = 0; i < inScene; i++) Build("PlayerManager" + i).AddComponent<PlayerManager>().gameObject.SetActive(true);

            PlayerManager instance = NetworkSingleton<PlayerManager>.Instance;

            Assert.Same(instance, NetworkSingleton<PlayerManager>.Instance);
            // With none in the scene a new one named _PlayerManager is made; otherwise the first
            // one built, PlayerManager0, is used.
            Assert.Equal(inScene == 0 ? "_PlayerManager" : "PlayerManager0", instance.name);
            // The duplicate warning is logged only when two instances exist.
            Assert.Equal(inScene > 1, Loop.Log.Any(line => line.Contains("more than one PlayerManager")));
            var animator = new GameObject("Penguin").AddComponent<OwnerNetworkAnimator>();
            // The animator reports itself as not server-authoritative.
            Assert.False((bool)typeof(OwnerNetworkAnimator).GetMethod("OnIsServerAuthoritative", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(animator, null));
        }
    }
}

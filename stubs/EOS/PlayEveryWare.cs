// Stand-in for the PlayEveryWare EOS plugin for Unity: EOSManager, its sample managers (lobbies, user info, Steam login) and the Netcode transport, in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Lobby;
using Epic.OnlineServices.P2P;
using Unity.Netcode;
using UnityEngine;

namespace PlayEveryWare.EpicOnlineServices
{
    /// <summary>
    /// One per process. Logins answer on the next frame with this machine's user: Success, unless the
    /// host made the next login fail (UnityHost.EosHost.FailNextLogin) or the login has no credential
    /// (no exchange code, no Steam ticket), which the SDK refuses as InvalidParameters.
    /// </summary>
    public sealed class EOSManager
    {
        public struct EpicLauncherArgs
        {
            public string authPassword;
        }

        static EOSManager _instance;

        readonly Dictionary<Type, object> _managers = new Dictionary<Type, object>();
        readonly PlatformInterface _platform = new PlatformInterface();
        readonly P2PInterface _p2p = new P2PInterface();
        readonly EpicAccountId _localAccount = new EpicAccountId(LocalId("epic"));
        readonly ProductUserId _localProductUser = new ProductUserId(LocalId("product"));
        internal Result? NextLoginResult;
        internal Samples.Steam.SteamManagerEOS Steam;

        static EOSManager()
        {
            UnityHost.Loop.Resetting += () => _instance = null;
        }

        EOSManager() { }

        public static EOSManager Instance => _instance ??= new EOSManager();

        public T GetOrCreateManager<T>() where T : new()
        {
            if (!_managers.TryGetValue(typeof(T), out object manager)) _managers[typeof(T)] = manager = new T();
            return (T)manager;
        }

        public PlatformInterface GetEOSPlatformInterface() => _platform;
        public P2PInterface GetEOSP2PInterface() => _p2p;
        public ProductUserId GetProductUserId() => _platform.GetConnectInterface().LoggedIn;
        public EpicAccountId GetLocalUserId() => _platform.GetAuthInterface().LoggedIn;

        /// <summary>No plugin configuration exists here, so no deployment is set.</summary>
        public string GetDeploymentID() => string.Empty;

        /// <summary>Reads -AUTH_PASSWORD= from the command line, as the Epic launcher passes it.</summary>
        public EpicLauncherArgs GetCommandLineArgsFromEpicLauncher()
        {
            const string prefix = "-AUTH_PASSWORD=";
            string arg = Environment.GetCommandLineArgs().FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return new EpicLauncherArgs { authPassword = arg?.Substring(prefix.Length) };
        }

        public void StartLoginWithLoginTypeAndToken(LoginCredentialType type, string id, string token, Action<Epic.OnlineServices.Auth.LoginCallbackInfo> onLogin)
        {
            Result result = TakeLoginResult(!string.IsNullOrEmpty(token));
            Later(() =>
            {
                if (result == Result.Success) _platform.GetAuthInterface().LoggedIn = _localAccount;
                onLogin?.Invoke(new Epic.OnlineServices.Auth.LoginCallbackInfo
                {
                    ResultCode = result,
                    LocalUserId = result == Result.Success ? _localAccount : null,
                    ContinuanceToken = result == Result.InvalidUser ? new ContinuanceToken() : null,
                });
            });
        }

        /// <summary>Links the external account to this machine's Epic account, which logs it in.</summary>
        public void AuthLinkExternalAccountWithContinuanceToken(ContinuanceToken token, LinkAccountFlags flags, Action<LinkAccountCallbackInfo> onLink) =>
            Later(() =>
            {
                _platform.GetAuthInterface().LoggedIn = _localAccount;
                onLink?.Invoke(new LinkAccountCallbackInfo { ResultCode = Result.Success });
            });

        public void StartConnectLoginWithEpicAccount(EpicAccountId account, Action<Epic.OnlineServices.Connect.LoginCallbackInfo> onLogin) =>
            ConnectLogin(onLogin);

        /// <summary>Creates the Connect user, which logs it in.</summary>
        public void CreateConnectUserWithContinuanceToken(ContinuanceToken token, Action<CreateUserCallbackInfo> onCreate) =>
            Later(() =>
            {
                _platform.GetConnectInterface().LoggedIn = _localProductUser;
                onCreate?.Invoke(new CreateUserCallbackInfo { ResultCode = Result.Success });
            });

        internal void ConnectLogin(Action<Epic.OnlineServices.Connect.LoginCallbackInfo> onLogin, bool credential = true)
        {
            Result result = TakeLoginResult(credential);
            Later(() =>
            {
                if (result == Result.Success) _platform.GetConnectInterface().LoggedIn = _localProductUser;
                onLogin?.Invoke(new Epic.OnlineServices.Connect.LoginCallbackInfo
                {
                    ResultCode = result,
                    ContinuanceToken = result == Result.InvalidUser ? new ContinuanceToken() : null,
                });
            });
        }

        Result TakeLoginResult(bool credential)
        {
            Result result = credential ? NextLoginResult ?? Result.Success : Result.InvalidParameters;
            NextLoginResult = null;
            return result;
        }

        /// <summary>An id for this machine's user, in EOS's 32 hex digits.</summary>
        static string LocalId(string kind) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{kind}/{Environment.MachineName}/{Environment.UserName}")))[..32].ToLowerInvariant();

        /// <summary>Runs an SDK callback on the next frame of the host loop, as the platform tick would.</summary>
        internal static void Later(Action callback) =>
            UnityHost.Loop.Schedule(new AsyncOperation
            {
                Work = () =>
                {
                    try { callback(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            });
    }

    public sealed class NotifyEventHandle
    {
        readonly ulong _handle;
        readonly Action<ulong> _remove;

        public NotifyEventHandle(ulong handle, Action<ulong> remove)
        {
            _handle = handle;
            _remove = remove;
        }
    }

    /// <summary>Starts Netcode over the EOS transport.</summary>
    public class EOSTransportManager
    {
        public bool StartHost() => NetworkManager.Singleton != null && NetworkManager.Singleton.StartHost();
        public bool StartClient() => NetworkManager.Singleton != null && NetworkManager.Singleton.StartClient();
    }

    public class EOSTransport : NetworkTransport
    {
        public ProductUserId ServerUserIdToConnectTo { get; set; }
    }
}

namespace PlayEveryWare.EpicOnlineServices.Samples
{
    public class Lobby
    {
        /// <summary>Given by EOSLobbyManager.CreateLobby.</summary>
        internal string Id;

        public ProductUserId LobbyOwner;
        public LobbyPermissionLevel LobbyPermissionLevel;
        public string BucketId;
        public uint MaxNumLobbyMembers;
    }

    /// <summary>Lobbies created here can be found by a search here; a search needs a Connect login, like the SDK's.</summary>
    public class EOSLobbyManager
    {
        readonly List<Lobby> _lobbies = new List<Lobby>();
        readonly Dictionary<Lobby, LobbyDetails> _searchResults = new Dictionary<Lobby, LobbyDetails>();
        Lobby _current;

        /// <summary>Creates and enters the lobby; creating one while in another leaves that one first.</summary>
        public void CreateLobby(Lobby lobby, Action<Result> onCreated) =>
            EOSManager.Later(() =>
            {
                if (EOSManager.Instance.GetProductUserId() == null)
                {
                    onCreated?.Invoke(Result.InvalidUser);
                    return;
                }
                if (_current != null) _lobbies.Remove(_current);
                lobby.Id = Guid.NewGuid().ToString("N");
                _lobbies.Add(lobby);
                _current = lobby;
                onCreated?.Invoke(Result.Success);
            });

        /// <summary>Leaves the current lobby, which ends it (its only member here is the local user).</summary>
        public void LeaveLobby(Action<Result> onLeft)
        {
            if (_current != null) _lobbies.Remove(_current);
            _current = null;
            if (onLeft != null) EOSManager.Later(() => onLeft(Result.Success));
        }

        public Lobby GetCurrentLobby() => _current;

        /// <summary>"bucket" is the lobby's BucketId; the lobbies here have no other attribute.</summary>
        public void SearchByAttribute(string attributeKey, string attributeValue, Action<Result> onSearched) =>
            EOSManager.Later(() =>
            {
                _searchResults.Clear();
                if (EOSManager.Instance.GetProductUserId() == null)
                {
                    onSearched?.Invoke(Result.InvalidUser);
                    return;
                }
                foreach (Lobby lobby in _lobbies)
                    if (string.Equals(attributeKey, "bucket", StringComparison.OrdinalIgnoreCase) && lobby.BucketId == attributeValue)
                        _searchResults[lobby] = new LobbyDetails();
                onSearched?.Invoke(Result.Success);
            });

        public Dictionary<Lobby, LobbyDetails> GetSearchResults() => _searchResults;
    }

    public struct UserInfoData
    {
        public string DisplayName;
    }

    public class EOSUserInfoManager
    {
        /// <summary>The Epic account's name (this machine's user name) once an Epic login succeeded; none before.</summary>
        public UserInfoData GetLocalUserInfo() =>
            new UserInfoData { DisplayName = EOSManager.Instance.GetLocalUserId() != null ? Environment.UserName : null };
    }
}

namespace PlayEveryWare.EpicOnlineServices.Samples.Steam
{
    /// <summary>The plugin's Steam sample manager (renamed by the game): Connect login with a Steam session ticket.</summary>
    public sealed class SteamManagerEOS
    {
        SteamManagerEOS() { }

        public static SteamManagerEOS Instance => EOSManager.Instance.Steam ??= new SteamManagerEOS();

        string _ticket;

        /// <summary>A new ticket from the Steam client; none while the client isn't running.</summary>
        public string GetSessionTicket() => _ticket = Steamworks.SteamClient.Running ? Convert.ToHexString(RandomNumberGenerator.GetBytes(16)) : null;

        /// <summary>Connect login with the last ticket asked for; with none it fails.</summary>
        public void StartConnectLoginWithSteamSessionTicket(Action<Epic.OnlineServices.Connect.LoginCallbackInfo> onLogin) =>
            EOSManager.Instance.ConnectLogin(onLogin, _ticket != null);
    }
}

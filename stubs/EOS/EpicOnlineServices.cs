// Stand-in for the Epic Online Services C# SDK (Epic.OnlineServices): results, user ids, and the Auth, Connect, Lobby and P2P types the game uses.
using System.Collections.Generic;

namespace Epic.OnlineServices
{
    public enum Result
    {
        Success = 0,
        NoConnection,
        InvalidParameters,
        InvalidUser,
        AuthMFARequired,
        AuthPinGrantCode,
        ConnectExternalTokenValidationFailed,
    }

    public enum LoginStatus { NotLoggedIn = 0, LoggedIn = 2 }

    /// <summary>A Connect (game services) user.</summary>
    public sealed class ProductUserId
    {
        readonly string _id;
        internal ProductUserId(string id) { _id = id; }
        public override string ToString() => _id;
    }

    /// <summary>An Epic account.</summary>
    public sealed class EpicAccountId
    {
        readonly string _id;
        internal EpicAccountId(string id) { _id = id; }
        public override string ToString() => _id;
    }

    /// <summary>Given with an InvalidUser login, to link or create the missing user.</summary>
    public sealed class ContinuanceToken
    {
        internal ContinuanceToken() { }
    }

    public sealed class PlatformInterface
    {
        readonly Auth.AuthInterface _auth = new Auth.AuthInterface();
        readonly Connect.ConnectInterface _connect = new Connect.ConnectInterface();

        internal PlatformInterface() { }

        public Auth.AuthInterface GetAuthInterface() => _auth;
        public Connect.ConnectInterface GetConnectInterface() => _connect;
    }
}

namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType { ExchangeCode }

    public enum LinkAccountFlags { NoFlags = 0 }

    public struct PinGrantInfo
    {
        public string UserCode { get; set; }
        public string VerificationURI { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public EpicAccountId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
        public PinGrantInfo? PinGrantInfo { get; set; }
    }

    public struct LinkAccountCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public sealed class AuthInterface
    {
        /// <summary>The Epic account logged in in this process, if any.</summary>
        internal EpicAccountId LoggedIn;

        internal AuthInterface() { }

        public LoginStatus GetLoginStatus(EpicAccountId localUserId) =>
            localUserId != null && localUserId == LoggedIn ? LoginStatus.LoggedIn : LoginStatus.NotLoggedIn;
    }
}

namespace Epic.OnlineServices.Connect
{
    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public struct CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public struct AddNotifyAuthExpirationOptions { }

    public struct AuthExpirationCallbackInfo { }

    public delegate void OnAuthExpirationCallback(ref AuthExpirationCallbackInfo data);

    public sealed class ConnectInterface
    {
        /// <summary>The Connect user logged in in this process, if any.</summary>
        internal ProductUserId LoggedIn;
        ulong _nextHandle = 1;

        internal ConnectInterface() { }

        public LoginStatus GetLoginStatus(ProductUserId localUserId) =>
            localUserId != null && localUserId == LoggedIn ? LoginStatus.LoggedIn : LoginStatus.NotLoggedIn;

        /// <summary>A Connect login made in this process does not expire, so no notice is ever raised.</summary>
        public ulong AddNotifyAuthExpiration(ref AddNotifyAuthExpirationOptions options, object clientData, OnAuthExpirationCallback notification) => _nextHandle++;

        public void RemoveNotifyAuthExpiration(ulong handle) { }
    }
}

namespace Epic.OnlineServices.Lobby
{
    public enum LobbyPermissionLevel { Publicadvertised }

    /// <summary>The details of a lobby a search found.</summary>
    public sealed class LobbyDetails
    {
        internal LobbyDetails() { }
    }
}

namespace Epic.OnlineServices.P2P
{
    public sealed class P2PInterface
    {
        internal P2PInterface() { }
    }
}

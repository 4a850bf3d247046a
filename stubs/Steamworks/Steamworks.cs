// Stand-in for Steamworks.NET (Steam client API) and its SteamManager sample script: lobbies, callbacks, user and stats in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>The Steamworks.NET sample script that starts the Steam API.</summary>
public class SteamManager : MonoBehaviour
{
    /// <summary>True only while the host says the Steam client runs (UnityHost.SteamHost.ClientRunning).</summary>
    public static bool Initialized => Steamworks.SteamClient.Running;
}

namespace Steamworks
{
    public struct CSteamID
    {
        internal readonly ulong Value;

        public CSteamID(ulong id) { Value = id; }

        public static bool operator ==(CSteamID a, CSteamID b) => a.Value == b.Value;
        public static bool operator !=(CSteamID a, CSteamID b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is CSteamID other && other.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }

    public enum EResult { k_EResultOK = 1 }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
    }

    public struct AvatarImageLoaded_t
    {
        public CSteamID m_steamID;
        public int m_iImage;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUserChanged;
        public uint m_rgfChatMemberStateChange;
    }

    /// <summary>A handler for one kind of Steam callback; it gets every callback of that kind posted after Create.</summary>
    public sealed class Callback<T> where T : struct
    {
        internal readonly Action<T> Handler;

        Callback(Action<T> handler) { Handler = handler; }

        public static Callback<T> Create(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            SteamClient.Callbacks.Add(callback);
            return callback;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => SteamClient.LocalUser;
    }

    public static class SteamFriends
    {
        /// <summary>The local user's name is the machine's user name.</summary>
        public static string GetPersonaName() => Environment.UserName;

        public static string GetFriendPersonaName(CSteamID id) => id == SteamClient.LocalUser ? GetPersonaName() : "";

        /// <summary>No avatar images here: 0 is Steam's "no avatar".</summary>
        public static int GetLargeFriendAvatar(CSteamID id) => 0;

        /// <summary>The invite dialog opens the overlay; the host closes it by posting GameOverlayActivated_t with 0.</summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID lobby) =>
            SteamClient.Post(new GameOverlayActivated_t { m_bActive = 1 });
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int image, out uint width, out uint height)
        {
            width = height = 0;
            return false;
        }

        public static bool GetImageRGBA(int image, byte[] dest, int size) => false;
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string name)
        {
            SteamClient.PendingAchievements.Add(name);
            return true;
        }

        /// <summary>Sends the achievements set so far; the host reads them in SteamHost.Achievements.</summary>
        public static bool StoreStats()
        {
            SteamClient.Achievements.UnionWith(SteamClient.PendingAchievements);
            SteamClient.PendingAchievements.Clear();
            return true;
        }
    }

    /// <summary>Lobbies live in this process; their callbacks come on the next frame.</summary>
    public static class SteamMatchmaking
    {
        public static void CreateLobby(ELobbyType type, int maxMembers)
        {
            var lobby = new SteamClient.LobbyRecord { Id = SteamClient.NextLobbyId++ };
            lobby.Members.Add(SteamClient.LocalUser);
            SteamClient.Lobbies[lobby.Id] = lobby;
            SteamClient.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id });
            SteamClient.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id });
        }

        /// <summary>Enters a lobby created here; a lobby that does not exist answers nothing.</summary>
        public static void JoinLobby(CSteamID lobbyId)
        {
            if (!SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby)) return;
            if (!lobby.Members.Contains(SteamClient.LocalUser)) lobby.Members.Add(SteamClient.LocalUser);
            SteamClient.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id });
        }

        public static void LeaveLobby(CSteamID lobbyId)
        {
            if (!SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby)) return;
            lobby.Members.Remove(SteamClient.LocalUser);
            if (lobby.Members.Count == 0) SteamClient.Lobbies.Remove(lobby.Id);
        }

        public static bool SetLobbyData(CSteamID lobbyId, string key, string value)
        {
            if (!SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby)) return false;
            lobby.Data[key] = value;
            return true;
        }

        public static string GetLobbyData(CSteamID lobbyId, string key) =>
            SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby) &&
            lobby.Data.TryGetValue(key, out string value) ? value : "";

        public static int GetNumLobbyMembers(CSteamID lobbyId) =>
            SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby) ? lobby.Members.Count : 0;

        public static CSteamID GetLobbyMemberByIndex(CSteamID lobbyId, int index) =>
            SteamClient.Lobbies.TryGetValue(lobbyId.Value, out SteamClient.LobbyRecord lobby) &&
            index >= 0 && index < lobby.Members.Count ? lobby.Members[index] : new CSteamID(0);
    }

    /// <summary>The Steam client's state in this process, forgotten when the host loop quits.</summary>
    internal static class SteamClient
    {
        internal sealed class LobbyRecord
        {
            internal ulong Id;
            internal readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            internal readonly List<CSteamID> Members = new List<CSteamID>();
        }

        /// <summary>Individual account in the public universe, its account number drawn from this machine and user.</summary>
        internal static readonly CSteamID LocalUser = new CSteamID(0x0110000100000000UL |
            BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)), 0));

        /// <summary>Lobby ids are chat-room ids in the public universe.</summary>
        const ulong FirstLobbyId = 0x0186000000000001UL;

        internal static bool Running;
        internal static readonly List<object> Callbacks = new List<object>();
        internal static readonly Dictionary<ulong, LobbyRecord> Lobbies = new Dictionary<ulong, LobbyRecord>();
        internal static readonly HashSet<string> PendingAchievements = new HashSet<string>();
        internal static readonly HashSet<string> Achievements = new HashSet<string>();
        internal static ulong NextLobbyId = FirstLobbyId;

        static SteamClient()
        {
            UnityHost.Loop.Resetting += () =>
            {
                Running = false;
                Callbacks.Clear();
                Lobbies.Clear();
                PendingAchievements.Clear();
                Achievements.Clear();
                NextLobbyId = FirstLobbyId;
            };
        }

        /// <summary>Hands the callback to its handlers on the next frame, as SteamAPI.RunCallbacks would.</summary>
        internal static void Post<T>(T data) where T : struct =>
            UnityHost.Loop.Schedule(new AsyncOperation
            {
                Work = () =>
                {
                    foreach (Callback<T> callback in Callbacks.OfType<Callback<T>>().ToList())
                    {
                        try { callback.Handler(data); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
            });
    }
}

// Host side of the Steamworks.NET stand-in (not a Steam API): whether the Steam client runs, what it posts, the stored achievements.
using System.Collections.Generic;
using Steamworks;

namespace UnityHost
{
    public static class SteamHost
    {
        /// <summary>Whether the Steam client runs (SteamManager.Initialized); false after each Quit.</summary>
        public static bool ClientRunning
        {
            get => SteamClient.Running;
            set => SteamClient.Running = value;
        }

        /// <summary>The achievements set and stored (SetAchievement then StoreStats).</summary>
        public static IReadOnlyCollection<string> Achievements => SteamClient.Achievements;

        /// <summary>Posts a callback as the Steam client would (an invite accepted, the overlay opened or closed, an avatar loaded, a member joined); handlers get it on the next frame.</summary>
        public static void Post<T>(T callback) where T : struct => SteamClient.Post(callback);
    }
}

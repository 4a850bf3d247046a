// Host side of the Unity.Netcode stand-in (not a Netcode API): makes the other peer join or leave.
using Unity.Netcode;

namespace UnityHost
{
    public static class NetcodeHost
    {
        /// <summary>On a running host: the guest connects (OnClientConnectedCallback(1)).</summary>
        public static void ConnectRemoteClient() => NetworkManager.Singleton.ConnectRemote();

        /// <summary>The other peer leaves: OnClientDisconnectCallback with its id (1 on a host, 0 on a guest).</summary>
        public static void DisconnectRemote() => NetworkManager.Singleton.DisconnectRemote();
    }
}

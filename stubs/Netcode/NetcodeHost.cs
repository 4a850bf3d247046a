// Host side of the Unity.Netcode stand-in (not a Netcode API): makes the other peer join.
using Unity.Netcode;

namespace UnityHost
{
    public static class NetcodeHost
    {
        /// <summary>On a running host: the guest connects (OnClientConnectedCallback(1)).</summary>
        public static void ConnectRemoteClient() => NetworkManager.Singleton.ConnectRemote();
    }
}

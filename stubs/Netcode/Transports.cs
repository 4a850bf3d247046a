// Stand-in for the Netcode transports (Unity Transport, community Steam transport): they keep the connection data set on them.
namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        internal string Address = "127.0.0.1", ListenAddress;
        internal ushort Port = 7777;

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            Address = ipv4Address;
            Port = port;
            ListenAddress = listenAddress;
        }

        /// <summary>Refuses an endpoint that isn't an IP address, as Unity Transport does.</summary>
        internal override bool StartClient()
        {
            if (System.Net.IPAddress.TryParse(Address, out _)) return true;
            UnityEngine.Debug.LogError($"Invalid network endpoint: {Address}:{Port}.");
            return false;
        }
    }
}

namespace Netcode.Transports
{
    public class SteamNetworkingSocketsTransport : Unity.Netcode.NetworkTransport
    {
        public ulong ConnectToSteamID;
    }
}

// Stand-in for the Netcode transports (Unity Transport, community Steam transport): they keep the connection data set on them.
namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        internal string Address, ListenAddress;
        internal ushort Port;

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            Address = ipv4Address;
            Port = port;
            ListenAddress = listenAddress;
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

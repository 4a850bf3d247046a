// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkManager and its scene manager, one process playing host or guest.
using System;

namespace Unity.Netcode
{
    /// <summary>No network: StartHost/StartClient make this process the host (client id 0) or the
    /// guest (client id 1). The other peer appears and leaves through UnityHost.NetcodeHost.</summary>
    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        const ulong HostId = 0, GuestId = 1;
        static NetworkManager _singleton;

        static NetworkManager() => UnityHost.Loop.Resetting += () => _singleton = null;

        internal bool IsServer, IsClient;
        bool _remoteConnected;

        public static NetworkManager Singleton
        {
            get
            {
                if (!_singleton) _singleton = FindObjectOfType<NetworkManager>();
                return _singleton;
            }
        }

        public bool IsHost => IsServer && IsClient;
        public ulong LocalClientId { get; private set; }
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        void Awake()
        {
            if (!_singleton) _singleton = this;
        }

        /// <summary>Raises OnClientConnectedCallback with the host's own id; false if already running.</summary>
        public bool StartHost()
        {
            if (IsServer || IsClient) return false;
            IsServer = IsClient = true;
            LocalClientId = HostId;
            OnClientConnectedCallback?.Invoke(HostId);
            return true;
        }

        /// <summary>Joins at once as the guest and raises OnClientConnectedCallback(1); false if already
        /// running or if the transport (the first on this object) can't connect.</summary>
        public bool StartClient()
        {
            if (IsServer || IsClient) return false;
            NetworkTransport transport = GetComponent<NetworkTransport>();
            if (transport != null && !transport.StartClient()) return false;
            IsClient = true;
            LocalClientId = GuestId;
            OnClientConnectedCallback?.Invoke(GuestId);
            return true;
        }

        /// <summary>Stops whatever role this process had. A guest's connection ends with it, so a guest
        /// gets OnClientDisconnectCallback with its own id; a host's own client is no connection and is
        /// not reported.</summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            bool wasGuest = IsClient && !IsServer;
            IsServer = IsClient = _remoteConnected = false;
            if (wasGuest) OnClientDisconnectCallback?.Invoke(LocalClientId);
        }

        internal void ConnectRemote()
        {
            if (!IsServer) throw new InvalidOperationException("Only a running host can take a guest.");
            if (_remoteConnected) return;
            _remoteConnected = true;
            OnClientConnectedCallback?.Invoke(GuestId);
        }
    }

    /// <summary>Loads and unloads through UnityEngine.SceneManagement, as the host would for everyone.</summary>
    public class NetworkSceneManager
    {
        internal NetworkSceneManager() { }

        public void LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) =>
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);

        public void UnloadScene(UnityEngine.SceneManagement.Scene scene) =>
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene.name);
    }
}

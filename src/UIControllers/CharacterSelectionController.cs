using Rewired;
using Unity.Netcode;
using UnityEngine;

namespace UIControllers
{
    /// <summary>
    /// The co-op character choice. Each penguin has a Rewired player: Bread 0, Fred 1. Locally, the
    /// controller that picks a penguin is given to that penguin's player. Online, each peer picks one
    /// penguin through the PlayerManager RPCs, and its controllers go to that penguin's player. Once
    /// both penguins are taken, the host or the local game resumes the saved scene.
    /// </summary>
    public class CharacterSelectionController : UIController
    {
        public static CharacterSelectionController Instance { get; private set; }

        [SerializeField] private GameObject _breadTaken;
        [SerializeField] private GameObject _fredTaken;

        private bool _breadChosen;
        private bool _fredChosen;
        private bool _loading;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        /// <summary>
        /// Clears the local choices. Online choices live in PlayerManager, which resets them when
        /// networking starts.
        /// </summary>
        public void StartSelection()
        {
            _breadChosen = false;
            _fredChosen = false;
            _loading = false;
        }

        public void SelectBread()
        {
            Select(Penguin.Bread);
        }

        public void SelectFred()
        {
            Select(Penguin.Fred);
        }

        private void Update()
        {
            bool breadTaken = IsTaken(Penguin.Bread);
            bool fredTaken = IsTaken(Penguin.Fred);
            _breadTaken.SetActive(breadTaken);
            _fredTaken.SetActive(fredTaken);

            if (_loading || !breadTaken || !fredTaken)
            {
                return;
            }
            _loading = true;
            // On a guest this does nothing; the host sends it the event.
            StaticInstance<GameManager>.Instance.LoadSavedScene();
        }

        private void Select(Penguin penguin)
        {
            int rewiredPlayer = (int)penguin - 1;
            PlayerManager playerManager = NetworkSingleton<PlayerManager>.Instance;

            if (IsNetworked())
            {
                // The host waits for its guest before choosing.
                if (!playerManager.IsOnline.Value)
                {
                    return;
                }
                bool host = NetworkManager.Singleton.IsHost;
                int other = host ? playerManager._clientPenguin.Value : playerManager._hostPenguin.Value;
                if (other == (int)penguin)
                {
                    return;
                }
                if (host)
                {
                    playerManager.ChangeHostPenguinNameServerRPC((int)penguin);
                }
                else
                {
                    playerManager.ChangeClientPenguinNameServerRPC((int)penguin);
                }
                StaticInstance<ControllerManager>.Instance.AssignAllControllersToPlayer(rewiredPlayer);
                return;
            }

            if (IsTaken(penguin))
            {
                return;
            }
            StaticInstance<ControllerManager>.Instance.AssignControllerToPlayer(
                ReInput.controllers.GetLastActiveController(), rewiredPlayer);
            if (penguin == Penguin.Bread)
            {
                _breadChosen = true;
            }
            else
            {
                _fredChosen = true;
            }
        }

        private bool IsTaken(Penguin penguin)
        {
            if (IsNetworked())
            {
                PlayerManager playerManager = NetworkSingleton<PlayerManager>.Instance;
                return playerManager._hostPenguin.Value == (int)penguin || playerManager._clientPenguin.Value == (int)penguin;
            }
            return penguin == Penguin.Bread ? _breadChosen : _fredChosen;
        }

        /// <summary>
        /// A host waiting for its guest, a guest connecting, or a connected session.
        /// </summary>
        private static bool IsNetworked()
        {
            return EOSLobby.Instance.IsNetworked() || NetworkSingleton<PlayerManager>.Instance.IsOnline.Value;
        }
    }
}

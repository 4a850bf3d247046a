/*
 * Two buttons start networking: the host button fills the address field from PlayerManager's GetIP
 * and starts hosting, while the client button connects to whatever address the field holds; both
 * use port 7777.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NetworkManagerUI : MonoBehaviour
{
    [SerializeField] private Button _hostButton;
    [SerializeField] private Button _clientButton;
    [SerializeField] private TMP_InputField _ipAdress;

    private void Awake()
    {
        _hostButton.onClick.AddListener(() =>
        {
            // Writing the host's own address into the field first means the transport below is
            // configured with exactly the address shown.
            _ipAdress.text = NetworkSingleton<PlayerManager>.Instance.GetIP();
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetConnectionData(_ipAdress.text, 7777, "0.0.0.0");
            NetworkManager.Singleton.StartHost();
            Debug.Log("HOST");
        });

        _clientButton.onClick.AddListener(() =>
        {
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetConnectionData(_ipAdress.text, 7777, "0.0.0.0");
            NetworkManager.Singleton.StartClient();
            Debug.Log("CIENT");
        });
    }
}

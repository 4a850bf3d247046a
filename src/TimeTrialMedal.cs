/*
 * A menu entry for one numbered time trial that locks itself unless the previous trial has a saved
 * medal, and otherwise shows its own saved medal tier and best time. Save data is read only
 * offline or on the host; when online, the host pushes the lock or medal state to clients through
 * client RPCs. Selection goes through a server RPC that relays to every client, so all peers open
 * the same trial and hide the menu together.
 */
using System;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TimeTrialMedal : NetworkBehaviour
{
    [SerializeField]
    private int _timeTrialNumber;
    [SerializeField]
    private GameObject _bronzeMedal;
    [SerializeField]
    private GameObject _silverMedal;
    [SerializeField]
    private GameObject _goldMedal;
    [SerializeField]
    private GameObject _platinumMedal;
    [SerializeField]
    private GameObject noMedal;
    [SerializeField]
    private TextMeshProUGUI _timeDisplay;
    [SerializeField]
    private TextMeshProUGUI _timeTrialName;
    [SerializeField]
    public GameObject _blocked;
    [SerializeField]
    public GameObject _timeTrialSelected;
    [SerializeField]
    private bool _deactivateOnAwake;

    /// <summary>
    /// Medal tier read from save, where 1 to 4 map to bronze, silver, gold and platinum; any other
    /// value leaves the no-medal marker showing.
    /// </summary>
    private int _medal;
    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    private void Start()
    {
        if(_deactivateOnAwake)
        {
            // The parent is hidden, but the rest of Start still runs, so the lock and medal state
            // are ready before it is shown again.
            transform.parent.gameObject.SetActive(false);
        }

        // Online clients skip the save lookups and instead receive their state from the host's
        // client RPCs.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !IsHost)
        {
            return;
        }
        //If we are not time trial 1 (first one), check if we have the medal time for previous one
        if (_timeTrialNumber > 1)
        {
            //If we don't have the medal, block the time trial and don't show locked medal
            if (!SaveSystem.KeyExist("TimeTrial" + (_timeTrialNumber - 1) + "_Medal"))
            {
                _button.interactable = false;
                if (_blocked != null)
                {
                    _blocked.SetActive(true);
                }

                if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    BlockTimeTrialClientRPC();
                }

                return;
            }
        }

        //If we have the medal, show it on our save
        if (SaveSystem.KeyExist("TimeTrial" + _timeTrialNumber + "_Medal"))
        {
            _medal = SaveSystem.LoadData<int>("TimeTrial" + _timeTrialNumber + "_Medal");
            // The saved time is a tick count. Hours are dropped, and the "00" format only pads to
            // two digits, so 5 ms prints as 05 while 123 ms prints as 123.
            TimeSpan time = new TimeSpan(SaveSystem.LoadData<long>("TimeTrial" + _timeTrialNumber + "_Time"));
            _timeDisplay.text = string.Format("{0:00}:{1:00}:{2:00}", time.Minutes, time.Seconds, time.Milliseconds);
            _timeDisplay.gameObject.SetActive(true);
            SetMedal();
            if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
            {
                // Sends the already formatted text, so clients show the host's string without
                // needing their own save.
                SetClientMedalClientRPC(_medal, _timeDisplay.text);
            }
        }
    }

    private void SetMedal()
    {
        switch (_medal)
        {
            case 1:
                _bronzeMedal.SetActive(true);
                break;
            case 2:
                _silverMedal.SetActive(true);
                break;
            case 3:
                _goldMedal.SetActive(true);
                break;
            case 4:
                _platinumMedal.SetActive(true);
                break;
            default:
                return;
        }
        // Only reached for tiers 1 to 4, because the default case returns before hiding the
        // no-medal marker.
        noMedal.SetActive(false);
    }

    public void SetFocusToButton(GameObject button)
    {
        EventSystem.current.SetSelectedGameObject(button);
    }

    public void HoverButton(bool hovered)
    {
        if (hovered)
        {
            // Hovered text turns white, and unhovered text returns to the fixed dark tint.
            _timeDisplay.color = new Color32(255, 255, 255, 255);
            _timeTrialName.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            _timeDisplay.color = new Color32(40, 39, 100, 255);
            _timeTrialName.color = new Color32(40, 39, 100, 255);
        }
    }

    public void BlockTimeTrial()
    {
        if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !IsHost)
        {
            return;
        }
        if (_timeTrialNumber > 1)
        {
            if (!SaveSystem.KeyExist("TimeTrial" + (_timeTrialNumber - 1) + "_Medal") && _button != null)
            {
                _button.interactable = false;
                // Turning the overlay off and then on again restarts whatever runs when it is
                // enabled, even if it was already active.
                _blocked.SetActive(false);
                _blocked.SetActive(true);

                if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                {
                    BlockTimeTrialClientRPC();
                }
            }
        }
    }

    [ClientRpc]
    private void BlockTimeTrialClientRPC()
    {
        _button.interactable = false;
        _blocked.SetActive(false);
        _blocked.SetActive(true);
    }

    [ClientRpc]
    private void SetClientMedalClientRPC(int medal, string time)
    {
        // The host is also the server, so it returns here, and only pure clients apply the
        // received medal.
        if (IsServer || IsOwner || IsHost)
        {
            return;
        }

        _medal = medal;
        _timeDisplay.text = time;
        _timeDisplay.gameObject.SetActive(true);
        SetMedal();
    }

    public void SelectTimeTrial()
    {
        if(!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            Select();
        }
        else
        {
            // Online, even the host goes through the server RPC, so Select runs once on every peer
            // through the client RPC.
            SelectTimeTrialServerRPC();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void SelectTimeTrialServerRPC()
    {
        SelectTimeTrialClientRPC();
    }

    [ClientRpc]
    private void SelectTimeTrialClientRPC()
    {
        Select();
    }

    private void Select()
    {
        _timeTrialSelected.SetActive(true);
        TimeTrialsPopupController.Instance.SelectTimeTrial(_timeTrialNumber);
        // Moves UI focus to the first button found under the selected-trial panel.
        SetFocusToButton(_timeTrialSelected.GetComponentInChildren<Button>().gameObject);
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !IsHost)
        {
            // On clients, that button stays disabled so only the host can press it.
            _timeTrialSelected.GetComponentInChildren<Button>().interactable = false;
        }
        // Hides the grandparent, which is two levels above the parent that Start may hide.
        transform.parent.parent.gameObject.SetActive(false);
    }

    [ServerRpc(RequireOwnership = false)]
    public void DeactivateParentServerRPC()
    {
        DeactivateParentClientRPC();
    }

    [ClientRpc]
    private void DeactivateParentClientRPC()
    {
        transform.parent.gameObject.SetActive(false);
    }
}

using UnityEngine;
using Unity.Netcode;

public class LabCover : NetworkBehaviour
{
    private void Awake()
    {
        // Completed this session: hide immediately, before any load event.
        if (StaticInstance<GameManager>.Instance.BellHouseJustCompleted)
        {
            transform.gameObject.SetActive(false);
        }

        SaveSystem.OnLoad.AddListener(CheckIfBellIsCompleted);
        SaveSystem.OnLoadClient.AddListener(ClientCheckIfBellIsCompleted);
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad.RemoveListener(CheckIfBellIsCompleted);
        SaveSystem.OnLoadClient.RemoveListener(ClientCheckIfBellIsCompleted);
    }

    private void CheckIfBellIsCompleted()
    {
        // A missing key means the lab was never completed, so the cover stays.
        if (!SaveSystem.KeyExist("BellLabCompleted"))
            return;
        
        if (SaveSystem.LoadData<bool>("BellLabCompleted"))
        {
            transform.gameObject.SetActive(false);
        }
    }

    #region Client Load

    private void ClientCheckIfBellIsCompleted()
    {
        // The answer comes from the server's save data, not the client's.
        LoadClientConditionServerRPC();
    }

    /// <summary>
    /// RequireOwnership false lets any client call this on an object it doesn't own.
    /// </summary>
    [ServerRpc (RequireOwnership = false)]
    private void LoadClientConditionServerRPC()
    {
        if (!SaveSystem.KeyExist("BellLabCompleted"))
            return;

        // Get the condition and send it back to the client so every client, every time they connect will start the condition.
        // This ensures all the clients at any point will have the condition completed.
        LoadClientConditionClientRPC(SaveSystem.LoadData<bool>("BellLabCompleted"));
    }

    /// <summary>
    /// Sent to all clients, so each rechecks whenever any client loads.
    /// </summary>
    [ClientRpc]
    private void LoadClientConditionClientRPC(bool condition)
    {
        if (condition)
        {
            transform.gameObject.SetActive(false);
        }
    }
}
#endregion

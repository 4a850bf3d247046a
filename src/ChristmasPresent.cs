using UnityEngine;
using Unity.Netcode;

/// <summary>
/// Present the player carries to the tree; once placed it stays locked and its position is saved
/// under its object name. Loading a save from before it was placed frees it again.
/// </summary>
public class ChristmasPresent : NetworkBehaviour
{
    [SerializeField] private Grabbable _grabbable = null;

    private bool _placed = false;

    private void Awake()
    {
        SaveSystem.OnLoad.AddListener(LoadPresent);
        SaveSystem.OnLoadClient.AddListener(LoadClientPresent);
        // Any held present is dropped when a checkpoint is saved or loaded, so a save never
        // captures it mid-carry.
        PenguinInputController.OnSaveCheckpointDown?.AddListener(ReleaseObject);
        PenguinInputController.OnLoadCheckpointDown?.AddListener(ReleaseObject);
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad.RemoveListener(LoadPresent);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientPresent);
        PenguinInputController.OnSaveCheckpointDown?.RemoveListener(ReleaseObject);
        PenguinInputController.OnLoadCheckpointDown?.RemoveListener(ReleaseObject);
    }

    private void LoadPresent()
    {
        // A saved position exists only for presents already delivered, so finding the key means
        // the present is placed.
        if (SaveSystem.KeyExist(this.gameObject.name + "_Position"))
        {
            transform.position = SaveSystem.LoadData<Vector3>(this.gameObject.name + "_Position");
            PresentPlaced();
        }
        else if (_placed)
        {
            // Placed after that save, whose tree state does not count it: it can be carried and
            // counted again.
            _placed = false;
            _grabbable.enabled = true;
            _grabbable.MakeGrabbable();
            this.gameObject.tag = "ChristmasPresent";
        }
    }

    private void LoadClientPresent()
    {
        // Clients ask the host, which replies only if the present is placed there.
        PlacePresentServerRPC();
    }

    public void SavePresent()
    {
        if (_placed)
            SaveSystem.SaveData(this.gameObject.name + "_Position", transform.position);
    }

    /// <summary>
    /// Runs on every peer; clearing the tag stops the tree trigger from counting this present
    /// again.
    /// </summary>
    public void PresentPlaced()
    {
        _placed = true;
        _grabbable.ReleaseObjectNoForce();
        _grabbable.MakeUngrabbable();
        _grabbable.enabled = false;
        this.gameObject.tag = "Untagged";
    }

    private void ReleaseObject(PenguinActionsController penguin)
    {
        _grabbable.ReleaseObjectNoForce();
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlacePresentServerRPC()
    {
        if (_placed) PlacePresentClientRPC();
    }

    [ClientRpc]
    private void PlacePresentClientRPC()
    {
        PresentPlaced();
    }
}

using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The ClientRpcs that hand the host's UI events and collectables on to the guest. Each returns on
/// the host, which applies the value itself, and offline they do nothing.
/// </summary>
public partial class PlayerManager
{
    /// <summary>
    /// A guest's flag is saved by the host, which holds the save file.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SaveCheckpointServerRPC(Vector3 position, float facingX)
    {
        CheckpointController.Instance.SaveFlag(position, facingX);
    }

    [ClientRpc]
    public void SendEventClientRPC(UIStateMachineEvents uiEvent)
    {
        if (IsHost || !IsOnline.Value) return;
        GameManager.Instance.SendEvent(uiEvent);
    }

    [ClientRpc]
    void LoadClientSkinsClientRPC(Skins skins)
    {
        if (IsHost) return;
        CollectablesManager.Instance.ClientLoadSkins(skins);
    }

    [ClientRpc]
    void LoadClientPhotosClientRPC(PhotosToCollect photos)
    {
        if (IsHost) return;
        CollectablesManager.Instance.ClientLoadPhotos(photos);
    }

    [ClientRpc]
    void LoadClientManualPagesClientRPC(ManualPages pages)
    {
        if (IsHost) return;
        CollectablesManager.Instance.ClientLoadManualPages(pages);
    }

    [ClientRpc]
    void LoadClientAchievementsClientRPC(Achievements achievements)
    {
        if (IsHost) return;
        CollectablesManager.Instance.ClientLoadAchievements(achievements);
    }

    [ClientRpc]
    void LoadClientMusicClientRPC(Music music)
    {
        if (IsHost) return;
        CollectablesManager.Instance.ClientLoadMusic(music);
    }

    [ClientRpc]
    void LoadClientMissionsClientRPC(DialogMision missions)
    {
        if (IsHost) return;
        DialogMisionController.Instance.SetClientMissions(missions);
    }
}

using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Keeps the planted flag in the current save and brings both penguins back to it. Its child
/// RopeSkinController dresses the rope between them.
/// </summary>
public class CheckpointController : StaticInstance<CheckpointController>
{
    private const string POSITION = "CheckpointPosition";
    private const string FACING = "CheckpointFacing";

    /// <summary>
    /// Stores the flag and saves the game with it. A guest cannot write the save, so it hands the
    /// flag to the host.
    /// </summary>
    public void SaveGame(Vector3 position, float facingX)
    {
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
        {
            NetworkSingleton<PlayerManager>.Instance.SaveCheckpointServerRPC(position, facingX);
            return;
        }
        SaveFlag(position, facingX);
    }

    /// <summary>
    /// The host's part of SaveGame.
    /// </summary>
    public void SaveFlag(Vector3 position, float facingX)
    {
        SaveSystem.SaveData(POSITION, position);
        SaveSystem.SaveData(FACING, facingX);
        SaveSystem.SaveGame();
    }

    public bool CheckPointExist()
    {
        return SaveSystem.KeyExist(POSITION);
    }

    /// <summary>
    /// Puts both penguins on the flag, facing the way its planter faced.
    /// </summary>
    public void LoadGame()
    {
        Vector3 position = SaveSystem.LoadData<Vector3>(POSITION);
        Vector3 scale = new Vector3(SaveSystem.LoadData<float>(FACING), 1f, 1f);

        Bread.Instance.PenguinTransform.position = position;
        Bread.Instance.PenguinTransform.localScale = scale;
        Fred.Instance.PenguinTransform.position = position;
        Fred.Instance.PenguinTransform.localScale = scale;
    }
}

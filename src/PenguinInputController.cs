using Rewired;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reads a penguin's Rewired player and raises the game's input events with that penguin. In
/// local co-op Bread reads player 0 and Fred player 1; in single player both read player 2, whose
/// actions carry the penguin's id ("Jump 0", "Jump 1"); online the owning peer reads its player 0.
/// Disabling the component stops the penguin's input.
/// </summary>
public class PenguinInputController : MonoBehaviour
{
    private const int SINGLE_PLAYER = 2;
    private const int EMOTES = 5;

    /// <summary>
    /// (penguin id, penguin transform).
    /// </summary>
    public static UnityEvent<int, Transform> OnInteract = new UnityEvent<int, Transform>();
    public static UnityEvent<PenguinActionsController> OnSaveCheckpointDown = new UnityEvent<PenguinActionsController>();
    public static UnityEvent<PenguinActionsController> OnSaveCheckpointUp = new UnityEvent<PenguinActionsController>();
    public static UnityEvent<PenguinActionsController> OnLoadCheckpointDown = new UnityEvent<PenguinActionsController>();

    /// <summary>
    /// The bool is true when the button was released.
    /// </summary>
    public static UnityEvent<PenguinActionsController, bool> OnLoadCheckpointUp = new UnityEvent<PenguinActionsController, bool>();

    /// <summary>
    /// Emote 0 to 4: 3 is rock-paper-scissors, 4 the timer.
    /// </summary>
    public static UnityEvent<int, PenguinActionsController> OnEmotePlayed = new UnityEvent<int, PenguinActionsController>();

    /// <summary>
    /// 0 Bread, 1 Fred: the id of SkinController and the dummies.
    /// </summary>
    [SerializeField] private int _penguinID;
    [SerializeField] private PenguinActionsController _penguin;

    private void Update()
    {
        if (_penguin.IsOnline && !_penguin.IsOwner)
            return;

        bool singlePlayer = StaticInstance<GameManager>.Instance.GameMode == 1;
        Player player = ReInput.players.GetPlayer(singlePlayer ? SINGLE_PLAYER : _penguin.IsOnline ? 0 : _penguinID);
        string suffix = singlePlayer ? " " + _penguinID : "";

        _penguin.Movement = player.GetAxis("Move" + suffix);
        if (player.GetButtonDown("Jump" + suffix))
            _penguin.Jump();

        if (player.GetButtonDown("Interact" + suffix))
            OnInteract.Invoke(_penguinID, _penguin.transform);

        // Checkpoints are an assist.
        if (StaticInstance<AssistModeManager>.Instance.CheckPoints)
        {
            if (player.GetButtonDown("SaveCheckpoint" + suffix))
                OnSaveCheckpointDown.Invoke(_penguin);
            if (player.GetButtonUp("SaveCheckpoint" + suffix))
                OnSaveCheckpointUp.Invoke(_penguin);
            if (player.GetButtonDown("LoadCheckpoint" + suffix))
                OnLoadCheckpointDown.Invoke(_penguin);
            if (player.GetButtonUp("LoadCheckpoint" + suffix))
                OnLoadCheckpointUp.Invoke(_penguin, true);
        }

        for (int emote = 0; emote < EMOTES; emote++)
        {
            if (player.GetButtonDown("Emote" + emote + suffix))
                OnEmotePlayed.Invoke(emote, _penguin);
        }
    }
}

using Rewired;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pauses the game: time stops and the UI state machine gets the Pause event. The "Pause" button
/// of a penguin's Rewired player toggles it while pausing is enabled. An online guest's press is
/// decided by the host through PlayerManager.PauseServerRPC.
/// </summary>
public class Pause : StaticInstance<Pause>
{
    /// <summary>
    /// The penguins' Rewired players: 0 and 1 in co-op, 2 in single player.
    /// </summary>
    private static readonly int[] PenguinPlayers = { 0, 1, 2 };

    public UnityEvent onGamePaused = new UnityEvent();
    public UnityEvent onGameResumed = new UnityEvent();

    public bool PauseEnabled { get; private set; }
    public bool Paused { get; private set; }

    private void Update()
    {
        foreach (int player in PenguinPlayers)
        {
            if (ReInput.players.GetPlayer(player).GetButtonDown("Pause"))
            {
                PausePressed();
                return;
            }
        }
    }

    /// <summary>
    /// Makes the choice PauseServerRPC makes for a guest: pause, or leave the pause menu for the
    /// saved scene (inside a time trial, through the Pause event again).
    /// </summary>
    private void PausePressed()
    {
        if (!PauseEnabled) return;

        if (PlayerManager.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
        {
            PlayerManager.Instance.PauseServerRPC();
            return;
        }

        if (!Paused)
        {
            SetPause(true);
            return;
        }

        SetPause(false);
        if (GameManager.Instance.IsInTimeTrial)
            GameManager.Instance.SendEvent(UIStateMachineEvents.Pause);
        else
            GameManager.Instance.LoadSavedScene();
    }

    /// <summary>
    /// Blocks pausing, e.g. during cinematics.
    /// </summary>
    public void SetEnablePause(bool value)
    {
        PauseEnabled = value;
    }

    /// <summary>
    /// Resuming always raises onGameResumed, even when not paused: a time trial calls it after its
    /// intro to start the timers.
    /// </summary>
    public void SetPause(bool pause)
    {
        if (!pause)
        {
            Paused = false;
            Time.timeScale = 1f;
            onGameResumed.Invoke();
            return;
        }

        if (Paused) return;
        Paused = true;
        Time.timeScale = 0f;
        // Online the guest's menu follows the host's; offline this does nothing.
        PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.Pause);
        GameManager.Instance.SendEvent(UIStateMachineEvents.Pause);
        onGamePaused.Invoke();
    }
}

using EVVONEX.Effects.Audio;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Base of Bread and Fred: the handle on one penguin that cinematics, checkpoints and scene
/// objects use to freeze, hide, mute and release it. Online, input, mobility and platform changes
/// go through the host to every peer, so they reach the peer that owns the penguin.
/// </summary>
public abstract class PenguinHandle : NetworkBehaviour
{
    private enum Command
    {
        Input,
        ExitPlatform,
        MovableOnPlatforms
    }

    [SerializeField] private PenguinActionsController _penguin;
    [SerializeField] private PenguinInputController _input;
    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private SpriteRenderer _spriteRenderer;

    public PenguinActionsController Penguin => _penguin;
    public Transform PenguinTransform => _penguin.transform;

    public void DisableInput()
    {
        Run(Command.Input, false);
    }

    public void EnableInput()
    {
        Run(Command.Input, true);
    }

    public void ForceExitPlatform()
    {
        Run(Command.ExitPlatform, true);
    }

    public void SetPlayerMovableOnPlatforms(bool value)
    {
        Run(Command.MovableOnPlatforms, value);
    }

    /// <summary>
    /// Freezes or frees the whole body: static without gravity, and no jumping.
    /// </summary>
    public void SetPlayerMobility(bool mobile)
    {
        if (_penguin.IsOnline)
            _penguin.NetworkSetPlayerMobilityServerRPC(mobile, true);
        else
            _penguin.SetPlayerMobility(mobile, true);
    }

    public void SetIdle()
    {
        _penguin.ForceState(PenguinActions.Idle);
    }

    public void MuteAudio(bool mute)
    {
        _audioPlayer.AudioEnabled = !mute;
    }

    public void SetSpriteRendererActive(bool active)
    {
        _spriteRenderer.enabled = active;
    }

    private void Run(Command command, bool value)
    {
        if (_penguin.IsOnline)
            RunServerRpc(command, value);
        else
            Apply(command, value);
    }

    [ServerRpc(RequireOwnership = false)]
    private void RunServerRpc(Command command, bool value)
    {
        RunClientRpc(command, value);
    }

    [ClientRpc]
    private void RunClientRpc(Command command, bool value)
    {
        Apply(command, value);
    }

    private void Apply(Command command, bool value)
    {
        switch (command)
        {
            case Command.Input:
                _input.enabled = value;
                break;
            case Command.ExitPlatform:
                _penguin.ResetParent();
                break;
            case Command.MovableOnPlatforms:
                _penguin.SetMovableOnPlatforms(value);
                break;
        }
    }
}

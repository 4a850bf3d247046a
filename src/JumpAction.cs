/*
 * Handles the jump. Enter sets an upward velocity, directly offline or through a server RPC from
 * the owner, with a 0.1 s cooldown that makes repeated online entries do nothing. Each update, run
 * offline or on the owner, sets _grounded after 0.5 s and sends "Fall" once the height drops below
 * the highest point so far. Clean restores the jump force captured in Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using EVVONEX.Effects.Audio;
using HutongGames.PlayMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinJump", menuName = "Actions/Jump", order = 1)]
public class JumpAction : PenguinAction
{
    private float _lastPosition;
    private float _detectGroundTimer;
    [SerializeField] public float _jumpForce;
    private float _jumpForceAux;
    private bool _recentlyJumped = false;

    public override void Initialize()
    {
        base.Initialize();
        // Backup used by Clean to restore _jumpForce, which is public and can be changed at
        // runtime.
        _jumpForceAux = _jumpForce;
        _recentlyJumped = false;
    }

    public override void Enter()
    {
        // During the cooldown the whole Enter is skipped, base.Enter included.
        if(_recentlyJumped)
            return;

        base.Enter();
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            // The whole velocity is replaced, so a force of 8 gives (0, 8) and any horizontal
            // speed is lost.
            Controller.Rb.velocity = (Vector2.up * _jumpForce);
        }
        else
        {
            if (Controller.IsOwner)
            {
                Controller.JumpServerRpc(_jumpForce);
                _recentlyJumped = true;
                Controller.StartActionCoroutine(JumpCD());
            }
        }
        
        _lastPosition = _controllerTransform.position.y;
        _detectGroundTimer = 0f;
        _grounded = false;
        Controller.JumpEnabled = false;
    }

    private IEnumerator JumpCD()
    {
        yield return new WaitForSeconds(0.1f);
        _recentlyJumped = false;
    }

    public override void LogicUpdate()
    {
        if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !Controller.IsOwner)
            return;
        
        _detectGroundTimer += Time.deltaTime;

        // Grounded becomes true after half a second, whatever the height.
        if (_detectGroundTimer >= 0.5f)
        {
            _grounded = true;
        }

        // _lastPosition only grows, so heights 1.0, 1.2, 1.1 send "Fall" at 1.1, and again on
        // every frame spent below the peak.
        if (_lastPosition > _controllerTransform.position.y)
        {
            Controller.SendPlayerMakerEvent("Fall");
        }
        else
            _lastPosition = _controllerTransform.position.y;
        
        base.LogicUpdate();
    }

    public override void Exit()
    {
        base.Exit();
        // Jumping stays disabled on leaving the state.
        Controller.JumpEnabled = false;
        _grounded = false;
    }

    public override void Clean()
    {
        base.Clean();
        _jumpForce = _jumpForceAux;
    }
}

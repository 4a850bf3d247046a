using System;
using System.Collections;
using AlleNex.Utilities;
using EVVONEX.Effects.Audio;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs one penguin's movement state machine of PenguinAction assets. The penguin's PlayMaker FSM
/// decides the transitions: events go to it through SendPlayerMakerEvent, and its states call
/// ChangeState. The controller also moves the body from Movement, reads the ground below it and
/// gives the actions the penguin's animator, rope joint, audio and skin.
/// </summary>
public class PenguinActionsController : NetworkBehaviour
{
    private const int EMOTE_LAYER = 1;
    private const string WHITE_FLASH = "_WhiteFlash";

    [SerializeField] private PenguinActionsController _companion;
    [SerializeField] private PenguinAction[] _actions;
    [SerializeField] private PenguinActions _initialState = PenguinActions.Idle;

    [Space(5)]
    [SerializeField] private LayerMask _groundLayer;
    [SerializeField] private float _groundCheckDistance = 0.65f;
    [SerializeField] private float _speed = 5f;
    [SerializeField] private float _iceAcceleration = 10f;

    [Space(5)]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private float _whiteFlashDuration = 0.2f;

    public Animator _animator;

    public UnityEvent<PenguinActions, PenguinActionsController> OnStateChanged = new UnityEvent<PenguinActions, PenguinActionsController>();

    private PlayMakerFSM _fsm;
    private SkinController _skinController;
    private AudioPlayer _audioPlayer;
    private Transform _originalParent;
    private bool _mobile = true;
    private bool _movableOnPlatforms = true;

    // -1 means no choice. The owner writes it; the companion reads it on every peer.
    private NetworkVariable<int> _rockPaperScissors = new NetworkVariable<int>(-1);

    public PenguinActionsController Companion => _companion;
    public PenguinAction CurrentState { get; private set; }
    public PenguinFlags Flags { get; private set; }
    public bool IsOnline => NetworkSingleton<PlayerManager>.Instance.IsOnline.Value;
    public bool IsGrounded => GroundHit();
    public bool JumpEnabled { get; set; } = true;
    public Rigidbody2D Rb { get; private set; }
    public BoxCollider2D BoxCollider2D { get; private set; }
    public DistanceJoint2D DistanceJoint2D { get; private set; }
    public LayerMask GroundLayer => _groundLayer;

    /// <summary>
    /// Horizontal input in [-1, 1], written by PenguinInputController.
    /// </summary>
    public float Movement { get; set; }

    #region Lifecycle

    /// <summary>
    /// Every action is initialized here, before any Start, so both penguins hold a state when the
    /// first Enter asks for the companion's.
    /// </summary>
    private void Awake()
    {
        Rb = GetComponent<Rigidbody2D>();
        BoxCollider2D = GetComponent<BoxCollider2D>();
        DistanceJoint2D = GetComponent<DistanceJoint2D>();
        _fsm = GetComponent<PlayMakerFSM>();
        _skinController = GetComponentInChildren<SkinController>();
        _audioPlayer = GetComponentInChildren<AudioPlayer>();
        _originalParent = transform.parent;

        foreach (PenguinAction action in _actions)
            action.Initialize(this);
        CurrentState = GetAction(_initialState);
    }

    private void Start()
    {
        CurrentState.Enter();
    }

    private void Update()
    {
        UpdateGround();
        CurrentState.LogicUpdate();
    }

    private void FixedUpdate()
    {
        if (!_mobile || Rb.bodyType == RigidbodyType2D.Static || (IsOnline && !IsOwner))
            return;

        if (Flags.HasFlag(PenguinFlags.OnIce))
            Rb.AddForce(new Vector2(Movement * _iceAcceleration, 0f));
        else
            Rb.velocity = new Vector2(Movement * _speed, Rb.velocity.y);

        // The x scale is the facing direction.
        Vector3 scale = new Vector3(Mathf.Sign(Movement), 1f, 1f);
        if (Movement == 0 || scale == transform.localScale)
            return;
        if (IsOnline)
            UpdateClientScaleServerRpc(scale);
        else
            transform.localScale = scale;
    }

    public override void OnDestroy()
    {
        foreach (PenguinAction action in _actions)
            action.Clean();
        base.OnDestroy();
    }

    #endregion

    #region State machine

    /// <summary>
    /// Called by the FSM's states: exits the current action, enters the new one and raises
    /// OnStateChanged, unless the new action's Enter already moved on to another state.
    /// </summary>
    public void ChangeState(PenguinActions type)
    {
        if (CurrentState.Type == type)
            return;

        PenguinAction next = GetAction(type);
        CurrentState.Exit();
        CurrentState = next;
        if (type == PenguinActions.Idle || type == PenguinActions.Walk)
            JumpEnabled = true;
        next.Enter();

        if (CurrentState == next)
            OnStateChanged?.Invoke(type, this);
    }

    /// <summary>
    /// Moves the FSM to the state of that name and the actions with it.
    /// </summary>
    public void ForceState(PenguinActions type)
    {
        _fsm.SetState(type.ToString());
        ChangeState(type);
    }

    public void SendPlayerMakerEvent(string fsmEvent)
    {
        _fsm.SendEvent(fsmEvent);
    }

    public void StartActionCoroutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }

    private PenguinAction GetAction(PenguinActions type)
    {
        return Array.Find(_actions, action => action.Type == type);
    }

    #endregion

    #region Movement

    /// <summary>
    /// JumpEnabled alone decides: an action that only stops the movement (Anchor) leaves jumping on.
    /// </summary>
    public void Jump()
    {
        if (JumpEnabled)
            SendPlayerMakerEvent("Jump");
    }

    /// <summary>
    /// An immobile penguin ignores Movement and stops, unless it is sliding on ice. With
    /// updateBody the body is also made static (no gravity) and jumping follows mobility.
    /// </summary>
    public void SetPlayerMobility(bool mobile, bool updateBody)
    {
        _mobile = mobile;
        if (!mobile && !Flags.HasFlag(PenguinFlags.OnIce))
            Rb.velocity = new Vector2(0f, Rb.velocity.y);

        if (!updateBody)
            return;
        Rb.bodyType = mobile ? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
        JumpEnabled = mobile;
    }

    public void SetMovableOnPlatforms(bool value)
    {
        _movableOnPlatforms = value;
    }

    /// <summary>
    /// Leaves the moving object the penguin was riding.
    /// </summary>
    public void ResetParent()
    {
        transform.parent = _originalParent;
        Flags &= ~PenguinFlags.OnMovablePlatform;
    }

    private RaycastHit2D GroundHit()
    {
        return Physics2D.Raycast(transform.position, Vector2.down, _groundCheckDistance, _groundLayer);
    }

    /// <summary>
    /// The ground's tag gives the flags, and a moving platform carries the penguin as its child.
    /// </summary>
    private void UpdateGround()
    {
        RaycastHit2D hit = GroundHit();
        Flags = hit ? GetFlag(hit.transform.tag) : PenguinFlags.None;

        Transform parent = Flags == PenguinFlags.OnMovablePlatform && _movableOnPlatforms ? hit.transform : _originalParent;
        if (transform.parent != parent)
            transform.parent = parent;
    }

    private static PenguinFlags GetFlag(string groundTag)
    {
        switch (groundTag)
        {
            case "Ice":
                return PenguinFlags.OnIce;
            case "MovablePlatform":
                return PenguinFlags.OnMovablePlatform;
            case "DestructableBlocks":
                return PenguinFlags.OnDestructableBlock;
            default:
                return PenguinFlags.None;
        }
    }

    #endregion

    #region Animation, audio and skin

    public void SetAnimation(string state)
    {
        _animator.Play(state);
    }

    public void SetAnimationInt(string parameter, int value)
    {
        _animator.SetInteger(parameter, value);
    }

    public void SetAnimationBool(string parameter, bool value)
    {
        _animator.SetBool(parameter, value);
    }

    /// <summary>
    /// 0 is no emote.
    /// </summary>
    public void SetEmote(int emote)
    {
        _animator.SetInteger("Emote", emote);
    }

    /// <summary>
    /// Plays on the emote layer, over the body's animation.
    /// </summary>
    public void PlayEmote(string emote)
    {
        _animator.Play(emote, EMOTE_LAYER);
    }

    public void SetRockPapersScissors(int value)
    {
        if (!IsOnline || IsOwner)
            _rockPaperScissors.Value = value;
    }

    public int GetRockPaperScissors()
    {
        return _rockPaperScissors.Value;
    }

    public void PlayAudio(AudioObject audioObject)
    {
        _audioPlayer.PlaySound(audioObject);
    }

    public void ChangeSkin(Skins skin)
    {
        _skinController.ChangeSkin(Mathp.FlagToInt((int)skin), _skinController.PenguinID);
    }

    public void DoWhiteFlash()
    {
        StartCoroutine(WhiteFlash());
    }

    private IEnumerator WhiteFlash()
    {
        Material material = _spriteRenderer.sharedMaterial;
        for (float t = 0f; t < _whiteFlashDuration; t += Time.deltaTime)
        {
            material.SetFloat(WHITE_FLASH, 1f - t / _whiteFlashDuration);
            yield return null;
        }
        material.SetFloat(WHITE_FLASH, 0f);
    }

    #endregion

    #region Network

    [ServerRpc(RequireOwnership = false)]
    public void NetworkSetPlayerMobilityServerRPC(bool mobile, bool updateBody)
    {
        SetPlayerMobilityClientRpc(mobile, updateBody);
    }

    [ClientRpc]
    private void SetPlayerMobilityClientRpc(bool mobile, bool updateBody)
    {
        SetPlayerMobility(mobile, updateBody);
    }

    [ServerRpc(RequireOwnership = false)]
    public void UpdateClientSpriteRotationServerRpc(Quaternion rotation)
    {
        UpdateClientSpriteRotationClientRpc(rotation);
    }

    [ClientRpc]
    private void UpdateClientSpriteRotationClientRpc(Quaternion rotation)
    {
        _spriteRenderer.transform.rotation = rotation;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ChangeDistanceJointServerRpc(float distance)
    {
        ChangeDistanceJointClientRpc(distance);
    }

    [ClientRpc]
    private void ChangeDistanceJointClientRpc(float distance)
    {
        DistanceJoint2D.distance = distance;
    }

    [ServerRpc(RequireOwnership = false)]
    public void UpdateClientScaleServerRpc(Vector3 scale)
    {
        UpdateClientScaleClientRpc(scale);
    }

    [ClientRpc]
    private void UpdateClientScaleClientRpc(Vector3 scale)
    {
        transform.localScale = scale;
    }

    [ServerRpc(RequireOwnership = false)]
    public void JumpServerRpc(float force)
    {
        JumpClientRpc(force);
    }

    [ClientRpc]
    private void JumpClientRpc(float force)
    {
        Rb.velocity = Vector2.up * force;
    }

    /// <summary>
    /// The host answers with the skin this penguin wears in its game.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ClientLoadEquipedSkinServerRPC()
    {
        LoadEquipedSkinClientRpc(_skinController.SelectedSkin);
    }

    [ClientRpc]
    private void LoadEquipedSkinClientRpc(int skin)
    {
        if (IsHost)
            return;
        _skinController.ChangeSkin(skin, _skinController.PenguinID);
    }

    #endregion
}

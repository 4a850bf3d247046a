/*
 * Drives the two-penguin checkpoint routine: holding the save input plays a planting animation
 * and, after a fixed delay, saves a checkpoint. Holding the load input sends Charlie to a target
 * point, carries both penguins off during an iris transition, loads the saved game and brings them
 * back. Input events feed PlantFlag, CancelPlantFlag, CallCharlie and CancelCallCharlie, and any
 * non-idle state change cancels a plant or call in progress. Charlie's movement runs in three
 * coroutines that share one elapsed-time counter, so a cancelled call reverses from wherever
 * Charlie is. Each visual or audio step acts locally offline and goes through a server RPC online,
 * and most of those relay to a client RPC.
 */
using System.Collections;
using System.Collections.Generic;
using AlleNex.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Unity.Netcode;
using FMODUnity;

public class CheckpointAnimation : NetworkBehaviour
{
    [Header("Charlie")]
    [SerializeField] private Transform _charlie;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Animator _charlieAnimator;
    [SerializeField] private GameObject _breadAndFredSprites;
    [SerializeField] private Transform _targetPoint;
    [SerializeField] private float _callCharlieDuration;
    [SerializeField] private LineRenderer _rope;
    [SerializeField] private StudioEventEmitter _searchInBagBreadSound;
    [SerializeField] private StudioEventEmitter _searchInBagFredSound;
    [SerializeField] private StudioEventEmitter _callCharlieBreadSound;
    [SerializeField] private StudioEventEmitter _callCharlieFredSound;
    [SerializeField] private StudioEventEmitter _grabPlayers;

    /// <summary>
    /// Charlie's resting local position, captured in Awake; the call and back animations lerp
    /// between it and _targetPoint, and LoadCheckpoint mirrors its x to get the off-screen exit
    /// point.
    /// </summary>
    private Vector2 _charlieOriginalPos;
    /// <summary>
    /// Per-penguin busy flags: a plant or call for one penguin is only started when its flag is
    /// clear and only cancelled when it is set, so repeated input events don't restart or
    /// double-cancel.
    /// </summary>
    private bool _breadPlantingFlag;
    private bool _fredPlantingFlag;
    private bool _breadCallingCharlie;
    private bool _fredCallingCharlie;
    /// <summary>
    /// Elapsed time shared by CharlieCallAnimation, CharlieBackAnimation and LoadCheckpoint. It
    /// counts up while Charlie approaches and down while he leaves, so a cancel halfway through
    /// starts the return from Charlie's current point rather than from the target.
    /// </summary>
    private float _callCharlieAnimationTime;
    /// <summary>
    /// Cached knowledge that a save exists; once true, CallCharlie skips asking
    /// CheckpointController, and LoadCheckPointInfoClientRPC can overwrite it in either direction.
    /// </summary>
    private bool _checkpointExists;

    /// <summary>
    /// Created once in Awake and reused by every PlantFlagAnimation run instead of allocating a new
    /// wait each time.
    /// </summary>
    private WaitForSeconds _plantFlagAnimationDuration;
    private Coroutine _breadPlantFlagCoroutine;
    private Coroutine _fredPlantFlagCoroutine;
    /// <summary>
    /// Camera damping read in Start, so LoadCheckpoint can restore it after zeroing damping for the
    /// jump to the loaded position.
    /// </summary>
    private Vector2 _originalDamping;

    public UnityEvent OnStartPlantingFlag;
    public UnityEvent OnStartCallingCharlie;
    public UnityEvent OnCharlieCalled;
    public UnityEvent OnCharlieLanded;

    private void Awake()
    {
        _charlieOriginalPos = _charlie.transform.localPosition;
        // The save and load inputs are wired as press/release pairs; the release handlers undo
        // whatever the press handler started for the same penguin.
        PenguinInputController.OnSaveCheckpointDown?.AddListener(PlantFlag);
        PenguinInputController.OnSaveCheckpointUp?.AddListener(CancelPlantFlag);
        PenguinInputController.OnLoadCheckpointDown?.AddListener(CallCharlie);
        PenguinInputController.OnLoadCheckpointUp?.AddListener(CancelCallCharlie);
        SaveSystem.OnLoadClient?.AddListener(LoadCheckpointInfo);
        // Charlie starts at rest, so the first call animation begins from progress zero.
        _callCharlieAnimationTime = 0;
        _plantFlagAnimationDuration = new WaitForSeconds(1.1f);
    }

    private void OnDestroy()
    {
        PenguinInputController.OnSaveCheckpointDown?.RemoveListener(PlantFlag);
        PenguinInputController.OnSaveCheckpointUp?.RemoveListener(CancelPlantFlag);
        PenguinInputController.OnLoadCheckpointDown?.RemoveListener(CallCharlie);
        PenguinInputController.OnLoadCheckpointUp?.RemoveListener(CancelCallCharlie);
        // Unsubscribes from the penguins' state events that Start subscribed to.
        Bread.Instance.Penguin.OnStateChanged?.RemoveListener(StateChanged);
        Fred.Instance.Penguin.OnStateChanged?.RemoveListener(StateChanged);
        SaveSystem.OnLoadClient?.RemoveListener(LoadCheckpointInfo);
        // RemoveAllListeners clears only listeners added from code, not ones assigned in the
        // inspector.
        OnStartPlantingFlag.RemoveAllListeners();
        OnStartCallingCharlie.RemoveAllListeners();
        OnCharlieCalled.RemoveAllListeners();
        OnCharlieLanded.RemoveAllListeners();
    }

    void Start()
    {
        Bread.Instance.Penguin.OnStateChanged?.AddListener(StateChanged);
        Fred.Instance.Penguin.OnStateChanged?.AddListener(StateChanged);

        _originalDamping = StaticInstance<CameraController>.Instance.GetDamping();
    }

    /// <summary>
    /// Any action other than Idle interrupts the penguin's checkpoint action. The call is cancelled
    /// with released false, so the penguin's new animation isn't overwritten by Idle, and a pending
    /// plant is stopped before its delayed save can run.
    /// </summary>
    private void StateChanged(PenguinActions newAction, PenguinActionsController penguin)
    {
        if (newAction != PenguinActions.Idle)
        {
            if (penguin == Bread.Instance.Penguin)
            {
                if (_breadCallingCharlie)
                {
                    CancelCallCharlie(penguin, false);
                }
                if (_breadPlantingFlag)
                {
                    StopCoroutine(_breadPlantFlagCoroutine);
                    _breadPlantingFlag = false;
                }
            }
            if (penguin == Fred.Instance.Penguin)
            {
                if (_fredCallingCharlie)
                {
                    CancelCallCharlie(penguin, false);
                }
                if (_fredPlantingFlag)
                {
                    StopCoroutine(_fredPlantFlagCoroutine);
                    _fredPlantingFlag = false;
                }
            }
        }
    }

    private void PlantFlag(PenguinActionsController penguin)
    {
        // Each penguin is handled in its own block, so the event only affects the penguin that
        // raised it and a repeat press while already planting is ignored.
        if (penguin == Bread.Instance.Penguin && !_breadPlantingFlag)
        {
            _breadPlantingFlag = true;

            Bread.Instance.Penguin.SetAnimation("PlantFlag");
            // Offline the sound plays locally; online the server relays it to every client so both
            // players hear it.
            if (!PlayerManager.Instance.IsOnline.Value)
            {
                _searchInBagBreadSound.Play();
            }
            else
            {
                PlayBreadSearchInBagSoundServerRPC();
            }
            // The coroutine handle is kept per penguin so CancelPlantFlag and StateChanged can
            // stop exactly this penguin's pending save.
            _breadPlantFlagCoroutine = StartCoroutine(PlantFlagAnimation(penguin));
            OnStartPlantingFlag?.Invoke();
        }

        if (penguin == Fred.Instance.Penguin && !_fredPlantingFlag)
        {
            _fredPlantingFlag = true;

            Fred.Instance.Penguin.SetAnimation("PlantFlag");
            if (!PlayerManager.Instance.IsOnline.Value)
            {
                _searchInBagFredSound.Play();
            }
            else
            {
                PlayFredSearchInBagSoundServerRPC();
            }
            _fredPlantFlagCoroutine = StartCoroutine(PlantFlagAnimation(penguin));
            OnStartPlantingFlag?.Invoke();
        }
    }

    /// <summary>
    /// Releasing the button before the planting delay ends stops the coroutine, so no save happens;
    /// the penguin returns to Idle with its emote cleared and the search sound is stopped.
    /// </summary>
    private void CancelPlantFlag(PenguinActionsController penguin)
    {
        if (penguin == Bread.Instance.Penguin && _breadPlantingFlag)
        {
            Bread.Instance.Penguin.SetAnimation("Idle");
            Bread.Instance.Penguin.SetEmote(0);
            _breadPlantingFlag = false;

            if (!PlayerManager.Instance.IsOnline.Value)
            {
                _searchInBagBreadSound.Stop();
            }
            else
            {
                StopBreadSearchInBagSoundServerRPC();
            }

            StopCoroutine(_breadPlantFlagCoroutine);
        }

        if (penguin == Fred.Instance.Penguin && _fredPlantingFlag)
        {
            Fred.Instance.Penguin.SetAnimation("Idle");
            Fred.Instance.Penguin.SetEmote(0);
            _fredPlantingFlag = false;

            if (!PlayerManager.Instance.IsOnline.Value)
            {
                _searchInBagFredSound.Stop();
            }
            else
            {
                StopFredSearchInBagSoundServerRPC();
            }

            StopCoroutine(_fredPlantFlagCoroutine);
        }
    }

    /// <summary>
    /// After the fixed 1.1 s wait, the save is refused on ice, moving platforms or destructible
    /// blocks, where the penguin only plays a failure animation.
    /// </summary>
    private IEnumerator PlantFlagAnimation(PenguinActionsController penguin)
    {
        yield return _plantFlagAnimationDuration;
        if (penguin.Flags.HasFlag(PenguinFlags.OnIce) || penguin.Flags.HasFlag(PenguinFlags.OnMovablePlatform) || penguin.Flags.HasFlag(PenguinFlags.OnDestructableBlock))
        {
            penguin.SetAnimation("FailPlantFlag");
        }
        else
        {
            Vector3 position = penguin.transform.position;
            // The checkpoint sits 0.6 units in front of the penguin, using localScale.x as the
            // facing sign; for example, x 10 with scale -1 gives 9.4. The scale is saved too, so
            // the facing can be recovered on load.
            position.x += 0.6f * penguin.transform.localScale.x;
            StaticInstance<CheckpointController>.Instance.SaveGame(position, penguin.transform.localScale.x);
            _checkpointExists = true;
            if (PlayerManager.Instance.IsOnline.Value)
            {
                // Online, every client is told a checkpoint now exists so their CallCharlie guard
                // lets the call through.
                CheckpiontExistServerRPC();
            }
        }
    }

    private void CallCharlie(PenguinActionsController penguin)
    {
        // With no cached save, CheckpointController is consulted once; if it also has none the
        // call is ignored, otherwise the cache is set and shared online.
        if (!_checkpointExists)
        {
            if (StaticInstance<CheckpointController>.Instance.CheckPointExist())
            {
                _checkpointExists = true;
                if (PlayerManager.Instance.IsOnline.Value)
                {
                    CheckpiontExistServerRPC();
                }
            }
            else
            {
                return;
            }
        }

        if (penguin == Bread.Instance.Penguin && !_breadPlantingFlag)
        {
            // A penguin can't start calling while the other penguin's base animator layer is
            // already playing CallCharlie.
            if (Fred.Instance.Penguin._animator.GetCurrentAnimatorStateInfo(0).IsName("CallCharlie"))
                return;

            _breadCallingCharlie = true;
            Bread.Instance.Penguin.SetAnimation("CallCharlie");

            OnStartCallingCharlie?.Invoke();

            if (!PlayerManager.Instance.IsOnline.Value)
            {
                // Stopping first makes a repeated call restart the sound from the beginning.
                _callCharlieBreadSound.Stop();
                _callCharlieBreadSound.Play();
            }
            else
            {
                PlayBreadCallCharlieSoundServerRPC();
            }

            // Only the first penguin to call starts Charlie's approach; if the other is already
            // calling, Charlie is already on his way. Online, the motion runs on the host or is
            // requested from the server, so it is driven in one place.
            if (!_fredCallingCharlie)
            {
                if (!PlayerManager.Instance.IsOnline.Value || IsHost)
                    ManageCallCharlieAnimation(true);
                else
                    ManageCallCharlieAnimationServerRPC(true);
            }
        }

        if (penguin == Fred.Instance.Penguin && !_fredPlantingFlag)
        {
            if (Bread.Instance.Penguin._animator.GetCurrentAnimatorStateInfo(0).IsName("CallCharlie"))
                return;

            _fredCallingCharlie = true;
            Fred.Instance.Penguin.SetAnimation("CallCharlie");

            OnStartCallingCharlie?.Invoke();

            if (!PlayerManager.Instance.IsOnline.Value)
            {
                _callCharlieFredSound.Stop();
                _callCharlieFredSound.Play();
            }
            else
            {
                PlayFredCallCharlieSoundServerRPC();
            }

            if (!_breadCallingCharlie)
            {
                if (!PlayerManager.Instance.IsOnline.Value || IsHost)
                    ManageCallCharlieAnimation(true);
                else
                    ManageCallCharlieAnimationServerRPC(true);
            }
        }
    }

    /// <summary>
    /// released is true when the load button is let go, which also resets the penguin to Idle;
    /// StateChanged passes false because the penguin has already switched to another action.
    /// </summary>
    private void CancelCallCharlie(PenguinActionsController penguin, bool released)
    {
        if (penguin == Bread.Instance.Penguin && _breadCallingCharlie)
        {
            _breadCallingCharlie = false;
            if (released)
            {
                if (!PlayerManager.Instance.IsOnline.Value)
                {
                    Bread.Instance.Penguin.SetAnimation("Idle");
                }
                else
                {
                    BreadPlayIdleServerRPC();
                }
            }
            Bread.Instance.Penguin.SetEmote(0);
            if (!PlayerManager.Instance.IsOnline.Value)
                _callCharlieBreadSound.Stop();
            else
                StopBreadCallCharlieSoundServerRPC();

            // Charlie is only sent back once neither penguin is still calling.
            if (!_fredCallingCharlie)
            {
                if (!PlayerManager.Instance.IsOnline.Value || IsHost)
                    ManageCallCharlieAnimation(false);
                else
                    ManageCallCharlieAnimationServerRPC(false);
            }
        }

        if (penguin == Fred.Instance.Penguin && _fredCallingCharlie)
        {
            _fredCallingCharlie = false;
            if (released)
            {
                if (!PlayerManager.Instance.IsOnline.Value)
                {
                    Fred.Instance.Penguin.SetAnimation("Idle");
                }
                else
                {
                    FredPlayIdleServerRPC();
                }
            }
            Fred.Instance.Penguin.SetEmote(0);
            if (!PlayerManager.Instance.IsOnline.Value)
                _callCharlieFredSound.Stop();
            else
                StopFredCallCharlieSoundServerRPC();

            if (!_breadCallingCharlie)
            {
                if (!PlayerManager.Instance.IsOnline.Value || IsHost)
                    ManageCallCharlieAnimation(false);
                else
                    ManageCallCharlieAnimationServerRPC(false);
            }
        }
    }

    /// <summary>
    /// Starting one direction first stops both coroutines by name, so the approach and the return
    /// never run together; stopping by string only affects coroutines started by string, which is
    /// why both are started that way here.
    /// </summary>
    private void ManageCallCharlieAnimation(bool value)
    {
        if (value)
        {
            StopCoroutine("CharlieCallAnimation");
            StopCoroutine("CharlieBackAnimation");
            StartCoroutine("CharlieCallAnimation");
        }
        else
        {
            StopCoroutine("CharlieBackAnimation");
            StopCoroutine("CharlieCallAnimation");
            StartCoroutine("CharlieBackAnimation");
        }
    }

    /// <summary>
    /// RequireOwnership false lets any client, not just the owner of this object, ask the server to
    /// move Charlie.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void ManageCallCharlieAnimationServerRPC(bool value)
    {
        ManageCallCharlieAnimation(value);
    }

    /// <summary>
    /// Faces Charlie forward, plays the grab sound and pick-up animation, then advances the shared
    /// timer each frame; the loop treats t as progress and, once it reaches 1, snaps Charlie onto
    /// the target and pins the timer at _callCharlieDuration before starting the load.
    /// </summary>
    IEnumerator CharlieCallAnimation()
    {
        if (!PlayerManager.Instance.IsOnline.Value)
        {
            _spriteRenderer.flipX = false;

            if (_grabPlayers != null)
                _grabPlayers.Play();
            _charlieAnimator.Play("PickCharacters");
        }
        else
        {
            FlipCharlieServerRPC(false);
            PlayCharliePickAudioServerRPC();
            PlayCharlieAnimationServerRPC("PickCharacters");
        }

        float t = 0;
        while (true)
        {
            t = Mathp.Remap(_callCharlieAnimationTime, 0f, _callCharlieDuration);

            _charlie.transform.localPosition = Vector3.Lerp(_charlieOriginalPos, _targetPoint.localPosition, t);
            _callCharlieAnimationTime += Time.deltaTime;
            if (t >= 1)
            {
                _charlie.transform.localPosition = _targetPoint.localPosition;
                _callCharlieAnimationTime = _callCharlieDuration;
                break;
            }
            yield return null;
        }
        // Reaching the target without being cancelled is what triggers the checkpoint load.
        StartCoroutine("LoadCheckpoint");
    }

    IEnumerator CharlieBackAnimation()
    {
        // Flips Charlie and plays the release animation; online it also resets both penguins to
        // Idle on every client.
        if (!PlayerManager.Instance.IsOnline.Value)
        {
            _spriteRenderer.flipX = true;
            _charlieAnimator.Play("ReleaseCharacters");
        }
        else
        {
            FlipCharlieServerRPC(true);
            PlayCharlieAnimationServerRPC("ReleaseCharacters");
            BreadPlayIdleClientRPC();
            FredPlayIdleClientRPC();
        }

        float t = 0;
        while (true)
        {
            // The timer counts down from wherever the approach stopped, so an early cancel returns
            // Charlie in proportion to how far he had come.
            t = Mathp.Remap(_callCharlieAnimationTime, 0f, _callCharlieDuration);

            // On a dedicated server that isn't a host, the timer still runs down but Charlie's
            // position is left alone.
            if (!PlayerManager.Instance.IsOnline.Value || IsHost)
            {
                _charlie.transform.localPosition = Vector3.Lerp(_charlieOriginalPos, _targetPoint.localPosition, t);
            }
            _callCharlieAnimationTime -= Time.deltaTime;
            if (t <= 0)
            {
                if (!PlayerManager.Instance.IsOnline.Value || IsHost)
                {
                    _charlie.transform.localPosition = _charlieOriginalPos;
                }
                break;
            }
            yield return null;
        }
    }

    IEnumerator LoadCheckpoint()
    {
        OnCharlieCalled?.Invoke();
        // Both penguins are frozen, detached from platforms and set idle so nothing moves them
        // while Charlie carries them and the game is loaded.
        Bread.Instance.DisableInput();
        Bread.Instance.SetPlayerMobility(false);
        Bread.Instance.SetIdle();
        Bread.Instance.ForceExitPlatform();
        Bread.Instance.SetPlayerMovableOnPlatforms(false);

        Fred.Instance.DisableInput();
        Fred.Instance.SetPlayerMobility(false);
        Fred.Instance.SetIdle();
        Fred.Instance.ForceExitPlatform();
        Fred.Instance.SetPlayerMovableOnPlatforms(false);
        // All four flags are cleared because the penguins' own actions are replaced by the carry
        // sequence, so later cancels and state changes find nothing to undo.
        _breadCallingCharlie = false;
        _fredCallingCharlie = false;
        _fredPlantingFlag = false;
        _breadPlantingFlag = false;

        if (!PlayerManager.Instance.IsOnline.Value)
        {
            // The separate penguin sprites and the rope are hidden and the combined sprite shown,
            // so Charlie appears to carry both penguins.
            _rope.enabled = false;
            Bread.Instance.SetSpriteRendererActive(false);
            Fred.Instance.SetSpriteRendererActive(false);

            Bread.Instance.Penguin.SetEmote(0);
            Fred.Instance.Penguin.SetEmote(0);

            _breadAndFredSprites.SetActive(true);
            _charlieAnimator.Play("ReleaseCharacters");
        }
        else
        {
            SetPlayersSpritesRendererActiveServerRpc(false);
            PlayCharlieAnimationServerRPC("ReleaseCharacters");
        }

        float t = 0;

        // Mirroring the resting x gives the exit point on the far side; for example, a resting
        // position of (-8, 3) gives (8, 3).
        Vector2 charlieDestination = _charlieOriginalPos;
        charlieDestination.x *= -1;

        if (!PlayerManager.Instance.IsOnline.Value)
        {
            // The iris transition lasts _callCharlieDuration, the same span as each of Charlie's
            // flights.
            StaticInstance<TransitionSystem>.Instance.DoTransition(TransitionType.Iris, _callCharlieDuration, false, false);
        }
        else
        {
            TransitionServerRpc();
        }

        // Counts the timer down from the full duration, moving Charlie from the target point out
        // to the mirrored exit point.
        while (true)
        {
            t = Mathp.Remap(_callCharlieAnimationTime, 0f, _callCharlieDuration);

            _charlie.transform.localPosition = Vector3.Lerp(charlieDestination, _targetPoint.localPosition, t);
            _callCharlieAnimationTime -= Time.deltaTime;
            if (t <= 0)
            {
                _charlie.transform.localPosition = charlieDestination;
                break;
            }
            yield return null;
        }

        if (!PlayerManager.Instance.IsOnline.Value)
        {
            // Zero damping lets the camera jump straight to the loaded position instead of easing
            // across the level.
            StaticInstance<CameraController>.Instance.SetDamping(Vector2.zero);
            _charlieAnimator.Play("PickCharacters");
            _spriteRenderer.flipX = true;
        }
        else
        {
            SetCameraDampingServerRpc(Vector2.zero);
            PlayCharlieAnimationServerRPC("PickCharacters");
            FlipCharlieServerRPC(true);
        }
        
        // The saved game is loaded while Charlie is off screen, between the outbound and return
        // flights.
        StaticInstance<CheckpointController>.Instance.LoadGame();

        // Counts the timer back up, flying Charlie from the exit point to the target point with
        // the penguins at their loaded positions.
        while (true)
        {
            t = Mathp.Remap(_callCharlieAnimationTime, 0f, _callCharlieDuration);

            _charlie.transform.localPosition = Vector3.Lerp(charlieDestination, _targetPoint.localPosition, t);
            _callCharlieAnimationTime += Time.deltaTime;
            if (t >= 1)
            {
                _charlie.transform.localPosition = _targetPoint.localPosition;
                break;
            }
            yield return null;
        }

        // Control is handed back only where Charlie's motion is driven: offline, or on the host.
        if (!PlayerManager.Instance.IsOnline.Value || IsHost)
        {
            Bread.Instance.EnableInput();
            Bread.Instance.SetPlayerMobility(true);
            Bread.Instance.SetPlayerMovableOnPlatforms(true);
            Fred.Instance.EnableInput();
            if (!PlayerManager.Instance.IsOnline.Value)
                OnCharlieLanded?.Invoke();
            else
                InvokeOnCharlieLandedServerRPC();
            // Fred's input and platform movement are restored in every mode, but his mobility only
            // in Cooperative mode.
            if (StaticInstance<GameManager>.Instance.GameMode == GameModes.Cooperative)
                Fred.Instance.SetPlayerMobility(true);
            Fred.Instance.SetPlayerMovableOnPlatforms(true);

            if (!PlayerManager.Instance.IsOnline.Value)
            {
                Bread.Instance.SetSpriteRendererActive(true);
                Fred.Instance.SetSpriteRendererActive(true);
                StaticInstance<CameraController>.Instance.SetDamping(_originalDamping);
                _breadAndFredSprites.SetActive(false);
                _rope.enabled = true;
            }
            else
            {
                SetPlayersSpritesRendererActiveServerRpc(true);
                SetCameraDampingServerRpc(_originalDamping);
            }

            // Finally sends Charlie from the target back to his resting position with the shared
            // timer counting down.
            ManageCallCharlieAnimation(false);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetPlayersSpritesRendererActiveServerRpc(bool value)
    {
        SetPlayersSpritesRendererActiveClientRpc(value);
    }

    /// <summary>
    /// false hides the penguins and rope and shows the combined carried sprite; true reverses it.
    /// Both penguins are set idle either way.
    /// </summary>
    [ClientRpc]
    private void SetPlayersSpritesRendererActiveClientRpc(bool value)
    {
        Bread.Instance.SetSpriteRendererActive(value);
        Fred.Instance.SetSpriteRendererActive(value);

        Bread.Instance.SetIdle();
        Fred.Instance.SetIdle();

        _rope.enabled = value;
        _breadAndFredSprites.SetActive(!value);
    }

    [ServerRpc(RequireOwnership = false)]
    private void TransitionServerRpc()
    {
        TransitionClientRpc();
    }

    [ClientRpc]
    private void TransitionClientRpc()
    {
        StaticInstance<TransitionSystem>.Instance.DoTransition(TransitionType.Iris, _callCharlieDuration, false, false);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetCameraDampingServerRpc(Vector2 damping)
    {
        SetCameraDampingClientRpc(damping);
    }

    [ClientRpc]
    private void SetCameraDampingClientRpc(Vector2 damping)
    {
        StaticInstance<CameraController>.Instance.SetDamping(damping);
    }

    /// <summary>
    /// Plays the animation only on the server's instance; unlike the other server RPCs here, it
    /// doesn't relay to a client RPC.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void PlayCharlieAnimationServerRPC(string animation)
    {
        _charlieAnimator.Play(animation);
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayCharliePickAudioServerRPC()
    {
        PlayCharliePickAudioClientRPC();
    }

    [ClientRpc]
    private void PlayCharliePickAudioClientRPC()
    {
        if (_grabPlayers != null)
            _grabPlayers.Play();
    }

    [ServerRpc(RequireOwnership = false)]
    private void FlipCharlieServerRPC(bool flipX)
    {
        FlipCharlieClientRPC(flipX);
    }

    [ClientRpc]
    private void FlipCharlieClientRPC(bool flipX)
    {
        _spriteRenderer.flipX = flipX;
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayBreadCallCharlieSoundServerRPC()
    {
        PlayBreadCallCharlieClientRPC();
    }

    [ClientRpc]
    private void PlayBreadCallCharlieClientRPC()
    {
        _callCharlieBreadSound.Play();
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayFredCallCharlieSoundServerRPC()
    {
        PlayFredCallCharlieClientRPC();
    }

    [ClientRpc]
    private void PlayFredCallCharlieClientRPC()
    {
        _callCharlieFredSound.Play();
    }

    [ServerRpc(RequireOwnership = false)]
    private void StopBreadCallCharlieSoundServerRPC()
    {
        StopBreadCallCharlieClientRPC();
    }

    [ClientRpc]
    private void StopBreadCallCharlieClientRPC()
    {
        _callCharlieBreadSound.Stop();
    }

    [ServerRpc(RequireOwnership = false)]
    private void StopFredCallCharlieSoundServerRPC()
    {
        StopFredCallCharlieClientRPC();
    }

    [ClientRpc]
    private void StopFredCallCharlieClientRPC()
    {
        _callCharlieFredSound.Stop();
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayBreadSearchInBagSoundServerRPC()
    {
        PlayBreadSearchInBagClientRPC();
    }

    [ClientRpc]
    private void PlayBreadSearchInBagClientRPC()
    {
        _searchInBagBreadSound.Play();
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayFredSearchInBagSoundServerRPC()
    {
        PlayFredSearchInBagClientRPC();
    }

    [ClientRpc]
    private void PlayFredSearchInBagClientRPC()
    {
        _searchInBagFredSound.Play();
    }

    [ServerRpc(RequireOwnership = false)]
    private void StopBreadSearchInBagSoundServerRPC()
    {
        StopBreadSearchInBagClientRPC();
    }

    [ClientRpc]
    private void StopBreadSearchInBagClientRPC()
    {
        _searchInBagBreadSound.Stop();
    }

    [ServerRpc(RequireOwnership = false)]
    private void StopFredSearchInBagSoundServerRPC()
    {
        StopFredSearchInBagClientRPC();
    }

    [ClientRpc]
    private void StopFredSearchInBagClientRPC()
    {
        _searchInBagFredSound.Stop();
    }

    [ServerRpc(RequireOwnership = false)]
    private void BreadPlayIdleServerRPC()
    {
        BreadPlayIdleClientRPC();
    }

    [ClientRpc]
    private void BreadPlayIdleClientRPC()
    {
        Bread.Instance.Penguin.SetAnimation("Idle");
    }

    [ServerRpc(RequireOwnership = false)]
    private void FredPlayIdleServerRPC()
    {
        FredPlayIdleClientRPC();
    }

    [ClientRpc]
    private void FredPlayIdleClientRPC()
    {
        Fred.Instance.Penguin.SetAnimation("Idle");
    }

    /// <summary>
    /// Only ever sets the flag to true; LoadCheckPointInfoClientRPC is the path that can clear it.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void CheckpiontExistServerRPC()
    {
        CheckpiontExistClientRPC();
    }

    [ClientRpc]
    private void CheckpiontExistClientRPC()
    {
        _checkpointExists = true;
    }

    /// <summary>
    /// Runs when SaveSystem reports a client load; the server asks its own CheckpointController and
    /// sends the answer to all clients, so every copy of _checkpointExists matches the server's
    /// save state.
    /// </summary>
    private void LoadCheckpointInfo()
    {
        LoadCheckPointInfoServerRPC();
    }

    [ServerRpc(RequireOwnership = false)]
    private void LoadCheckPointInfoServerRPC()
    {
        LoadCheckPointInfoClientRPC(StaticInstance<CheckpointController>.Instance.CheckPointExist());
    }

    [ClientRpc]
    private void LoadCheckPointInfoClientRPC(bool exist)
    {
        _checkpointExists = exist;
    }

    [ServerRpc(RequireOwnership = false)]
    private void InvokeOnCharlieLandedServerRPC()
    {
        InvokeOnCharlieLandedClientRPC();
    }

    /// <summary>
    /// Runs on every client, so their OnCharlieLanded listeners fire once the penguins are
    /// released.
    /// </summary>
    [ClientRpc]
    private void InvokeOnCharlieLandedClientRPC()
    {
        OnCharlieLanded?.Invoke();
    }
}

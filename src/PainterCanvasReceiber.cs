/*
 * Runs the canvas delivery. When an object tagged "Canvas" enters on the grabbable layer, it
 * freezes Bread and Fred, disables pause, focuses the camera, destroys the carried object and
 * starts the mission dialog. Update waits for the dialog to end, then plays the paint animation
 * and restores the camera. SpawnCanvas, called from outside, spawns the painting preview and sets
 * _onPhoto; Update then grants the achievement, completes Canvas_Delivered and removes this
 * component. If the mission is already complete at Start, the canvas is shown and the component
 * removed at once.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Playables;

public class PainterCanvasReceiber : MonoBehaviour
{
    [Header("Canvas")]
    [SerializeField] private GameObject _canvas;
    [SerializeField] private GameObject _paintingPreview;
    [Header("Animator")]
    [SerializeField] private Animator _painterAnimator;
    [SerializeField, Header("Dialoger")] private NPCDialog _misionDialog;
    [SerializeField] private DialogManager _dialogManager;
    [SerializeField] private Dialoger _dialoger;
    [SerializeField] private Transform _cameraFollowPoint;
    [Header("Skin")]
    [SerializeField] private Achievements _achievement;

    /// <summary>
    /// _onCinematic covers the dialog phase and _onPhoto the phase after SpawnCanvas. Update checks
    /// them in that order.
    /// </summary>
    private bool _onCinematic;
    private bool _onPhoto;

    private void Start()
    {
        if(DialogMisionController.Instance.IsMisionCompleted(DialogMision.Canvas_Delivered))
        {
            _canvas.SetActive(true);
            Destroy(this);
        }
    }

    private void Update()
    {
        if(_onCinematic)
        {
            if (!_dialoger.CurrentState.HasFlag(Dialoger.DialogState.InDialog) && !_onPhoto)
            {
                _painterAnimator.Play("Painter_Paint");
                CameraController.Instance.RestoreCameraFollowTarget();
                _onCinematic = false;
            }
            // This return keeps the completion branch below from running while _onCinematic is
            // still true.
            return;
        }

        // Reached only after _onCinematic has been cleared and SpawnCanvas has run.
        if(_onPhoto)
        {
            _onCinematic = false;
            _onPhoto = false;
            CollectablesManager.Instance.AchievementCompleted(_achievement, true, false);
            DialogMisionController.Instance.MisionCompleted(DialogMision.Canvas_Delivered);
            _painterAnimator.Play("Painter_Idle");
            Destroy(this);
            return;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerUtils.GRABS)
        {
            if(collision.tag != "Canvas")
            {
                return;
            }

            _canvas.SetActive(true);

            CameraController.Instance.ChangeCameraFollowTarget(_cameraFollowPoint);
            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();
            Bread.Instance.SetIdle();
            Fred.Instance.SetIdle();
            Pause.Instance.SetEnablePause(false);
            collision.GetComponent<Grabbable>().ReleaseObjectNoForce();
            Destroy(collision.gameObject);
            _onCinematic = true;
            _dialogManager.StartDialog(_misionDialog);
        }
    }

    public void SpawnCanvas()
    {
        Vector3 cameraPos = CameraController.Instance.GetCameraPosition();
        cameraPos.z = 0;
        // Only the host or an offline game instantiates the preview. Online, it is network-spawned
        // so clients receive it.
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost)
        {
            GameObject paint = Instantiate(_paintingPreview, cameraPos, Quaternion.identity);

            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
            {
                paint.GetComponent<NetworkObject>().Spawn();
            }
        }

        // Set on every peer, including clients that skip the spawn, so each one runs its own
        // completion step in Update.
        _onPhoto = true;
    }
}

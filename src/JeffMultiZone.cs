/*
 * Runs a delivery cutscene when an object tagged "Jeff" enters this trigger on the grabbable
 * layer. It freezes Bread and Fred, disables pausing, plays Greg's animation, zooms the camera
 * onto a fixed point and destroys the delivered object. StartDialogs is called from outside this
 * class; it opens the mission dialog and sets _onCinematic. Update then waits for the Dialoger to
 * leave InDialog before granting the achievement, completing the Jeff mission and removing this
 * component.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;

public class JeffMultiZone : MonoBehaviour
{
    [SerializeField] private Animator _gregAnimator;
    [SerializeField] private NPCDialog _misionDialog;
    [SerializeField] private DialogManager _dialogManager;
    [SerializeField] private Dialoger _dialoger;
    [SerializeField] private Transform _pointToFollowCamera;
    [Space(5f)]
    [Header("Skin")]
    [SerializeField] private Achievements _achievement;

    /// <summary>
    /// Set only by StartDialogs. While it is true, Update polls the dialog state every frame.
    /// </summary>
    private bool _onCinematic;

    private void Update()
    {
        if (_onCinematic)
        {
            // Update checks for the end of InDialog, so the completion steps wait until the dialog
            // closes.
            if (!_dialoger.CurrentState.HasFlag(Dialoger.DialogState.InDialog))
            {
                _onCinematic = false;
                CameraController.Instance.RestoreCameraFollowTarget();
                CollectablesManager.Instance.AchievementCompleted(_achievement, true, false);
                DialogMisionController.Instance.MisionCompleted(DialogMision.Jeff_Delivered);
                // Destroying only this component stops Update, so the completion steps run once
                // and the GameObject stays.
                Destroy(this);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerUtils.GRABS)
        {
            if (collision.tag != "Jeff")
            {
                return;
            }
            
            Bread.Instance.DisableInput();
            Bread.Instance.SetIdle();
            Fred.Instance.DisableInput();
            Fred.Instance.SetIdle();
            Pause.Instance.SetEnablePause(false);
            _gregAnimator.Play("OldMan_GettingJeff");
            CameraController.Instance.CameraZoom(3.5f, 0.8f);
            CameraController.Instance.ChangeCameraFollowTarget(_pointToFollowCamera);

            collision.GetComponent<Grabbable>().ReleaseObjectNoForce();
            Destroy(collision.gameObject);
        }
    }

    public void StartDialogs()
    {
        _dialogManager.StartDialog(_misionDialog);
        CameraController.Instance.RestoreCameraFollowTarget();
        // If the Dialoger does not report InDialog by the next Update, the completion branch runs
        // straight away.
        _onCinematic = true;
    }
}

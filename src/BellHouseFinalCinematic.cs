/*
 * Runs the bell house ending. Touching a loose grabbable bell destroys it, starts the bell's
 * dialog and activates the extra cinematic object. When that dialog ends, completion is stored in
 * the game manager and save data. Both players are then frozen, muted and set idle, pause is
 * disabled, and the camera is retargeted and locked before the timeline plays. LoadScene
 * re-enables pause, restores camera damping and returns the UI to the game state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class BellHouseFinalCinematic : MonoBehaviour
{
    [SerializeField] private DialogManager _bell;
    [SerializeField] private PlayableDirector _endCinematic;
    [SerializeField] private Transform _newCameraFollow;
    [SerializeField] private GameObject _dlcCinematicObject;

    private void Awake()
    {
        _bell.OnDialogEnded.AddListener(StartCinematic);
        _bell.GetComponent<Animator>().Play("Bell_Glasses_Idle");
    }

    private void OnDestroy()
    {
        if (_bell != null)
        {
            // The null check covers the bell having been destroyed first, so the listener is only
            // removed while it still exists.
            _bell.OnDialogEnded.RemoveListener(StartCinematic);
        }
    }

    private void StartCinematic()
    {
        StaticInstance<GameManager>.Instance.BellHouseJustCompleted = true;
        SaveSystem.SaveData<bool>("BellLabCompleted", true);

        StartCoroutine(StartCinematicDelay());
    }

    private IEnumerator StartCinematicDelay()
    {
        // Waiting one frame defers the player lockdown until after the dialog's end event has
        // finished running.
        yield return null;
        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();
        Bread.Instance.MuteAudio(true);
        Fred.Instance.MuteAudio(true);
        Bread.Instance.SetPlayerMobility(false);
        Fred.Instance.SetPlayerMobility(false);
        Bread.Instance.SetIdle();
        Fred.Instance.SetIdle();
        StaticInstance<Pause>.Instance.SetEnablePause(false);
        StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_newCameraFollow);
        StaticInstance<CameraController>.Instance.SetDamping(Vector2.zero);
        StaticInstance<CameraController>.Instance.LockCamera = true;
        _endCinematic.Play();
    }

    // When the bell is touched
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer != LayerUtils.GRABS)
            return;

        Grabbable bell = other.GetComponent<Grabbable>();
        if (bell == null)
            return;

        // A bell still held by a player is ignored, so it must be released inside the trigger.
        if (bell.Grabbed)
            return;

        _bell.StartDialog(0);
        Destroy(bell.gameObject);
        _dlcCinematicObject.SetActive(true);
    }

    public void LoadScene()
    {
        StaticInstance<Pause>.Instance.SetEnablePause(true);
        StaticInstance<CameraController>.Instance.RestoreDamping();
        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Game);
    }
}

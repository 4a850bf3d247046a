/*
 * Runs a timeline cutscene started either by a layer 9 collider entering the trigger or by
 * interaction. It freezes and mutes both penguins and holds the camera on _followCameraPoint. A
 * coroutine waits for the director's duration, then restarts music and moves the moles to their
 * final position. StopCinematic is public and ends the cutscene by showing the scenery and
 * restoring the camera, input, audio and pause. _cinematicStarted is never cleared, so after one
 * run the trigger and base Update stay off.
 */
using AlleNex.Penguins;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class MolesCinematic : InteractableObject
{
	[SerializeField]
	private Transform _followCameraPoint;

	[SerializeField]
	private PlayableDirector _playableDirector;

    [SerializeField]
    private MoleOrderController _molesController;

	[SerializeField]
	private GameObject _scenary;

	private bool _cinematicStarted;
	private bool _cinematicDone;

    protected override void Update()
    {
        // The follow target is reapplied every frame while the cutscene runs; base Update is
        // skipped from the start onward.
        if(_cinematicStarted && !_cinematicDone)
        {
            StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_followCameraPoint);
        }

        if(!_cinematicStarted)
            base.Update();
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer != 9)
            return;

        if (!_cinematicStarted)
        {
			StartCinematic();
		}
    }

    protected override void Interact()
    {
        // After StopCinematic, interaction does nothing.
        if(_cinematicDone)
            return;

        base.Interact();
        StartCinematic();
	}

    private void StartCinematic()
    {
        _cinematicStarted = true;

        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();

        Bread.Instance.Penguin.Movement = 0;
        Fred.Instance.Penguin.Movement = 0;

        Bread.Instance.MuteAudio(true);
        Fred.Instance.MuteAudio(true);

        StaticInstance<Pause>.Instance.SetEnablePause(false);

        _interactIcon.SetActive(false);
        _playableDirector.Play();

        StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_followCameraPoint);
        StaticInstance<MusicManager>.Instance.StopMusic();
        StartCoroutine(CinematicPlaying());
	}

    private IEnumerator CinematicPlaying()
    {
        // Waits for the timeline's length in scaled time, then continues without checking the
        // director's state.
        yield return new WaitForSeconds((float)_playableDirector.duration);
		StaticInstance<MusicManager>.Instance.PlayMusic();
		_molesController.MoveMolesToFinalPosition();
	}

    public void StopCinematic()
    {
        // Unlike _cinematicStarted, this flag stops the per-frame camera override in Update.
        _cinematicDone = true;
        _scenary.SetActive(true);

		StaticInstance<CameraController>.Instance.RestoreCameraFollowTarget();

        Bread.Instance.EnableInput();
        Fred.Instance.EnableInput();

        Bread.Instance.MuteAudio(false);
        Fred.Instance.MuteAudio(false);

        StaticInstance<Pause>.Instance.SetEnablePause(true);
	}

    public void ActivateScenary()
    {
        _scenary.SetActive(true);
	}
}

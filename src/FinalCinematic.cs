/*
 * Ends the game when a collider on layer 9 enters this trigger. It records completion and
 * time-based achievements, freezes both penguins, and then either walks them to their marks before
 * starting the timeline or starts the timeline at once. StartCinematic reads the timers before
 * stopping them, so every time check sees the final run and total times. MovePlayersToPosition is
 * a coroutine that moves both penguins in parallel, frame by frame, and plays the PlayableDirector
 * only after both have arrived. RollCredits is separate and public: it places the penguins,
 * unlocks the camera, saves, re-enables music and switches the UI to credits.
 */
using AlleNex.Penguins;
using AlleNex.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class FinalCinematic : MonoBehaviour
{
    /// <summary>
    /// Points the two penguins walk to when _transitionTime is above zero.
    /// </summary>
    [SerializeField]
    private Transform _breadPoint;

    [SerializeField]
    private Transform _fredPoint;

    [SerializeField]
    private Transform _followCameraPoint;

    /// <summary>
    /// Seconds each penguin takes to walk from where it lands to its point. Zero or less skips the
    /// walk and plays the timeline at once.
    /// </summary>
    [SerializeField]
    private float _transitionTime;

    /// <summary>
    /// Completion achievement granted by this trigger. FinishMulty and FinishSingle also raise the
    /// matching GameManager flag.
    /// </summary>
    [SerializeField]
    private Achievements _achievements;

    [SerializeField]
    private PlayableDirector _playableDirector;

    /// <summary>
    /// Set inside StartCinematic, so every later trigger entry does nothing.
    /// </summary>
    private bool _cinematicStarted;

    public UnityEvent OnCinematicStarted;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.layer != 9)
            return;

        if (!_cinematicStarted)
        {
            // Invoked before StartCinematic runs, and only on the first qualifying entry.
            OnCinematicStarted?.Invoke();
            StartCinematic();
        }
    }

    private void StartCinematic()
    {
        StaticInstance<AssistModeManager>.Instance.SaveNoAssistVictory();

        // Either timer can qualify: a run timer at 1.75 hours passes even when the total timer is
        // above two hours. The GameManager flag is raised only when the achievement is not already
        // reported as owned.
        if (StaticInstance<Timer>.Instance.RunTimer.TotalHours < 2 ||
            StaticInstance<Timer>.Instance.TotalTimer.TotalHours < 2)
        {
            if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.CompleteGame2H))
            {
                StaticInstance<GameManager>.Instance.CompletedUnder2Hours = true;
                StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.CompleteGame2H, true, false);
            }
        }

        // A timer at 29.5 minutes qualifies and one at 31 minutes does not; either timer is
        // enough.
        if (StaticInstance<Timer>.Instance.RunTimer.TotalHours < 1 && StaticInstance<Timer>.Instance.RunTimer.TotalMinutes < 30 ||
            StaticInstance<Timer>.Instance.TotalTimer.TotalHours < 1 && StaticInstance<Timer>.Instance.TotalTimer.TotalMinutes < 30)
        {
            if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.Speedrun2))
            {
                StaticInstance<GameManager>.Instance.CompletedUnder30min = true;
                StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.Speedrun2, true, false);
            }
        }

        // These checks run before _achievements is passed to AchievementCompleted below, so a mode
        // flag is set only when HasAchievement did not already report that achievement.
        if (_achievements == Achievements.FinishMulty && !StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.FinishMulty))
            StaticInstance<GameManager>.Instance.MultiPlayerCompleted = true;

        if (_achievements == Achievements.FinishSingle && !StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.FinishSingle))
            StaticInstance<GameManager>.Instance.SinglePlayerCompleted = true;

        StaticInstance<CollectablesManager>.Instance.AchievementCompleted(_achievements, true, false);

        _cinematicStarted = true;

        // Input is cut and movement zeroed so the penguins stop where they are. They may still be
        // airborne, which the coroutine handles by waiting for each one to be grounded.
        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();

        Bread.Instance.Penguin.Movement = 0;
        Fred.Instance.Penguin.Movement = 0;

        // Without a walk, the camera target, muting and timeline all happen in this frame. The
        // walk path does the same after both penguins arrive, and only that path also locks the
        // camera.
        if (_transitionTime > 0)
        {
            StartCoroutine(MovePlayersToPosition());
        }
        else
        {
            StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_followCameraPoint);
            Bread.Instance.MuteAudio(true);
            Fred.Instance.MuteAudio(true);
            _playableDirector.Play();
        }

        // Stopped last, after all the timer reads above.
        StaticInstance<Timer>.Instance.StopTimers();
    }

    private IEnumerator MovePlayersToPosition()
    {
        // Pause is disabled here for the walk; this method does not turn it back on.
        StaticInstance<Pause>.Instance.SetEnablePause(false);

        // Starting values only. Each one is overwritten with the landing position when that
        // penguin first becomes grounded.
        Vector3 originalBreadPos = Bread.Instance.PenguinTransform.position;
        Vector3 originalFredPos = Fred.Instance.PenguinTransform.position;

        float timerBread = 0;
        float timerFred = 0;
        float normalizeTimerBread = 0;
        float normalizeTimerFred = 0;

        bool breadGrounded = false;
        bool fredGrounded = false;

        bool fredArrived = false;
        bool breadArrived = false;

		Animator breadAnimator = Bread.Instance.Penguin.GetComponent<Animator>();
        Animator fredAnimator = Fred.Instance.Penguin.GetComponent<Animator>();

        // Each pass advances both penguins independently, so one can still be falling while the
        // other walks. The loop ends only when both have arrived.
        while (true)
        {
            if (Bread.Instance.Penguin.IsGrounded && !breadGrounded)
            {
                breadGrounded = true;

                // Disabling the Penguin component leaves the transform to this loop; the component
                // is enabled again on arrival.
                Bread.Instance.Penguin.enabled = false;

                originalBreadPos = Bread.Instance.PenguinTransform.position;

                Bread.Instance.Penguin.SetAnimation("Walk");
                // Flips the penguin horizontally to face the direction of the walk.
                Bread.Instance.PenguinTransform.localScale = new Vector3(-1, 1, 1);
            }

            if (!Bread.Instance.Penguin.IsGrounded)
            {
                Bread.Instance.Penguin.SetAnimation("Fall");
            }

			if (breadGrounded && !breadArrived)
			{
				// Restarts Walk if the animator has left that state, for example after Fall was
				// set on a frame where IsGrounded was false.
				if (!breadAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
				{
					Bread.Instance.Penguin.SetAnimation("Walk");
				}

				// timerBread starts at 0 and grows by deltaTime only after the position is set, so
				// the first walking frame uses the landing position. Vector3.Lerp clamps any
				// factor above 1.
				normalizeTimerBread = Mathp.Remap(timerBread, 0, _transitionTime);

				Bread.Instance.PenguinTransform.position = Vector3.Lerp(originalBreadPos, _breadPoint.position, normalizeTimerBread);

				// On arrival the exact point is written, removing any gap left by the last frame's
				// factor.
				if (normalizeTimerBread >= 1)
				{
					Bread.Instance.Penguin.enabled = true;
					Bread.Instance.Penguin.SetAnimation("Idle");

					breadArrived = true;

					Bread.Instance.PenguinTransform.position = _breadPoint.position;
				}

				timerBread += Time.deltaTime;
			}

			// Same sequence as for Bread, using Fred's own timer and flags.
			if (Fred.Instance.Penguin.IsGrounded && !fredGrounded)
            {
                fredGrounded = true;

                Fred.Instance.Penguin.enabled = false;

                originalFredPos = Fred.Instance.PenguinTransform.position;

                Fred.Instance.Penguin.SetAnimation("Walk");
                Fred.Instance.PenguinTransform.localScale = new Vector3(-1, 1, 1);
            }

            if (!Fred.Instance.Penguin.IsGrounded)
            {
                Fred.Instance.Penguin.SetAnimation("Fall");
            }

			if (fredGrounded && !fredArrived)
			{
				if (!fredAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
				{
					Fred.Instance.Penguin.SetAnimation("Walk");
				}

				normalizeTimerFred = Mathp.Remap(timerFred, 0, _transitionTime);

				Fred.Instance.PenguinTransform.position = Vector3.Lerp(originalFredPos, _fredPoint.position, normalizeTimerFred);

				if (normalizeTimerFred >= 1)
				{
					Fred.Instance.Penguin.enabled = true;
					Fred.Instance.Penguin.SetAnimation("Idle");
					fredArrived = true;
					Fred.Instance.PenguinTransform.position = _fredPoint.position;
				}

				timerFred += Time.deltaTime;
			}

            // The non-short-circuit & still gives true only when both flags are set.
            if (fredArrived & breadArrived)
                break;

            yield return null;
        }

        // Runs once, after both penguins have arrived.
        StaticInstance<CameraController>.Instance.ChangeCameraFollowTarget(_followCameraPoint);
        StaticInstance<CameraController>.Instance.LockCamera = true;

        Bread.Instance.MuteAudio(true);
        Fred.Instance.MuteAudio(true);

        _playableDirector.Play();
    }

    public void RollCredits()
    {
        // Local positions, so the penguins end 1.25 units on either side of their parent's origin
        // on x.
        Vector3 newBreadPos = new(-1.25f, 0, 0);
        Vector3 newFredPos = new(1.25f, 0, 0);

        Bread.Instance.PenguinTransform.localPosition = newBreadPos;
        Fred.Instance.PenguinTransform.localPosition = newFredPos;
        
        StaticInstance<CameraController>.Instance.LockCamera = false;
        SaveSystem.SaveGame();
        StaticInstance<MusicManager>.Instance.EnableMusic(true);
        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Credits);
	}
}

/*
 * Drives the boss's animations from the events BossArea raises. Each level clear plays the next of
 * four chain-break timelines and disables both players' input. After the fourth timeline's
 * duration has elapsed, it reports the boss completed. A failure replays the reset timeline and
 * rewinds the count, and the public methods forward map and camera changes to BossArea and
 * CameraController.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class BossAnimator: MonoBehaviour
{
    [SerializeField] Animator _bachichaAnimator;
    [SerializeField] PlayableDirector _leftArmChainBreak;
    [SerializeField] PlayableDirector _rightArmChainBreak;
    [SerializeField] PlayableDirector _leftLegChainBreak;
    [SerializeField] PlayableDirector _rightLegChainBreak;
    [SerializeField] PlayableDirector _resetTimeline;
    /// <summary>
    /// Counts level clears since the last reset and chooses which timeline BreakChain plays; counts
    /// above 4 match no case, so nothing is played.
    /// </summary>
    int _chainsBroken;

    BossArea _bossArea;

    void Awake()
    {
        // Needs a BossArea on the same GameObject; the three listeners are added once here and are
        // never removed in this class.
        _bossArea = GetComponent<BossArea>();
        _bossArea.LevelCleared.AddListener(BreakChain);
        _bossArea.BossFailed.AddListener(ResetBoss);
        _bossArea.BossStarted.AddListener(StartBoss);
    }

    void StartBoss()
    {
        _bachichaAnimator.Play("Idle");
    }

    void BreakChain()
    {
        // The increment happens before the switch, so the first clear gives 1 (left arm). The
        // count also advances when that case's director is null, so a missing timeline skips its
        // own break without shifting the later ones.
        _chainsBroken++;

        switch (_chainsBroken)
        {
            case 1:
                if (_leftArmChainBreak != null)
                {
                    // Rewinding, stopping and evaluating before Play makes the timeline start from
                    // its first frame even if it already played in an earlier attempt.
                    _leftArmChainBreak.time = 0;
                    _leftArmChainBreak.Stop();
                    _leftArmChainBreak.Evaluate();
                    _leftArmChainBreak.Play();

                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();
                }
                break;

            case 2:
                if (_rightArmChainBreak != null)
                {
                    _rightArmChainBreak.time = 0;
                    _rightArmChainBreak.Stop();
                    _rightArmChainBreak.Evaluate();
                    _rightArmChainBreak.Play();

                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();
                }
                break;

            case 3:
                if (_leftLegChainBreak != null)
                {
                    _leftLegChainBreak.time = 0;
                    _leftLegChainBreak.Stop();
                    _leftLegChainBreak.Evaluate();
                    _leftLegChainBreak.Play();

                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();
                }
                break;

            case 4:
                if (_rightLegChainBreak != null)
                {
                    _rightLegChainBreak.time = 0;
                    _rightLegChainBreak.Stop();
                    _rightLegChainBreak.Evaluate();
                    _rightLegChainBreak.Play();

                    Bread.Instance.DisableInput();
                    Fred.Instance.DisableInput();

                    // Only the fourth break schedules completion, and only if its director is
                    // assigned; otherwise BossCompleted is never reached from here.
                    StartCoroutine(CompleteBoss(_rightLegChainBreak));
                }
                break;
        }
    }

    public void DeactivateMap()
    {
        _bossArea.DeactivateCurrentMap();
    }

    public void ActivateNextMap()
    {
        _bossArea.ActivateNextMap();
    }

    IEnumerator CompleteBoss(PlayableDirector currentTimeline)
    {
        // The timeline duration is a double in seconds and is cast for WaitForSeconds, which
        // counts scaled time.
        yield return new WaitForSeconds((float)currentTimeline.duration);
        _bachichaAnimator.Play("Idle");
        _bossArea.BossCompleted();
    }

    void ResetBoss()
    {
        if (_resetTimeline != null)
        {
            _resetTimeline.time = 0;
            _resetTimeline.Stop();
            _resetTimeline.Evaluate();
            _resetTimeline.Play();
        }
        _bachichaAnimator.Play("Idle");
        // Returning to 0 makes the next attempt start again from the left-arm break.
        _chainsBroken = 0;
    }

    public void ChangeCameraFollow(Transform newFollow)
    {
        CameraController.Instance.ChangeCameraFollowTarget(newFollow);
        // Locks the camera while it follows the given target; ResetCameraFollow unlocks it.
        CameraController.Instance.LockCamera = true;
    }

    public void ResetCameraFollow(Transform newFollow)
    {
        // Puts both players back to idle and the boss on "Vocals", then hands the camera to the
        // given target and unlocks it. It also lifts both penguins by 0.5 units on y.
        Bread.Instance.SetIdle();
        Fred.Instance.SetIdle();
        _bachichaAnimator.Play("Vocals");
        CameraController.Instance.ChangeCameraFollowTarget(newFollow);
        CameraController.Instance.LockCamera = false;
        Bread.Instance.PenguinTransform.position += new Vector3(0f, 0.5f, 0f);
        Fred.Instance.PenguinTransform.position += new Vector3(0f, 0.5f, 0f);
    }
}

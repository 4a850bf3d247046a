/*
 * Runs a cutscene when the button is powered and then starts the boss fight. The first run plays
 * the intro timeline and disables both players' input. Later runs, or any run without an intro
 * timeline, replay the second timeline from its start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class BossButton : ElectricObject
{
    [SerializeField] private BossArea _bossArea;
    [SerializeField] PlayableDirector _firstTimetimeline;
    [SerializeField] PlayableDirector _secondTimeline;
    bool _alreadyPlayed;

    public override void TurnOn()
    {
        StartCoroutine(StartBossAfterTimeline());
    }

    private IEnumerator StartBossAfterTimeline()
    {
        if (_firstTimetimeline != null && !_alreadyPlayed)
        {
            _firstTimetimeline.Play();

            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();

            yield return new WaitForSeconds((float)_firstTimetimeline.duration);
        }
        else
        {
            // Setting time to 0, stopping and evaluating before Play makes the second timeline
            // restart from its first frame, even if it is mid-play or has finished.
            _secondTimeline.time = 0;
            _secondTimeline.Stop();
            _secondTimeline.Evaluate();
            _secondTimeline.Play();

            yield return new WaitForSeconds((float)_secondTimeline.duration);
        }
        
        _bossArea.StartBoss();
        _alreadyPlayed = true;
    }
}

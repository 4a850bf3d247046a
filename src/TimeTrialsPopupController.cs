/*
 * Runs the time-trial picker. Vertical input scrolls a wrapping list, showing four pivots with a
 * DOTween punch and locking input briefly after each step. Picking stores a one-based trial
 * number. Cancel either unselects or returns to the game, and online play routes setting and
 * unselecting through the host and server calls. Exit unloads the scene one frame later.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UIControllers;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using AlleNex;

public class TimeTrialsPopupController : UIController
{
    public static UnityEvent OnCancel = new UnityEvent();
    [HideInInspector]
    public int _currentSelected = 1;
    [SerializeField]
    private List<TimeTrialMedal> _timeTrials = new List<TimeTrialMedal>();
    /// <summary>
    /// Filled from _timeTrialsPivotsNoLoop in Start; the carousel loop indexes it past Count.
    /// </summary>
    private readonly LoopList<Transform> _timeTrialsPivots = new LoopList<Transform>();
    public static TimeTrialsPopupController Instance;

    [HideInInspector]
    public bool _timeTrialSelected;
    private int _currentHover;
    [SerializeField]
    private List<Transform> _timeTrialsPivotsNoLoop;
    [SerializeField]
    private GameObject _timeTrialsParent;
    [SerializeField]
    private GameObject _selectedUIParent;
    /// <summary>
    /// Blocks new scroll steps until StopAnimation clears it 0.4 s after a step.
    /// </summary>
    private bool _doingAnimation;
    private int _prevMovement;

    public override void Start()
    {
        Instance = this;
        base.Start();
        _doingAnimation = false;
        _timeTrialsPivots.AddRange(_timeTrialsPivotsNoLoop);
        StaticInstance<UIManager>.Instance.UIMovement += SelectTimeTrial;
        if (PlayerManager.Instance.IsOnline.Value)
            PlayerManager.Instance.UnselectTimeTrial.AddListener(Unselect);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (StaticInstance<UIManager>.Instance != null)
            StaticInstance<UIManager>.Instance.UIMovement -= SelectTimeTrial;
        PlayerManager.Instance.UnselectTimeTrial.RemoveListener(Unselect);
    }

    public void SetTimeTrial(int timeTrial)
    {
        // Online, only the host sets the trial; offline play always proceeds.
        if(PlayerManager.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost) return;

        SaveSystem.SaveGame();
        StaticInstance<GameManager>.Instance.SetTimeTrial(timeTrial);

        // Online, marks loading as not done once the trial is set.
        if (PlayerManager.Instance.IsOnline.Value)
            PlayerManager.Instance.HasLoaded.Value = false;
    }

    public override void ManageCancelInput()
    {
        if (!_timeTrialSelected)
        {
            // With nothing selected, cancel returns to the game state only offline or on the host;
            // an online client does nothing.
            if (!PlayerManager.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
               StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.Game);
            return;
        }

        if (!PlayerManager.Instance.IsOnline.Value)
            Unselect();
        else
            PlayerManager.Instance.UnselectTimeTrialServerRPC();
    }

    public override void Exit()
    {
        base.Exit();
        StartCoroutine(UnloadSceneWithDelay());
    }

    IEnumerator UnloadSceneWithDelay()
    {
        // Waits one frame, then unloads the popup and restores pause and input for Bread and Fred.
        yield return null;
        StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.TimeTrialsPopup);
        StaticInstance<Pause>.Instance.SetEnablePause(true);
        Bread.Instance.EnableInput();
        Fred.Instance.EnableInput();
    }

    public void SelectTimeTrial(int timeTrial)
    {
        _timeTrialSelected = true;
        _currentSelected = timeTrial;
    }

    public void Unselect()
    {
        _timeTrialSelected = false;
        _timeTrialsParent.SetActive(true);
        // Reopens the list first, then returns focus to the previously chosen trial's button.
        _timeTrials[_currentSelected - 1].SetFocusToButton(_timeTrials[_currentSelected - 1].gameObject);

        foreach (TimeTrialMedal timeTrial in _timeTrials)
            timeTrial.BlockTimeTrial();

        foreach (Transform t in _selectedUIParent.transform)
        {
            // Offline, the selected-UI children are hidden directly; online, each one asks the
            // server to deactivate it through its TimeTrialMedal.
            if (!PlayerManager.Instance.IsOnline.Value)
                t.gameObject.SetActive(false);
            else
                t.GetComponentInChildren<TimeTrialMedal>().DeactivateParentServerRPC();
        }
    }

    private void SelectTimeTrial(Vector2 direction)
    {
        if (direction.y == 0)
        {
            _prevMovement = 0;
            return;
        }

        if (_doingAnimation)
            return;

        // Positive y gives sign 1 and moves the hover up one entry: from 0 it becomes -1 and wraps
        // to Count - 1, and moving down from Count - 1 wraps to 0.
        _prevMovement = (int)Mathf.Sign(direction.y);
        _currentHover -= _prevMovement;

        if (_currentHover >= _timeTrialsPivots.Count)
            _currentHover = 0;
        if (_currentHover < 0)
            _currentHover = _timeTrialsPivots.Count - 1;

        if (direction.y < 0)
            _eventSystem.SetSelectedGameObject(_timeTrials[_currentHover].gameObject);

        foreach (Transform item in _timeTrialsPivots)
            item.gameObject.SetActive(false);

        var posIndex = 0;
        // Shows four consecutive pivots starting at the hover index; posIndex 0 to 3 places them
        // at (-11.09, 7), (-11.89, 3.5), (-12.69, 0) and (-13.49, -3.5).
        for (var i = _currentHover; i < _currentHover + 4; i++)
        {
            _timeTrialsPivots[i].localPosition = new Vector3(-11.09f - 0.8f * posIndex, 7f - 3.5f * posIndex);
            _timeTrialsPivots[i].gameObject.SetActive(true);

            // The punch lasts 0.2 s, half of the 0.4 s input lock set below.
            _timeTrialsPivots[i].DOPunchPosition(new Vector3(-0.4f, 0.5f, 0), 0.2f, 10);
            posIndex++;
        }

        _eventSystem.SetSelectedGameObject(_timeTrials[_currentHover].gameObject);
        _doingAnimation = true;

        StartCoroutine(StopAnimation());
    }

    IEnumerator StopAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        _doingAnimation = false;
    }
}

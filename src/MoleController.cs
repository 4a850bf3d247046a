/*
 * Controls one mole NPC. The mole starts hidden with its DialogManager disabled until SpawnMole
 * shows it. It pops up or hides as the dialog range is entered or left. After its first finished
 * dialog it unlocks a music track and raises the static OnMoleTalked event. MoleOrderController
 * calls GoBackToVillage and MoveToFinalPosition to move it to its base or final spot. Once the
 * mole is at its base, range events no longer change its animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MoleController : MonoBehaviour
{
    /// <summary>
    /// Shared by every mole. Each mole's Awake replaces it with a new instance, so listeners added
    /// before that Awake are dropped.
    /// </summary>
    public static UnityEvent OnMoleTalked;

    [SerializeField] private DialogManager _dialogManager;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Animator _moleAnimator;
    [SerializeField] private Music _track;

    [SerializeField] private Transform _basePosition;
    [SerializeField] private Transform _finalPosition;
    [SerializeField] private ParticleSystem _particles;

    [SerializeField] private GameObject _dialog;

    private bool _moleTalked;
    private bool _moleOnBase;
    private Animator _animator;

    private void Awake()
    {
        OnMoleTalked = new UnityEvent();

        _dialogManager.enabled = false;
        _spriteRenderer.enabled = false;
    }

    void Start()
    {
        _dialogManager.OnDialogEnded.AddListener(MoleDisappear);
        _dialogManager.OnEnterRange.AddListener(AppearMole);
        _dialogManager.OnLeaveRange.AddListener(LeaveMole);
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Marks the mole as already talked to when progress is restored. A later dialog end then does
    /// not unlock music or raise OnMoleTalked.
    /// </summary>
    public void InitializeMoleTalked()
    {
        _moleTalked = true;
    }

    private void OnDestroy()
    {
        OnMoleTalked.RemoveAllListeners();
        _dialogManager.OnDialogEnded.RemoveListener(MoleDisappear);
        _dialogManager.OnEnterRange.RemoveListener(AppearMole);
        _dialogManager.OnLeaveRange.RemoveListener(LeaveMole);
    }

    public void SpawnMole()
    {
        _spriteRenderer.enabled = true;
        _dialogManager.enabled = true;
    }

    public void GoBackToVillage(float delay = 1f)
    {
        _moleAnimator.Play("Hide");
        StartCoroutine(GoBackToBase(delay));
    }

    private void LeaveMole()
    {
        if(!_moleOnBase)
        {
            _moleAnimator.Play("Hide");
            _particles.Play();
        }
       
    }

    private void AppearMole()
    {
        if(!_moleOnBase)
        {
            _moleAnimator.Play("Appear");
            _particles.Stop();
        }
      
    }

    private void MoleDisappear()
    {
        // This guard makes the reward and the event fire only for the first finished dialog.
        if(_moleTalked)
        {
            return;
        }

        CollectablesManager.Instance.UnlockMusic(_track, true);
        _moleTalked = true;
        OnMoleTalked.Invoke();
    }

    /// <summary>
    /// Waits delay seconds after GoBackToVillage starts the Hide animation, then moves the mole and
    /// shuts off its dialog.
    /// </summary>
    private IEnumerator GoBackToBase(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Set first, so later LeaveMole and AppearMole calls ignore range changes.
        _moleOnBase = true;
        transform.position = _basePosition.position;
        _moleAnimator.Play("Appear");
        _particles.Stop();
        _dialogManager.StopShowing();
        _dialog.SetActive(false);
    }

    /// <summary>
    /// The caller must start this as a coroutine. It plays Dance on the Animator fetched in Start,
    /// not on _moleAnimator.
    /// </summary>
    public IEnumerator MoveToFinalPosition()
    {
        yield return new WaitForSeconds(1f);
        _particles.Stop();
        transform.position = _finalPosition.position;
        _animator.Play("Dance");
    }
}

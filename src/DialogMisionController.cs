/*
 * Tracks which dialog missions are done as one bitmask of DialogMision values held by this
 * singleton. Grabbing one of the four assigned objects sets its bit, releasing it clears the bit
 * again, and each change raises the matching event. On the save system's save and load events the
 * mask is written to or read from storage under one key, while a client load asks the server
 * through PlayerManager instead. SetClientMissions replaces the mask with what it is given.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogMisionController : Singleton<DialogMisionController>
{
    [SerializeField]
    private Grabbable _ball;
    [SerializeField]
    private Grabbable _seal;
    [SerializeField]
    private Grabbable _canvas;
    [SerializeField]
    private Grabbable _jeff;

    private DialogMision _misionsCompleted;

    public DialogMision MissionsCompleted => _misionsCompleted;

    public UnityEvent<DialogMision> OnMisionCompleted;
    public UnityEvent<DialogMision> OnMisionUnCompleted;

    protected override void Awake()
    {
        // Each null-conditional call skips an unassigned object, so any of the four fields may be
        // left empty in the Inspector.
        _ball?.OnObjectGrabbed.AddListener(() => MisionCompleted(DialogMision.Ball_Grabbed));
        _seal?.OnObjectGrabbed.AddListener(() => MisionCompleted(DialogMision.Seal_Grabbed));
        _canvas?.OnObjectGrabbed.AddListener(() => MisionCompleted(DialogMision.Canvas_Grabbed));
        _jeff?.OnObjectGrabbed.AddListener(() => MisionCompleted(DialogMision.Jeff_Grabbed));
        _ball?.OnObjectReleased.AddListener(() => MisionUnCompleted(DialogMision.Ball_Grabbed));
        _seal?.OnObjectReleased.AddListener(() => MisionUnCompleted(DialogMision.Seal_Grabbed));
        _canvas?.OnObjectReleased.AddListener(() => MisionUnCompleted(DialogMision.Canvas_Grabbed));
        _jeff?.OnObjectReleased.AddListener(() => MisionUnCompleted(DialogMision.Jeff_Grabbed));
        // Replaces the completion event with a new one, so any listeners assigned to it in the
        // Inspector are dropped.
        OnMisionCompleted = new UnityEvent<DialogMision>();
        SaveSystem.OnSave?.AddListener(SaveMisions);
        SaveSystem.OnLoad?.AddListener(LoadMisions);
        SaveSystem.OnLoadClient?.AddListener(LoadClientMisions);
        base.Awake();
    }

    private void Start()
    {
        // Destroys Jeff's object once it has been delivered, judged from whatever mask is held
        // when Start runs.
        if (IsMisionCompleted(DialogMision.Jeff_Delivered) && _jeff != null)
        {
            Destroy(_jeff.gameObject);
        }
    }

    private void LoadMisions()
    {
        // Replaces the whole mask with the stored value; the key must match the one SaveMisions
        // writes.
        _misionsCompleted = SaveSystem.LoadData<DialogMision>("DialogMisions");
    }

    private void LoadClientMisions()
    {
        NetworkSingleton<PlayerManager>.Instance.LoadClientMissionsServerRPC();
    }

    public void SetClientMissions(DialogMision missions)
    {
        // Overwrites rather than merges, so any local progress missing from the given mask is
        // lost.
        _misionsCompleted = missions;
    }

    private void SaveMisions()
    {
        SaveSystem.SaveData("DialogMisions", _misionsCompleted);
    }

    private void OnDestroy()
    {
        if(_ball != null)
        {
            _ball.OnObjectReleased.RemoveListener(() => MisionUnCompleted(DialogMision.Ball_Grabbed));
            _ball.OnObjectGrabbed.RemoveListener(() => MisionCompleted(DialogMision.Ball_Grabbed));
        }
        if(_seal != null)
        {
            _seal.OnObjectGrabbed.RemoveListener(() => MisionCompleted(DialogMision.Seal_Grabbed));
            _seal.OnObjectReleased.RemoveListener(() => MisionUnCompleted(DialogMision.Seal_Grabbed));
        }
        if(_canvas != null)
        {
            _canvas.OnObjectGrabbed.RemoveListener(() => MisionCompleted(DialogMision.Canvas_Grabbed));
            _canvas.OnObjectReleased.RemoveListener(() => MisionUnCompleted(DialogMision.Canvas_Grabbed));
        }
        if(_jeff != null)
        {
            _jeff.OnObjectGrabbed.RemoveListener(() => MisionCompleted(DialogMision.Jeff_Grabbed));
            _jeff.OnObjectReleased.RemoveListener(() => MisionUnCompleted(DialogMision.Jeff_Grabbed));
        }
        OnMisionCompleted.RemoveAllListeners();
        SaveSystem.OnSave?.RemoveListener(SaveMisions);
        SaveSystem.OnLoad?.RemoveListener(LoadMisions);
        SaveSystem.OnLoadClient?.RemoveListener(LoadClientMisions);
    }
    public void MisionUnCompleted(DialogMision mision)
    {
        // Clears only this mission's bits: with Ball_Grabbed and Seal_Grabbed set, releasing the
        // seal leaves just Ball_Grabbed set.
        _misionsCompleted = _misionsCompleted & ~mision;
        OnMisionUnCompleted?.Invoke(mision);
    }

    public void MisionCompleted(DialogMision mision)
    {
        // Setting a bit that is already set leaves the mask unchanged but still raises the event.
        _misionsCompleted |= mision;
        OnMisionCompleted?.Invoke(mision);
    }

    public bool IsMisionCompleted(DialogMision mision)
    {
        // True only when every bit of the argument is set, so a combined value needs all of its
        // missions done.
        return _misionsCompleted.HasFlag(mision);
    }

}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs an NPC's dialogs. When the players are in range (DialogCollider), interact starts the NPC's
/// current dialog; interact or submit shows the next line, and the dialog ends after the last one.
/// The penguins' input and the pause are off while a dialog runs.
/// </summary>
public class DialogManager : MonoBehaviour
{
    [SerializeField] private Dialoger _dialoger;
    [SerializeField] private DialogCollider _dialogCollider;
    [Tooltip("Played in order, one per talk; the last one repeats.")]
    [SerializeField] private List<NPCDialog> _dialogs = new List<NPCDialog>();
    [SerializeField] private List<NPCDialogMision> _misionDialogs = new List<NPCDialogMision>();
    [SerializeField] private MultiplayerNPCs _multiplayerNPC;
    [SerializeField] private SingleplayerNPCs _singleplayerNPC;

    public UnityEvent OnDialogEnded = new UnityEvent();
    public UnityEvent OnEnterRange = new UnityEvent();
    public UnityEvent OnLeaveRange = new UnityEvent();

    private int _currentDialogIndex;
    private List<Dialog> _lines = new List<Dialog>();
    private int _currentLine;
    private bool _advanceDialogIndex;
    private bool _inRange;
    // One start or advance per frame: interact and submit may be the same press.
    private bool _inputTaken;

    private bool InDialog => _dialoger.CurrentState.HasFlag(Dialoger.DialogState.InDialog);

    private void Awake()
    {
        SaveSystem.OnSave.AddListener(SaveDialogIndex);
        SaveSystem.OnLoad.AddListener(LoadDialogIndex);
        SaveSystem.OnLoadClient.AddListener(LoadClientDialogIndex);
    }

    /// <summary>
    /// DialogCollider replaces its events in Awake, so they are joined here.
    /// </summary>
    private void Start()
    {
        _dialogCollider.OnTriggerEnter.AddListener(EnterRange);
        _dialogCollider.OnTriggerExit.AddListener(LeaveRange);
        PenguinInputController.OnInteract.AddListener(Interact);
        StaticInstance<UIManager>.Instance.UISubmitDown += Submit;
    }

    private void OnDestroy()
    {
        SaveSystem.OnSave.RemoveListener(SaveDialogIndex);
        SaveSystem.OnLoad.RemoveListener(LoadDialogIndex);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientDialogIndex);
        if (_dialogCollider != null)
        {
            _dialogCollider.OnTriggerEnter.RemoveListener(EnterRange);
            _dialogCollider.OnTriggerExit.RemoveListener(LeaveRange);
        }
        PenguinInputController.OnInteract.RemoveListener(Interact);
        if (StaticInstance<UIManager>.Instance != null)
        {
            StaticInstance<UIManager>.Instance.UISubmitDown -= Submit;
        }
    }

    private void LateUpdate()
    {
        _inputTaken = false;
    }

    /// <summary>
    /// Null plays the NPC's own dialog. The last mission dialog whose mission is completed either
    /// replaces it or follows it. Only a played own dialog moves the NPC on to its next one.
    /// </summary>
    public void StartDialog(NPCDialog dialog)
    {
        if (dialog != null)
        {
            _advanceDialogIndex = false;
            Play(dialog.Dialogs);
            return;
        }

        NPCDialogMision mision = _misionDialogs.FindLast(m => DialogMisionController.Instance.IsMisionCompleted(m.Mision));
        if (mision != null && mision.SubstitudeNormalDialogs)
        {
            _advanceDialogIndex = false;
            Play(mision.Dialogs.Dialogs);
            return;
        }

        _advanceDialogIndex = true;
        var lines = new List<Dialog>(_dialogs[_currentDialogIndex].Dialogs);
        if (mision != null)
        {
            lines.AddRange(mision.Dialogs.Dialogs);
        }
        Play(lines);
    }

    /// <summary>
    /// Plays the NPC's dialog at that index without moving its current dialog.
    /// </summary>
    public void StartDialog(int index)
    {
        _advanceDialogIndex = false;
        Play(_dialogs[index].Dialogs);
    }

    /// <summary>
    /// Ends a running dialog and hides the prompt, as when the NPC leaves.
    /// </summary>
    public void StopShowing()
    {
        if (InDialog)
        {
            EndDialog();
        }
        _inRange = false;
        _dialoger.SetInRange(false);
    }

    public void SetClientCurrentDialogIndex(int index)
    {
        _currentDialogIndex = index;
    }

    private void Play(List<Dialog> lines)
    {
        _lines = lines;
        _currentLine = 0;
        _inputTaken = true;
        if (!InDialog)
        {
            Bread.Instance.DisableInput();
            Fred.Instance.DisableInput();
            Bread.Instance.SetIdle();
            Fred.Instance.SetIdle();
            Pause.Instance.SetEnablePause(false);
        }
        _dialoger.Open();
        _dialoger.Show(_lines[0]);
    }

    private void NextLine()
    {
        _inputTaken = true;
        _currentLine++;
        if (_currentLine < _lines.Count)
        {
            _dialoger.Show(_lines[_currentLine]);
            return;
        }
        EndDialog();
    }

    private void EndDialog()
    {
        _dialoger.Close();
        if (_advanceDialogIndex && _currentDialogIndex < _dialogs.Count - 1)
        {
            _currentDialogIndex++;
        }
        Bread.Instance.EnableInput();
        Fred.Instance.EnableInput();
        Pause.Instance.SetEnablePause(true);
        Dialoger.NPCTalked?.Invoke(_multiplayerNPC, _singleplayerNPC);
        OnDialogEnded?.Invoke();
    }

    private void Interact(int penguinID, Transform penguin)
    {
        if (!isActiveAndEnabled || _inputTaken)
        {
            return;
        }
        if (InDialog)
        {
            NextLine();
        }
        else if (_inRange)
        {
            StartDialog(null);
        }
    }

    private void Submit()
    {
        if (isActiveAndEnabled && !_inputTaken && InDialog)
        {
            NextLine();
        }
    }

    private void EnterRange()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        _inRange = true;
        _dialoger.SetInRange(true);
        OnEnterRange?.Invoke();
    }

    private void LeaveRange()
    {
        _inRange = false;
        _dialoger.SetInRange(false);
        if (isActiveAndEnabled)
        {
            OnLeaveRange?.Invoke();
        }
    }

    private void SaveDialogIndex()
    {
        SaveSystem.SaveData(gameObject.name + "_dialogOption", _currentDialogIndex);
    }

    private void LoadDialogIndex()
    {
        if (SaveSystem.KeyExist(gameObject.name + "_dialogOption"))
        {
            _currentDialogIndex = SaveSystem.LoadData<int>(gameObject.name + "_dialogOption");
        }
    }

    /// <summary>
    /// A guest asks the host, which answers through SetClientCurrentDialogIndex.
    /// </summary>
    private void LoadClientDialogIndex()
    {
        NetworkSingleton<PlayerManager>.Instance.LoadDialogServerRPC(gameObject.name);
    }
}

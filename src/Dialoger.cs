using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The dialog box of an NPC and its state: the interact prompt while the players are in range, and
/// the box with the speaker's name, portrait and line while a dialog runs. DialogManager drives it.
/// </summary>
public class Dialoger : MonoBehaviour
{
    [Flags]
    public enum DialogState
    {
        None = 0,
        InRange = 1,
        InDialog = 2
    }

    /// <summary>
    /// Raised when a dialog with an NPC ends, with the NPC's co-op and single-player flags.
    /// </summary>
    public static UnityEvent<MultiplayerNPCs, SingleplayerNPCs> NPCTalked = new UnityEvent<MultiplayerNPCs, SingleplayerNPCs>();

    [SerializeField] private GameObject _interactIcon;
    [SerializeField] private GameObject _dialogBox;
    [SerializeField] private TMP_Text _nameText;
    [SerializeField] private TMP_Text _dialogText;
    [Tooltip("0 => Left. 1 => Right")]
    [SerializeField] private Animator[] _portraits = new Animator[2];

    public DialogState CurrentState { get; private set; }

    public void SetInRange(bool inRange)
    {
        CurrentState = inRange ? CurrentState | DialogState.InRange : CurrentState & ~DialogState.InRange;
        _interactIcon.SetActive(inRange && !CurrentState.HasFlag(DialogState.InDialog));
    }

    public void Open()
    {
        CurrentState |= DialogState.InDialog;
        _interactIcon.SetActive(false);
        _dialogBox.SetActive(true);
    }

    /// <summary>
    /// Only the portrait on the line's side shows, playing the line's talk expression.
    /// </summary>
    public void Show(Dialog line)
    {
        _nameText.text = line.Name.GetLocalizedString();
        _dialogText.text = line.Text.GetLocalizedString();
        for (int i = 0; i < _portraits.Length; i++)
        {
            _portraits[i].gameObject.SetActive(i == line.PortraitSide);
        }
        if (line.TalkExpresion != null)
        {
            _portraits[line.PortraitSide].Play(line.TalkExpresion.name);
        }
    }

    public void Close()
    {
        CurrentState &= ~DialogState.InDialog;
        _dialogBox.SetActive(false);
        _interactIcon.SetActive(CurrentState.HasFlag(DialogState.InRange));
    }
}

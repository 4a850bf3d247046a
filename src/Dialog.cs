using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// One line of a conversation: speaker, text, portrait side and expressions.
/// </summary>
[System.Serializable]
public class Dialog
{
    public AnimationClip IdleExpresion;
    public AnimationClip TalkExpresion;
    public LocalizedString Text;
    /// <summary>
    /// Only 0 and 1 are given a meaning.
    /// </summary>
    [Tooltip("0 => Left. 1 => Right")]
    public int PortraitSide;
    public LocalizedString Name;
    /// <summary>
    ///  -1. Default Dialog Voice.
    /// Useful when need more voices in the same conversation
    /// </summary>
    public int VoiceOverride = -1;
}

using System;
using UnityEngine.Localization;

/// <summary>
/// Lines said in place of a contextual dialog once a mission goal is reached.
/// </summary>
[Serializable]
public class ContextualMisionDialogData
{
    public DialogMision Mision;
    public LocalizedString[] Texts;
}

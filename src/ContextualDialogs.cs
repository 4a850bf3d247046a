/*
 * Defines two assets made from the Dialogs create menu: one holds an array of localized texts, the
 * other an array of mission dialog entries.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "ContextualDialog", menuName = "Dialogs/ContextualDialog", order = 1)]
public class ContextualDialog : ScriptableObject
{
    public LocalizedString[] Texts;
}

[CreateAssetMenu(fileName = "ContextualMisionDialog ", menuName = "Dialogs/ContextualMisionDialog ", order = 1)]
public class ContextualMisionDialog : ScriptableObject
{
    public ContextualMisionDialogData[] Dialogs;
}

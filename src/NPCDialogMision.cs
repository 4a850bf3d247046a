/*
 * Asset holding a mission value, its NPC dialogs and a substitution toggle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MisionDialog", menuName = "Dialogs/MisionDialog", order = 1)]
public class NPCDialogMision : ScriptableObject
{
    public bool SubstitudeNormalDialogs;
    public DialogMision Mision;
    public NPCDialog Dialogs;
}

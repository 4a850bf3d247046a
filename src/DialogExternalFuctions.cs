using UnityEngine;

/// <summary>
/// Exposes DialogManager.StartDialog to inspector events. It needs a DialogManager on the same
/// GameObject.
/// </summary>
public class DialogExternalFuctions : MonoBehaviour
{
    DialogManager _dialogManager;

    private void Awake()
    {
        _dialogManager = GetComponent<DialogManager>();
    }
    /// <summary>
    /// thi function is for Unity Events and FMOD Events use;
    /// </summary>
    public void ForceStartDialog()
    {
        _dialogManager.StartDialog(null);
    }
    /// <summary>
    /// thi function is for Unity Events and FMOD Events use;
    /// </summary>
    public void ForceStartDialog(int index)
    {
        _dialogManager.StartDialog(index);
    }
}

using Rewired;
using UnityEngine;

/// <summary>
/// Once armed for local co-op, shows its warning while no gamepad is connected: the second player
/// needs one beside the keyboard.
/// </summary>
public class CheckControllerConnected : MonoBehaviour
{
    [SerializeField] private GameObject _noControllerWarning;

    private bool _active;

    public void SetActive(bool value)
    {
        _active = value;
        _noControllerWarning.SetActive(false);
    }

    private void Update()
    {
        if (_active)
            _noControllerWarning.SetActive(ReInput.controllers.Joysticks.Count == 0);
    }
}

/*
 * Each frame, points the down navigation of one button at the first button from a list that is
 * active and enabled.
 */
using AlleNex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class DownNavigationButtonSelector : MonoBehaviour
{
    [SerializeField] private Button _currentButton;
    [SerializeField] private Button[] _buttonsOptions;

    private void Update()
    {
        if (_currentButton == null)
        {
            return;
        }

        // Navigation is a struct, so the copy is edited and then assigned back to the button.
        var _myNav = _currentButton.navigation;

        foreach (var option in _buttonsOptions)
        {
            // The list is checked in order; if none is active, selectOnDown keeps its previous
            // target.
            if (option.isActiveAndEnabled)
            {
                _myNav.selectOnDown = option;
                break;
            }
        }
        _currentButton.navigation = _myNav;
    }
}

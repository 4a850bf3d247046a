/*
 * Outside STANDALONE, Start points this Button's up navigation at a serialized replacement button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveNavigationUp : MonoBehaviour
{
    [SerializeField] private Button replaceButton;

    private void Start()
    {
        // We are in the editor and could switch platform
        if (PlatformManager.currentPlatform == Platform.STANDALONE) { return; }

        var button = GetComponent<Button>();
        // Navigation is a struct, so the copy is edited and must be assigned back for the change
        // to apply.
        var buttonNavigation = button.navigation;
        buttonNavigation.selectOnUp = replaceButton;
        button.navigation = buttonNavigation;
    }
}

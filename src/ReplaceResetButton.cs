/*
 * Outside STANDALONE, Start overrides this Button's down, left and right navigation targets with
 * serialized buttons and leaves up unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplaceResetButton : MonoBehaviour
{
    [SerializeField] private Button replaceDownButton;
    [SerializeField] private Button replaceLeftButton;
    [SerializeField] private Button replaceRightButton;
    

    private void Start()
    {
        // We are in the editor and could switch platform
        if (PlatformManager.currentPlatform == Platform.STANDALONE) { return; }

        var button = GetComponent<Button>();
        // This is a struct copy; the edits apply only once it is assigned back below.
        var buttonNavigation = button.navigation;
        buttonNavigation.selectOnDown = replaceDownButton;
        buttonNavigation.selectOnLeft = replaceLeftButton;
        buttonNavigation.selectOnRight = replaceRightButton;
        button.navigation = buttonNavigation;
    }
}

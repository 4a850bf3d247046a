// Host side of the uGUI stand-in (not a Unity API): what the player does to the UI.
using UnityEngine.UI;

namespace UnityHost
{
    public static class UIHost
    {
        /// <summary>The player clicks the button: onClick fires if it is active, enabled and interactable.</summary>
        public static bool Click(Button button)
        {
            if (!button.isActiveAndEnabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }
    }
}

// Stand-in for UnityEngine's legacy Input, KeyCode and GUIUtility's clipboard: values the host sets, or src keeps.
namespace UnityEngine
{
    /// <summary>Unity's key codes (real values); only the few the stand-ins name.</summary>
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        /// <summary>False unless the host holds a key (UnityHost.InputHost.AnyKey).</summary>
        public static bool anyKey { get; internal set; }

        static Input() { UnityHost.Loop.Resetting += () => anyKey = false; }
    }

    public static class GUIUtility
    {
        static GUIUtility() { UnityHost.Loop.Resetting += () => systemCopyBuffer = ""; }

        /// <summary>The clipboard: what was copied last, forgotten on Quit.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}

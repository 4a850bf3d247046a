// Stand-in for Unity Localization: strings, locales, settings and LocalizeStringEvent; with no string tables here, an entry's key stands for its text.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization
{
    /// <summary>A reference to an entry of a string table, with the variables set on it.</summary>
    [Serializable]
    public class LocalizedString
    {
        public string TableEntryReference;
        internal readonly Dictionary<string, IVariable> Variables = new Dictionary<string, IVariable>();

        public bool TryGetValue(string name, out IVariable value) => Variables.TryGetValue(name, out value);

        /// <summary>With no string tables here, the entry's key is its text.</summary>
        public string GetLocalizedString() => TableEntryReference;
    }

    public class Locale
    {
        internal Locale(string code) => Code = code;

        internal string Code { get; }

        /// <summary>The locale's code, e.g. "en-US".</summary>
        public override string ToString() => Code;
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        static Locale s_selected;

        static LocalizationSettings() => UnityHost.Loop.Resetting += () => s_selected = null;

        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();

        /// <summary>Nothing is loaded here: an operation that is already done.</summary>
        public static AsyncOperation InitializationOperation
        {
            get
            {
                var op = new AsyncOperation();
                op.Complete();
                return op;
            }
        }

        /// <summary>The first available locale (en-US) until another is chosen.</summary>
        public static Locale SelectedLocale
        {
            get => s_selected ?? AvailableLocales.Locales[0];
            set => s_selected = value;
        }
    }

    public class LocalesProvider
    {
        internal LocalesProvider() { }

        public List<Locale> Locales { get; } = new List<Locale>
        {
            new Locale("en-US"), new Locale("es-ES"), new Locale("fr-FR"), new Locale("de-DE"),
            new Locale("it-IT"), new Locale("ja-JP"), new Locale("ko-KR"), new Locale("zh-CN"),
        };
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] LocalizedString m_StringReference = new LocalizedString();
        internal string _shown;

        public LocalizedString StringReference { get => m_StringReference; set => m_StringReference = value; }

        /// <summary>Looks the string up again; the text shown is its entry key.</summary>
        public void RefreshString() => _shown = m_StringReference?.TableEntryReference;
    }
}

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariable
    {
    }

    [Serializable]
    public class IntVariable : IVariable
    {
        public int Value { get; set; }
    }
}

namespace UnityHost
{
    public static class LocalizationHost
    {
        /// <summary>Sets a variable on the string, as the scene does (e.g. an IntVariable "errorCode").</summary>
        public static void AddVariable(UnityEngine.Localization.LocalizedString text, string name, IVariable variable) =>
            text.Variables[name] = variable;

        /// <summary>The text the component showed at its last RefreshString (null before any).</summary>
        public static string Shown(UnityEngine.Localization.Components.LocalizeStringEvent component) => component._shown;
    }
}

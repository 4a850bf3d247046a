// Stand-in for TextMeshPro's TMP_InputField: its text, whether it is being edited, and onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        internal bool _editing;

        public string text { get => m_Text; set => m_Text = value ?? ""; }

        /// <summary>Raised when the player leaves the field (the host: UnityHost.TextMeshProHost.EndEdit).</summary>
        public SubmitEvent onEndEdit => m_OnEndEdit;

        /// <summary>Being edited, active, and (when there is an EventSystem) its selected object.</summary>
        public bool isFocused => _editing && isActiveAndEnabled
            && (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == gameObject);

        /// <summary>As in Unity, selecting an input field starts editing it.</summary>
        public override void Select()
        {
            base.Select();
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) _editing = true;
        }

        public void ActivateInputField() => _editing = true;

        void OnDisable() => _editing = false;
    }
}

namespace UnityHost
{
    public static class TextMeshProHost
    {
        /// <summary>The player types this text into the field and leaves it: editing stops and onEndEdit fires.</summary>
        public static void EndEdit(TMPro.TMP_InputField field, string text)
        {
            field.text = text;
            field._editing = false;
            field.onEndEdit.Invoke(field.text);
        }
    }
}

// Stand-in for uGUI's UnityEngine.EventSystems: the EventSystem and its selected object, and the pointer-enter handler.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_enabled = new List<EventSystem>();

        static EventSystem() => UnityHost.Loop.Resetting += () => s_enabled.Clear();

        GameObject _selected;

        /// <summary>The most recently enabled EventSystem that is still enabled and active.</summary>
        public static EventSystem current => s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null;

        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        void OnEnable()
        {
            s_enabled.Remove(this);
            s_enabled.Add(this);
        }

        void OnDisable() => s_enabled.Remove(this);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}

// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lookups, enabling and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject _gameObject;
        internal bool _awoken;

        internal void Attach(GameObject go)
        {
            _gameObject = go;
            name = go.name;
        }

        internal override bool Alive => base.Alive && _gameObject is not null;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(System.Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>
        /// This is internal here, though public in Unity, so code outside this stub can only reach
        /// the single-result GetComponentInChildren.
        /// </summary>
        internal T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new System.Collections.Generic.List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, System.Collections.Generic.List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.Children) Collect(child, includeInactive, found);
        }

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            if (this is Behaviour b && b._enabled && gameObject.activeInHierarchy && _awoken)
                UnityHost.Loop.Send(this, "OnDisable");
            if (_awoken) UnityHost.Loop.Send(this, "OnDestroy");
            if (this is MonoBehaviour mb) UnityHost.Loop.StopCoroutines(mb);
            gameObject.Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!gameObject || !gameObject.activeInHierarchy || !_awoken) return;
                UnityHost.Loop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        public static void print(object message) => Debug.Log(message);

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine) => UnityHost.Loop.StartCoroutine(this, routine, null);

        /// <summary>Finds the IEnumerator method by name, whatever its access.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var method = UnityHost.Loop.FindMethod(GetType(), methodName, 0);
            return method == null ? null : UnityHost.Loop.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        /// <summary>As in Unity, a null routine throws.</summary>
        public void StopCoroutine(Coroutine routine) => UnityHost.Loop.StopCoroutine(this, routine ?? throw new System.NullReferenceException("routine is null"));
        public void StopCoroutine(IEnumerator routine) => UnityHost.Loop.StopCoroutine(this, routine ?? throw new System.NullReferenceException("routine is null"));
        public void StopCoroutine(string methodName) => UnityHost.Loop.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => UnityHost.Loop.StopCoroutines(this);
        #endregion
    }
}

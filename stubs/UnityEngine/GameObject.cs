// Stand-in for UnityEngine.GameObject: components, activation, tag, layer and the scene it lives in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _activeSelf = true;
        readonly Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, inactive: false) { }

        internal GameObject(string name, bool inactive)
        {
            this.name = name;
            scene = SceneManager.GetSceneByName(UnityHost.Loop.BuildingScene ?? SceneManager.GetActiveScene().name);
            _transform = new Transform();
            _transform.Attach(this);
            Components.Add(_transform);
            if (inactive) _activeSelf = false;
            UnityHost.Loop.Objects.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity allows only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Scene scene { get; internal set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string t) => tag == t;

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>As in Unity, Awake and OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            Component c = AddComponentSilently(type);
            if (activeInHierarchy) UnityHost.Loop.Activate(c);
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Create(type);
            c.Attach(this);
            Components.Add(c);
            return c;
        }

        /// <summary>Unity also makes a component whose class declares only constructors with parameters:
        /// then the constructors of its bases run, not its own.</summary>
        static object Create(Type type)
        {
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type.GetConstructor(all, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, nonPublic: true);
            object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            Type t = type.BaseType;
            while (t.GetConstructor(all, null, Type.EmptyTypes, null) == null) t = t.BaseType;
            t.GetConstructor(all, null, Type.EmptyTypes, null).Invoke(c, null);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        /// <summary>
        /// This is internal here, while Unity's GetComponents&lt;T&gt; is public.
        /// </summary>
        internal T[] GetComponents<T>() => Components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        #endregion

        #region Activation
        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy) UnityHost.Loop.ActivateHierarchy(this);
            else if (was && !activeInHierarchy) UnityHost.Loop.DeactivateHierarchy(this);
        }

        /// <summary>A copy made by Instantiate is built inactive, then wakes as a whole.</summary>
        internal void ActivateFromClone()
        {
            if (activeInHierarchy) UnityHost.Loop.ActivateHierarchy(this);
        }
        #endregion

        /// <summary>
        /// This matches the whole name only; Unity also reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            UnityHost.Loop.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);

        public void SendMessage(string methodName, object value = null) => UnityHost.Loop.SendMessage(this, methodName, value);

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            if (activeInHierarchy) UnityHost.Loop.DeactivateHierarchy(this);
            foreach (Transform child in transform.Children.ToList()) child.gameObject.DestroyNow();
            foreach (Component c in Components.ToList()) c.DestroyNow();
            transform.SetParent(null, false);
            base.DestroyNow();
            UnityHost.Loop.Objects.Remove(this);
        }
    }
}

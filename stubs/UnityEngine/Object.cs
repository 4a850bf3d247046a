// Stand-in for UnityEngine.Object: names, destruction, Instantiate, Find and Unity's null rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52 }

    public class Object
    {
        internal bool _destroyed;
        internal bool _destroyPending;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        /// <summary>A Component made with new and never added to a GameObject is not alive.</summary>
        internal virtual bool Alive => !_destroyed;

        /// <summary>
        /// Unity gives the name followed by the type name in brackets; this stub gives only the
        /// name, or the bare type name when the name is null.
        /// </summary>
        public override string ToString() => name ?? GetType().Name;

        public static implicit operator bool(Object o) => o is not null && o.Alive;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive;
        public override int GetHashCode() => base.GetHashCode();

        #region Destruction
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>As in Unity, the object goes at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!obj || obj._destroyPending) return;
            if (t > 0f) { UnityHost.Loop.DestroyLater(obj, Time.time + t); return; }
            obj._destroyPending = true;
            UnityHost.Loop.PendingDestroy.Add(obj);
        }

        internal virtual void DestroyNow() { _destroyed = true; }

        /// <summary>At once, as editor code must destroy.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
        }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneHierarchy(source, parent, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopySerializedFields(c, (Component)pair.Value, map);
            copy.ActivateFromClone();
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // Unity adds (Clone) to the root copy's name even when a parent is given. Here only a
            // copy made without a parent gets it, and children never do.
            var go = new GameObject(source.name + (parent == null ? "(Clone)" : ""), inactive: true);
            go.layer = source.layer;
            go.tag = source.tag;
            go._activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.Components)
            {
                if (c is Transform) continue;
                Component clone = go.AddComponentSilently(c.GetType());
                if (c is Behaviour b) ((Behaviour)clone)._enabled = b.enabled;
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
                CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields, with
        /// references into the copied hierarchy pointed at the copies.</summary>
        static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)))
                        && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
                    if (!serialized) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                // Unity copies an event's persistent listeners. Here the copy gets a new, empty
                // event of the same type.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(CopyValue(item, map));
                    return list;
                // Unity gives the copy its own instance of a plain serializable class. Here any
                // other reference is shared with the original.
                default: return value;
            }
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        /// <summary>Components on active objects (and active GameObjects); the array's runtime type is T[].</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in UnityHost.Loop.Objects.ToList())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        #endregion
    }

    public class ScriptableObject : Object
    {
    }
}

// The engine's host loop (Unity's player loop, not a Unity API): steps frames, sends Unity's messages,
// runs coroutines, builds scenes for the host, and tears everything down.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityHost
{
    public static class Loop
    {
        internal const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<UnityEngine.Object> PendingDestroy = new List<UnityEngine.Object>();
        static readonly List<(UnityEngine.Object obj, float time)> _timedDestroy = new List<(UnityEngine.Object, float)>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        static readonly HashSet<Component> _started = new HashSet<Component>();
        static readonly List<Renderer> _undrawn = new List<Renderer>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<string> _log = new List<string>();
        static int _frame;

        /// <summary>What the host builds when a scene of this name loads (the scene's content).</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>Other stand-ins register here the state they must forget on Quit.</summary>
        internal static event Action Resetting;

        internal static bool QuitRequested;
        internal static string BuildingScene;

        /// <summary>Every line that Debug wrote, as "Level: message".</summary>
        public static IReadOnlyList<string> Log => _log;

        internal static void Write(string level, object message)
        {
            _log.Add($"{level}: {message}");
        }

        #region Host
        /// <summary>Opens the first scene of the build, as the player does at start.</summary>
        public static void Open(string scene) => SceneManager.Load(scene, LoadSceneMode.Single);

        /// <summary>One frame: Start, FixedUpdate (one physics step a frame), Update, coroutines, LateUpdate,
        /// the first draw of renderers made active, end of frame, destruction.</summary>
        public static void Step(float deltaTime = FrameTime)
        {
            _frame++;
            Time.unscaledDeltaTime = deltaTime;
            // The step's deltaTime is taken whole and only scaled by timeScale. Unity caps
            // Time.deltaTime at Time.maximumDeltaTime, a third of a second by default. Here
            // Step(1f) at timeScale 1 adds a full second to time and timeSinceLevelLoad, which can
            // make a WaitForSeconds or a timed Destroy fall due in one frame.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (AsyncOperation op in _operations.ToList())
            {
                _operations.Remove(op);
                op.Complete();
            }
            foreach (MonoBehaviour b in Running())
                if (b.isActiveAndEnabled && _started.Add(b)) Send(b, "Start");
            // FixedUpdate runs exactly once per Step, with Time.deltaTime left at the frame's
            // value. Unity instead runs it zero or more times a frame on its fixed timestep, and
            // Time.deltaTime reads as fixedDeltaTime inside it. So a script that counts
            // FixedUpdate calls, or reads deltaTime there, gets other numbers here than in the
            // player.
            foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled && _started.Contains(b)) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled && _started.Contains(b)) Send(b, "Update");
            ResumeCoroutines(c => c.Waiting is not WaitForEndOfFrame);
            foreach (MonoBehaviour b in Running()) if (b.isActiveAndEnabled && _started.Contains(b)) Send(b, "LateUpdate");
            DrawFirst();
            ResumeCoroutines(c => c.Waiting is WaitForEndOfFrame);

            foreach (var due in _timedDestroy.Where(d => d.time <= Time.time).ToList())
            {
                _timedDestroy.Remove(due);
                UnityEngine.Object.Destroy(due.obj);
            }
            DestroyPending();
            if (QuitRequested) Quit();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Step();
        }

        /// <summary>Steps frames until this much scaled (or, when time is stopped, real) time has passed.</summary>
        public static void Seconds(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += Time.timeScale > 0f ? FrameTime * Time.timeScale : FrameTime) Step();
        }

        /// <summary>Steps frames until the condition holds; false if it did not within maxSeconds of real time.</summary>
        public static bool Until(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0f; !condition(); t += FrameTime)
            {
                if (t >= maxSeconds) return false;
                Step();
            }
            return true;
        }

        /// <summary>Quits: OnApplicationQuit, then every object is destroyed and the engine starts clean.</summary>
        public static void Quit()
        {
            QuitRequested = false;
            foreach (MonoBehaviour b in Running(includeDisabled: true)) Send(b, "OnApplicationQuit");
            // An OnDestroy may make an object (a singleton's Instance asked for): it goes too, so no test inherits it.
            for (int round = 0; round < 10 && Objects.Any(go => go && go.transform.parent == null); round++)
                foreach (GameObject go in Objects.ToList()) if (go && go.transform.parent == null) go.DestroyNow();
            Objects.Clear();
            PendingDestroy.Clear();
            _timedDestroy.Clear();
            _coroutines.Clear();
            _operations.Clear();
            _started.Clear();
            _undrawn.Clear();
            _log.Clear();
            SceneBuilders.Clear();
            SceneManager.Reset();
            PlayerPrefs.Forget();
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = 0f;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Resetting?.Invoke();
        }
        #endregion

        #region Messages
        static List<MonoBehaviour> Running(bool includeDisabled = false) =>
            Objects.ToList().Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<MonoBehaviour>().ToList())
                .Where(b => b && b._awoken && (includeDisabled || b.enabled)).ToList();

        /// <summary>Finds a method by name on the type or its bases, whatever its access.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (_methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return _methods[(type, name, parameters)] = found;
        }

        /// <summary>Sends a message as Unity does: an exception is logged and the frame goes on.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// Every component of the object is tried, not only MonoBehaviours. A component with a
        /// one-parameter method of that name gets the value; the others get the parameterless
        /// method if they have one. Unlike Unity's default RequireReceiver option, nothing is
        /// logged when no component answers. The object is also not checked for being active,
        /// whereas Unity sends no message to an inactive object.
        /// </summary>
        internal static void SendMessage(GameObject go, string message, object value)
        {
            foreach (Component c in go.Components.ToList())
            {
                if (FindMethod(c.GetType(), message, 1) != null) Send(c, message, value);
                else Send(c, message);
            }
        }

        /// <summary>Awake, then OnEnable if enabled; Start waits for the next frame. A renderer not yet
        /// drawn waits for the frame's draw.</summary>
        internal static void Activate(Component c)
        {
            if (c is Renderer r && !r._drawn) _undrawn.Add(r);
            if (c is not MonoBehaviour mb) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>As Unity does on a renderer's first draw, its scripts get OnBecameVisible, once, if it
        /// is enabled, active and visible then (UnityHost.RenderingHost.SetVisible sends the later ones).</summary>
        static void DrawFirst()
        {
            foreach (Renderer r in _undrawn.ToList())
                if (r && !r._drawn && r.enabled && r._visible && r.gameObject.activeInHierarchy)
                {
                    r._drawn = true;
                    r.gameObject.SendMessage("OnBecameVisible");
                }
            _undrawn.Clear();
        }

        internal static void ActivateHierarchy(GameObject root) =>
            Visit(root, go => { foreach (Component c in go.Components.ToList()) if (!c._destroyed) Activate(c); });

        internal static void DeactivateHierarchy(GameObject root) =>
            Visit(root, go =>
            {
                foreach (Component c in go.Components.ToList())
                {
                    if (c is not MonoBehaviour mb || !mb._awoken) continue;
                    StopCoroutines(mb);
                    if (mb.enabled) Send(mb, "OnDisable");
                }
            });

        static void Visit(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (Transform child in go.transform.Children.ToList())
                if (child.gameObject.activeSelf) Visit(child.gameObject, action);
        }

        internal static void BuildScene(string name)
        {
            if (!SceneBuilders.TryGetValue(name, out Action build)) return;
            string previous = BuildingScene;
            BuildingScene = name;
            try { build(); }
            finally { BuildingScene = previous; }
        }
        #endregion

        #region Destruction
        internal static void DestroyLater(UnityEngine.Object obj, float time) => _timedDestroy.Add((obj, time));

        static void DestroyPending()
        {
            while (PendingDestroy.Count > 0)
            {
                UnityEngine.Object obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                obj.DestroyNow();
                if (obj is Component c) _started.Remove(c);
            }
        }
        #endregion

        #region Coroutines
        internal static AsyncOperation Schedule(AsyncOperation op)
        {
            _operations.Add(op);
            return op;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Root = routine, MethodName = name };
            co.Stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object key)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == (object)owner && key != null &&
                (c == key || c.Root == key || (key is string s && c.MethodName == s))).ToList())
                Finish(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == (object)owner).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            _coroutines.Remove(co);
        }

        static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (Coroutine co in _coroutines.ToList())
                if (!co.Done && co.LastFrame < _frame && phase(co) && Ready(co)) Advance(co);
        }

        static bool Ready(Coroutine co) => co.Waiting switch
        {
            WaitForSeconds => Time.time >= co.WakeTime,
            WaitUntil w => w.Predicate(),
            WaitWhile w => w.Predicate(),
            Coroutine other => other.Done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            co.LastFrame = _frame;
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Waiting = current;
                if (current is WaitForSeconds w) co.WakeTime = Time.time + w.Seconds;
                bool goesOn = current is WaitUntil or WaitWhile or Coroutine or AsyncOperation && Ready(co);
                if (!goesOn) return;
            }
        }
        #endregion
    }
}

// Stand-in for UnityEngine.SceneManagement: the names of loaded scenes, loading and unloading, and their events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && SceneManager.Loaded.Contains(name);

        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    /// <summary>Scenes are not written: a scene is its name, and its objects are those the host
    /// builds for it (UnityHost.Loop.SceneBuilders) or that are made while it is active.</summary>
    public static class SceneManager
    {
        internal static readonly List<string> Loaded = new List<string>();
        internal static string Active;
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { name = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void Reset()
        {
            Loaded.Clear();
            Active = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        public static Scene GetActiveScene() => new Scene { name = Active };
        public static Scene GetSceneByName(string name) => new Scene { name = name };

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Active = scene.name;
            return true;
        }

        /// <summary>As in Unity, the scene loads on the next frame, not at once.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) =>
            UnityHost.Loop.Schedule(new AsyncOperation { Work = () => Load(name, mode) });

        /// <summary>
        /// Unity refuses to unload the last loaded scene. Here it is removed like any other, and
        /// the active scene becomes null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name) =>
            UnityHost.Loop.Schedule(new AsyncOperation { Work = () => Unload(name) });

        /// <summary>
        /// Unity rejects a scene missing from the build settings. Here any name loads, and its
        /// objects are whatever the host builds for it.
        /// </summary>
        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (string open in Loaded.ToList()) Unload(open);
            Loaded.Add(name);
            if (mode == LoadSceneMode.Single || Active == null)
            {
                Active = name;
                Time.timeSinceLevelLoad = 0f;
            }
            UnityHost.Loop.BuildScene(name);
            sceneLoaded?.Invoke(new Scene { name = name }, mode);
        }

        static void Unload(string name)
        {
            if (!Loaded.Remove(name)) return;
            foreach (GameObject go in UnityHost.Loop.Objects.ToList())
                if (go && go.transform.parent == null && go.scene.name == name) go.DestroyNow();
            if (Active == name) Active = Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene { name = name });
        }
    }
}

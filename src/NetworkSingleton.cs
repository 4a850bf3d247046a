/*
 * Lazily finds or creates one component of type T and caches it in a static field that every
 * caller of Instance shares.
 */
using Unity.Netcode;
using UnityEngine;

public class NetworkSingleton<T> : NetworkBehaviour
    where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance != null) return _instance;
            var instances = FindObjectsOfType(typeof(T)) as T[];
            if (instances.Length != 0) _instance = instances[0];
            if (instances.Length > 1)
                Debug.LogError("There's more than one " + typeof(T).Name + "in the scene.");
            // With none in the scene, a new GameObject named after T, such as "_PlayerManager", is
            // created to hold a fresh T.
            if (_instance == null)
                _instance = new GameObject { name = string.Format("_{0}", typeof(T).Name) }.AddComponent<T>();

            return _instance;
        }
    }
}

/*
 * Base classes for globally reachable components: StaticInstance keeps the latest awakened object
 * in Instance, Singleton keeps only the first and destroys later copies, and PersistentSingleton
 * also survives scene loads.
 */
using UnityEngine;

public abstract class StaticInstance<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Properties
    public static T Instance { get; private set; }
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        // Overwrites any earlier value, so the most recently awakened instance wins.
        Instance = this as T;
    }

    protected virtual void OnApplicationQuit()
    {
        Instance = null;
        Destroy(gameObject);
    }
    #endregion
}

public abstract class Singleton<T> : StaticInstance<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            Destroy(gameObject);
            return;
        }

        base.Awake();
    }
}

public abstract class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }
}

/*
 * Loads and unloads additive scenes either locally or, in an online session, through the Netcode
 * scene manager, raising SceneLoaded or SceneUnloaded with the scene name.
 */
using System;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.SceneManagement;

public class ScenesLoadManager : MonoBehaviour
{
    public static ScenesLoadManager instance;

    private void Awake()
    {
        // A later copy destroys its GameObject; the instance check below keeps the first one
        // registered.
        if (FindObjectsOfType<ScenesLoadManager>().Length > 1)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public event Action<string> SceneUnloaded;
    public event Action<string> SceneLoaded;

    public void UnloadScene(string sceneName)
    {
        // Offline the scene is handled locally; online only the host makes the networked call, and
        // on other peers nothing happens and no event fires. The event is raised right after the
        // async call starts, before the scene has finished unloading.
        if (!PlayerManager.Instance.IsOnline.Value)
        {
            SceneManager.UnloadSceneAsync(sceneName);
            SceneUnloaded?.Invoke(sceneName);
        }
        else if (NetworkManager.Singleton.IsHost)
        {
            NetworkManager.Singleton.SceneManager.UnloadScene(SceneManager.GetSceneByName(sceneName));
            SceneUnloaded?.Invoke(sceneName);
        }
    }

    public void LoadScene(string sceneName)
    {
        if (!PlayerManager.Instance.IsOnline.Value)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            SceneLoaded?.Invoke(sceneName);
        }
        else if (NetworkManager.Singleton.IsHost)
        {
            NetworkManager.Singleton.SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            SceneLoaded?.Invoke(sceneName);
        }
    }
}

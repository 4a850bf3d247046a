using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads and unloads scenes behind a close-and-open transition, with an optional loading screen.
/// The transition drives one float of the transition material: 0 open, 1 closed.
/// </summary>
public class TransitionSystem : StaticInstance<TransitionSystem>
{
    private const string TRANSITION_PROPERTY = "_Transition";
    private const float SCENE_TRANSITION_DURATION = 1f;

    [SerializeField] private Material _transitionMaterial;
    [SerializeField] private GameObject _loadingScreen;

    private Coroutine _transition;

    public AsyncOperation LoadSceneAsync(Scenes scene, LoadSceneMode mode, TransitionType transition, bool loadingScreen)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(scene.ToString(), mode);
        StartTransition(transition, SCENE_TRANSITION_DURATION, true, loadingScreen, operation);
        return operation;
    }

    /// <summary>
    /// Loads a scene known only by name (a time trial); an empty name loads the fallback. The scene
    /// becomes the active one, since time trials key their saves on the active scene's name.
    /// </summary>
    public AsyncOperation LoadSceneByNameAsync(string sceneName, LoadSceneMode mode, TransitionType transition, bool loadingScreen, Scenes fallback)
    {
        if (string.IsNullOrEmpty(sceneName)) sceneName = fallback.ToString();
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, mode);
        operation.completed += _ => SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        StartTransition(transition, SCENE_TRANSITION_DURATION, true, loadingScreen, operation);
        return operation;
    }

    public void LoadScene(Scenes scene, LoadSceneMode mode)
    {
        LoadSceneAsync(scene, mode, TransitionType.None, false);
    }

    public void UnloadScene(Scenes scene)
    {
        UnloadScene(scene.ToString());
    }

    public void UnloadScene(string sceneName)
    {
        if (IsSceneLoaded(sceneName)) SceneManager.UnloadSceneAsync(sceneName);
    }

    public bool IsSceneLoaded(Scenes scene)
    {
        return IsSceneLoaded(scene.ToString());
    }

    public bool IsSceneLoaded(string sceneName)
    {
        return SceneManager.GetSceneByName(sceneName).isLoaded;
    }

    public string GetActiveScene()
    {
        return SceneManager.GetActiveScene().name;
    }

    public void ResetMaterial()
    {
        if (_transitionMaterial != null) _transitionMaterial.SetFloat(TRANSITION_PROPERTY, 0f);
    }

    /// <summary>
    /// Closes and reopens the screen over the duration. A transition for a scene change clears
    /// PlayerManager.DoingTransition when it ends, so that the next one can play.
    /// </summary>
    public void DoTransition(TransitionType transition, float duration, bool sceneChange, bool loadingScreen)
    {
        StartTransition(transition, duration, sceneChange, loadingScreen, null);
    }

    private void StartTransition(TransitionType transition, float duration, bool sceneChange, bool loadingScreen, AsyncOperation operation)
    {
        if (transition == TransitionType.None) return;
        if (_transition != null) StopCoroutine(_transition);
        _transition = StartCoroutine(Transition(duration, sceneChange, loadingScreen && _loadingScreen != null, operation));
    }

    /// <summary>
    /// The screen stays closed, with the loading screen if asked, until the scene has loaded.
    /// </summary>
    private IEnumerator Transition(float duration, bool sceneChange, bool loadingScreen, AsyncOperation operation)
    {
        float half = duration / 2f;
        for (float t = 0f; t < half; t += Time.unscaledDeltaTime)
        {
            SetTransition(t / half);
            yield return null;
        }
        SetTransition(1f);
        if (loadingScreen)
        {
            _loadingScreen.SetActive(true);
            LoadingBar.Instance.Value = 0f;
        }
        if (operation != null) yield return operation;
        if (loadingScreen) LoadingBar.Instance.Value = 1f;
        for (float t = 0f; t < half; t += Time.unscaledDeltaTime)
        {
            SetTransition(1f - t / half);
            yield return null;
        }
        if (loadingScreen) _loadingScreen.SetActive(false);
        ResetMaterial();
        if (sceneChange) PlayerManager.Instance.DoingTransition = false;
        _transition = null;
    }

    private void SetTransition(float value)
    {
        if (_transitionMaterial != null) _transitionMaterial.SetFloat(TRANSITION_PROPERTY, value);
    }
}

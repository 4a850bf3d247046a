/*
 * Loads the main menu through an iris transition, from a UI submit press or a direct LoadMainMenu
 * call, and ignores any submit that arrives after loading starts.
 */
using UnityEngine.SceneManagement;

public class FinalDemoUIController : UnityEngine.MonoBehaviour
{
    private bool _sceneChanged;

    private void Start()
    {
        if (StaticInstance<UIManager>.Instance != null)
            StaticInstance<UIManager>.Instance.UISubmitDown += ChangeScene;
    }

    private void ChangeScene()
    {
        if (!_sceneChanged)
            LoadMainMenu();
    }

    public void LoadMainMenu()
    {
        StaticInstance<TransitionSystem>.Instance.LoadSceneAsync(Scenes.MainMenu, LoadSceneMode.Single, TransitionType.Iris, false);
        // ChangeScene checks this flag, so later submit presses do nothing.
        _sceneChanged = true;
        StaticInstance<UIManager>.Instance.EnableCurrentEventManager(null);
    }
}

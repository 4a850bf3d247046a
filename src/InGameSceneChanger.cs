/*
 * Lets a penguin send a UI state machine event when it interacts within range, and shows an
 * interact icon while Bread or Fred is close. Listening for interaction and the icon check only
 * happen when an icon is assigned. ChangeScene can also be called directly, and it saves first
 * only in the game, bell house or laboratory states.
 */
using UnityEngine;

public class InGameSceneChanger : MonoBehaviour
{
    [SerializeField] private UIStateMachineEvents _eventToLoad;
    [SerializeField] private float _range;
    [SerializeField] private GameObject _interactIcon;
    private void Start()
    {
        if (_interactIcon != null)
            PenguinInputController.OnInteract.AddListener(Interact);
    }
    private void OnDestroy()
    {
        if (_interactIcon != null)
            PenguinInputController.OnInteract.RemoveListener(Interact);
    }
    private void Update()
    {
        if (_interactIcon == null)
            return;
        // Uses straight-line distance with an inclusive limit; either penguin being inside _range
        // is enough to show the icon.
        if ((Bread.Instance.PenguinTransform.position - transform.position).magnitude <= _range || (Fred.Instance.PenguinTransform.position - transform.position).magnitude <= _range)
            _interactIcon.SetActive(true);
        else
            _interactIcon.SetActive(false);
    }
    private void Interact(int penguinID, Transform penguinTransform)
    {
        // Only the penguin that pressed interact is measured, so the other penguin being near does
        // not count.
        if ((penguinTransform.position - transform.position).magnitude <= _range)
            ChangeScene();
    }
    public void ChangeScene()
    {
        if (StaticInstance<GameManager>.Instance.CurrentState == GameStates.Game ||
            StaticInstance<GameManager>.Instance.CurrentState == GameStates.BellHouse ||
            StaticInstance<GameManager>.Instance.CurrentState == GameStates.Laboratory)
        {
            SaveSystem.SaveGame();
        }
        StaticInstance<GameManager>.Instance.SendEvent(_eventToLoad);
    }
}

/*
 * Once something on layer 9 enters the trigger, it freezes both players' input, saves the game and
 * sends the configured UI event.
 */
using UnityEngine;

public class ChangeSceneTrigger : MonoBehaviour
{
    [SerializeField] UIStateMachineEvents _eventToLoad;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer != 9)
            return;

        Bread.Instance.DisableInput();
        Fred.Instance.DisableInput();

        SaveSystem.SaveGame();
        GameManager.Instance.SendEvent(_eventToLoad);
    }
}

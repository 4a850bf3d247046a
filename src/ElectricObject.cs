/*
 * Base for powered level objects: subclasses override TurnOn, TurnOff and the pause hooks, and
 * listeners subscribe to the three movement events. Start and Reset switch the object on when
 * _workOnAwake is set. Start also registers the pause handlers, and disabling hands back any
 * penguin parented under the first child.
 */
using UnityEngine;
using UnityEngine.Events;
using Extentions;

public class ElectricObject : MonoBehaviour
{
    public UnityEvent ElectricObjectFinishedMovement = new UnityEvent();
    public UnityEvent ElectricObjectStartedMovement = new UnityEvent();
    public UnityEvent ElectricObjectIsMoving = new UnityEvent();
    [SerializeField] protected bool _workOnAwake;
    protected bool _hasElectricity;

    #region Utility

    public virtual void Start()
    {
        if (_workOnAwake)
        {
            TurnOn();
        }
        Pause.Instance.onGamePaused.AddListener(GamePaused);
        Pause.Instance.onGameResumed.AddListener(GameResumed);
    }

    protected virtual void GameResumed()
    {
    }

    protected virtual void GamePaused()
    {
    }

    public virtual void TurnOn()
    {
    }

    public virtual void TurnOff()
    {
    }


    public virtual void Reset()
    {
        _hasElectricity = false;
        if (_workOnAwake)
        {
            TurnOn();
        }
    }

    protected virtual void OnEnable()
    {
        // Each enable goes through the virtual Reset, so a subclass's Reset also runs on re-enable
        // and clears _hasElectricity.
        Reset();
    }

    protected virtual void OnDisable()
    {
        // A penguin riding the object is a child of its first child; ResetParent detaches it.
        // GetChild(0) requires the object to have at least one child.
        if (Bread.Instance != null && Bread.Instance.Penguin.transform.parent == transform.GetChild(0))
        {
            Bread.Instance.Penguin.ResetParent();
        }
        if (Fred.Instance != null && Fred.Instance.Penguin.transform.parent == transform.GetChild(0))
        {
            Fred.Instance.Penguin.ResetParent();
        }
    }

    #endregion
}

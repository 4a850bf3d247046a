using UnityEngine;

/// <summary>
/// One state of a penguin's movement state machine. Each penguin has its own action assets: its
/// PenguinActionsController initializes each of them once, before any Enter, and cleans them when
/// it is destroyed.
/// </summary>
public class PenguinAction : ScriptableObject
{
    [SerializeField] private PenguinActions _type;

    protected PenguinActionsController Controller;
    protected Transform _controllerTransform;
    protected bool _grounded;

    public PenguinActions Type => _type;

    public void Initialize(PenguinActionsController controller)
    {
        Controller = controller;
        _controllerTransform = controller.transform;
        Initialize();
    }

    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Plays the animator state named after the action.
    /// </summary>
    public virtual void Enter()
    {
        Controller.SetAnimation(_type.ToString());
    }

    public virtual void LogicUpdate()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Clean()
    {
    }
}

using UnityEngine;

/// <summary>
/// The penguin stands still and hauls the rope in, shortening its joint to the companion down to
/// a minimum length. Idle and Anchor restore the length when they are entered.
/// </summary>
[CreateAssetMenu(fileName = "PenguinPullRope", menuName = "Actions/PullRope", order = 1)]
public class PullingRopeAction : PenguinAction
{
    [SerializeField] private float _pullSpeed = 2f;
    [SerializeField] private float _minDistance = 1f;

    private bool _pulling;

    public override void Enter()
    {
        base.Enter();
        _pulling = true;
        SetMobility(false);
    }

    public override void LogicUpdate()
    {
        base.LogicUpdate();
        if (!_pulling || (Controller.IsOnline && !Controller.IsOwner))
            return;

        float distance = Mathf.Max(_minDistance, Controller.DistanceJoint2D.distance - _pullSpeed * Time.deltaTime);
        if (Controller.IsOnline)
            Controller.ChangeDistanceJointServerRpc(distance);
        else
            Controller.DistanceJoint2D.distance = distance;
    }

    /// <summary>
    /// Does nothing when Enter did not run (PullingRopeJeffAction can leave at once).
    /// </summary>
    public override void Exit()
    {
        base.Exit();
        if (!_pulling)
            return;
        _pulling = false;
        SetMobility(true);
    }

    private void SetMobility(bool mobile)
    {
        if (!Controller.IsOnline)
            Controller.SetPlayerMobility(mobile, false);
        else if (Controller.IsOwner)
            Controller.NetworkSetPlayerMobilityServerRPC(mobile, false);
    }
}

/*
 * Anchors the penguin in place while this action runs. Initialize stores the distance joint's
 * length, and Enter writes that length back unless the companion is in PullRope. Enter then snaps
 * the body down onto ground found by short raycasts, locks movement and records whether the
 * penguin started on ice. LogicUpdate locks movement again after the penguin leaves ice. Exit
 * unlocks movement. Offline the controller is changed directly; online only the owner acts,
 * through server RPCs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinAnchor", menuName = "Actions/Anchor", order = 1)]
public class AnchorAction : PenguinAction
{
    /// <summary>
    /// Set once in Enter. LogicUpdate re-locks movement only when this is true.
    /// </summary>
    protected bool _prevOnIce;

    protected float _originalDst;


     public override void Initialize()
    {
        base.Initialize();
        // Read once here, so each Enter restores this length rather than whatever the joint was
        // last set to.
        _originalDst = Controller.DistanceJoint2D.distance;
    }
    public override void Enter()
    {
        base.Enter();

        // Restore the original DistanceJoint2D distance
        if (!Controller.IsOnline && Controller.Companion.CurrentState.Type != PenguinActions.PullRope)
        {
            // While the companion is in PullRope, the joint length is left unchanged in both the
            // offline and online branches.
            Controller.DistanceJoint2D.distance = _originalDst;
        }
        else if (Controller.IsOnline && Controller.IsOwner)
        {
            // We use fixed angle since this an online action and we need to sync across clients
            Controller.UpdateClientSpriteRotationServerRpc(Quaternion.identity);

            if (Controller.Companion.CurrentState.Type != PenguinActions.PullRope)
            {
                Controller.ChangeDistanceJointServerRpc(_originalDst);
            }
        }

        // Attempt to snap to ground
        RaycastHit2D hit = Physics2D.Raycast(_controllerTransform.position, Vector2.down, 1f, Controller.GroundLayer);
        // A 1-unit ray from the centre. On a hit only y changes, to the hit point plus a fixed
        // offset, and x is kept.
        if (hit)
        {
            _controllerTransform.position = new Vector2(_controllerTransform.position.x, hit.point.y + 0.576237f);
        }
        else
        {
            // Find left and right positions
            BoxCollider2D collider = Controller.BoxCollider2D;
            // These are the collider's bottom corners in local space. For example, size (1,1) with
            // offset (0.2,0) gives left (-0.3,-0.5) and right (0.7,-0.5).
            Vector2 leftPos = new Vector2(-(collider.size.x/2f - collider.offset.x), -(collider.size.y/2f - collider.offset.y));
            Vector2 rightPos = new Vector2(collider.size.x/2f + collider.offset.x, -(collider.size.y/2f - collider.offset.y));
            // TransformPoint applies the transform's position, rotation and scale, so the corner
            // rays start at the world-space corners.
            leftPos = _controllerTransform.TransformPoint(leftPos);
            rightPos = _controllerTransform.TransformPoint(rightPos);

            // First try the left
            RaycastHit2D hitL = Physics2D.Raycast(leftPos, Vector2.down, 1f, Controller.GroundLayer);
            RaycastHit2D hitR = Physics2D.Raycast(rightPos, Vector2.down, 1f, Controller.GroundLayer);
            // The left corner wins when both rays hit. If neither hits, the position is left
            // unchanged.
            if (hitL)
            {
                _controllerTransform.position = new Vector2(_controllerTransform.position.x, hitL.point.y + 0.576237f);
            } else if (hitR)
            {
                _controllerTransform.position = new Vector2(_controllerTransform.position.x, hitR.point.y + 0.576237f);
            }

        }

        // We want to prevent movement input
        // Mobility disabled only for this action, no rb gravity change, don't set jump to false
        if (!Controller.IsOnline)
        {
            Controller.SetPlayerMobility(false, false);
        } else if (Controller.IsOwner)
        {
            Controller.NetworkSetPlayerMobilityServerRPC(false, false);
        }

        // If we start off on ice we want to continue movement
        _prevOnIce = Controller.Flags.HasFlag(PenguinFlags.OnIce);
    }

    public override void LogicUpdate()
    {
        base.LogicUpdate();

        // Runs every update, so the lock is reapplied each frame while the penguin is off ice,
        // grounded and has a non-static body.
        if (_prevOnIce)
        {
            if (!Controller.Flags.HasFlag(PenguinFlags.OnIce)
                && Controller.Rb.bodyType != RigidbodyType2D.Static
                && Controller.IsGrounded)
            {
                if (!Controller.IsOnline)
                {
                    Controller.SetPlayerMobility(false, false);
                }
                else if (Controller.IsOwner)
                {
                    Controller.NetworkSetPlayerMobilityServerRPC(false, false);
                }

            }
        }
    }

    public override void Exit()
    {
        base.Exit();

        // Re-enable mobility
        if (!Controller.IsOnline)
        {
            // This uses the same branching as Enter: a local call offline, and an RPC from the
            // owner only when online.
            Controller.SetPlayerMobility(true, false);
        }
        else if (Controller.IsOwner)
        {
            Controller.NetworkSetPlayerMobilityServerRPC(true, false);
        }
    }
}

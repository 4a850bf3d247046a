/*
 * Rope-pulling variant: if the companion is grounded, Enter only sends "UnPullRope". Otherwise it
 * enters normally and sets the companion's ClimbRope flag, which Exit clears in both cases.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinPullRope", menuName = "Actions/PullRopeJeff", order = 1)]
public class PullingRopeJeffAction : PullingRopeAction
{
    public override void Enter()
    {
        if (Controller.Companion.IsGrounded)
        {
            Controller.SendPlayerMakerEvent("UnPullRope");
        }
        else
        {
            base.Enter();
            Controller.Companion.SetAnimationBool("ClimbRope", true);
        }
    }

    public override void Exit()
    {
        base.Exit();
        Controller.Companion.SetAnimationBool("ClimbRope", false);
    }
}

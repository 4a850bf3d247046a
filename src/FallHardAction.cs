/*
 * Handles a hard fall. Enter enables mobility. Each update sends "LandHard" once grounded, and
 * ties JumpEnabled to the assist manager's InfiniteJumps setting.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinFallHard", menuName = "Actions/FallHard", order = 1)]
public class FallHardAction : PenguinAction {

    public override void Enter()
    {
        base.Enter();

        Controller.SetPlayerMobility(true, false);
    }

    public override void LogicUpdate()
    {
        if (Controller.IsGrounded)
            Controller.SendPlayerMakerEvent("LandHard");

        // Update jump if we have assist flag on
        if (StaticInstance<AssistModeManager>.Instance.InfiniteJumps)
            // Reset jump
            Controller.JumpEnabled = true;
        else
            Controller.JumpEnabled = false;
    }
}

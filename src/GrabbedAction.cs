/*
 * Freezes the penguin while it is grabbed and restores it afterwards. Enter turns off mobility,
 * directly when offline or through a server RPC from the owning client when online, and sets the
 * companion's WalkState and IdleState to 4. LogicUpdate keeps those values in place, and Exit
 * turns mobility back on, resets scale to one and sets both states to 0.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "Grabbed", menuName = "Actions/Grabbed", order = 1)]
public class GrabbedAction : PenguinAction
{
    private float _prevSpeed;
    
    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Enter()
    {
        base.Enter();
        if(!Controller.IsOnline)
        {
            Controller.SetPlayerMobility(false,false);
            
        }
        else
        {
            // Online, only the owning client sends the RPC, so a non-owner's Enter changes only
            // the animations.
            if(Controller.IsOwner)
                Controller.NetworkSetPlayerMobilityServerRPC(false,false);
        }
            Controller.Companion.SetAnimationInt("WalkState",4);
            Controller.Companion.SetAnimationInt("IdleState",4);
    }

    public override void LogicUpdate()
    {
        // Rewriting both parameters every update overwrites any other change made to them while
        // the grab lasts.
        Controller.Companion.SetAnimationInt("IdleState",4);
        Controller.Companion.SetAnimationInt("WalkState",4);
        base.LogicUpdate();
    }

    public override void Exit()
    {
        base.Exit();
        if (!Controller.IsOnline)
        {
            Controller.SetPlayerMobility(true, false);
            _controllerTransform.localScale = Vector3.one;
        }
        else
        {
            if(Controller.IsOwner)
            {
                Controller.NetworkSetPlayerMobilityServerRPC(true,false);
                // Online, the scale reset goes through a server RPC instead of the local transform
                // write used offline.
                Controller.UpdateClientScaleServerRpc(Vector3.one);
            }
        }
        Controller.Companion.SetAnimationInt("WalkState",0);
        Controller.Companion.SetAnimationInt("IdleState",0);
    }
}

/// <summary>
/// The states of a penguin's movement state machine; PenguinAction.Type names each action asset.
/// </summary>
public enum PenguinActions
{
    Idle,
    Walk,
    Jump,
    Fall,
    LandHard,
    Anchor,
    PullRope,
    Grabbed
}

/// Named states of the DrawnObject state machine that gameplay code tests against DrawnObject.State:
/// Idle is the resting state on the board (not swooping, reserved or matching).
public static class StateMachineStateID
{
    public const MatchStateID Idle = MatchStateID.InLevel;
}

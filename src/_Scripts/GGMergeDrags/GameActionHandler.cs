using BrataRen.MergeDragons.Goals;

/// Broadcasts the player's game actions (create, activate, drop a dragon on, ...) to the goal and event systems.
public static class GameActionHandler
{
    public delegate void GameActionDelegate( GameActionTypeID actionType, DrawnObject target, int actionCount );

    public static event GameActionDelegate OnAction;

    public static void RegisterAction( GameActionTypeID actionType, DrawnObject target, int actionCount = 1 )
    {
        if( OnAction != null )
        {
            OnAction( actionType, target, actionCount );
        }
    }
}

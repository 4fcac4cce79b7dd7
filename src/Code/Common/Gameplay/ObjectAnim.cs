using UnityEngine;

/// The small feedback animations of board objects and icons (appear, spawn, tap jitter, a cell appearing).
public static class ObjectAnim
{
    public static void PlayNewObjectAppear( DrawnObject obj, bool fromNothing )
    {
        if( obj == null ) return;
        ObjectAnimPlayer.Play( obj.LocalPositionAnimTarget, fromNothing ? 0.1f : 0.6f, 0f, 0.35f );
    }

    public static void PlayNewUIIconObjectAppear( GameObject iconRoot )
    {
        if( iconRoot == null ) return;
        ObjectAnimPlayer.Play( iconRoot, 0.2f, 0f, 0.3f );
    }

    /// The spawner bounces when it lets something out.
    public static void PlaySpawnedSomething( DrawnObject spawner )
    {
        if( spawner == null ) return;
        ObjectAnimPlayer.Play( spawner.LocalPositionAnimTarget, 1.2f, 0f, 0.25f );
    }

    public static void PlayTapBehaviorJitter( DrawnObject obj )
    {
        if( obj == null ) return;
        ObjectAnimPlayer.Play( obj.LocalPositionAnimTarget, 1f, 0.08f, 0.3f );
    }

    /// A cell uncovered by fog grows in.
    public static void PlayCellAppears( int xIndex, int yIndex )
    {
        Cell cell = Board.Instance != null ? Board.Instance.GetCell( xIndex, yIndex, false, false ) : null;
        if( cell == null ) return;
        ObjectAnimPlayer.Play( cell.gameObject, 0.2f, 0f, 0.4f );
    }
}

using System.Collections.Generic;

/// The objects under construction on the board, for dragons looking for build work.
public static class Buildings
{
    public static IEnumerable<DrawnObject> UnfinishedBuildings
    {
        get
        {
            foreach( DrawnObject obj in DrawnObject.GetAllDrawnObjects() )
            {
                if( !obj.IsIcon && obj.Build_IsAvailable() )
                {
                    yield return obj;
                }
            }
        }
    }

    public static bool BuildingAvailableForWork()
    {
        foreach( DrawnObject obj in UnfinishedBuildings )
        {
            return true;
        }
        return false;
    }

    /// Reserves the nearest unfinished building for the builder and sends it there.
    public static bool TryReserveABuildTarget( Monster builder, AutonomyLevelID autonomyLevel )
    {
        DrawnObject nearest = null;
        float nearestDistance = float.MaxValue;
        foreach( DrawnObject obj in UnfinishedBuildings )
        {
            float distance = ( obj.Position2D - builder.Position2D ).sqrMagnitude;
            if( distance < nearestDistance )
            {
                nearestDistance = distance;
                nearest = obj;
            }
        }
        if( nearest == null || !nearest.TryReserveForBuild( builder ) )
        {
            return false;
        }
        builder.InitiateBuildOnReservedObject( nearest, autonomyLevel );
        return true;
    }
}

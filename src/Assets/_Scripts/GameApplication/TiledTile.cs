using System.Collections.Generic;
using UnityEngine;

/// One tile of a Tiled tileset as placed on a layer of a level map: the prefab it places and its properties
/// (dead level of the Death layer, fog group of the Fog layer, filler cells of multi-cell objects, camera start).
public class TiledTile
{
    /// Global tile id in the current level (tileset first gid + local id).
    public int ID;
    public int LocalID;
    public string PrefabName;
    public bool IsFiller;
    public bool IsStartingCameraLocation;
    public int DeadLevelValue;
    public FogGroupID FogGroup = FogGroupID.NONE;
    public Dictionary<string, string> Properties = new Dictionary<string, string>();

    public TiledTile( int localID, string prefabName, Dictionary<string, string> properties )
    {
        LocalID = localID;
        ID = localID;
        PrefabName = prefabName;
        Properties = properties ?? new Dictionary<string, string>();

        string value;
        if( Properties.TryGetValue( "Prefab", out value ) && !string.IsNullOrEmpty( value ) )
        {
            PrefabName = value;
        }
        IsFiller = Properties.ContainsKey( "IsFiller" );
        IsStartingCameraLocation = Properties.ContainsKey( "IsStartingCameraLocation" ) || Properties.ContainsKey( "StartCamera" );
        if( Properties.TryGetValue( "DeadLevel", out value ) )
        {
            int.TryParse( value, out DeadLevelValue );
        }
        if( Properties.TryGetValue( "FogGroup", out value ) && System.Enum.IsDefined( typeof( FogGroupID ), value ) )
        {
            FogGroup = (FogGroupID)System.Enum.Parse( typeof( FogGroupID ), value );
        }
    }
}

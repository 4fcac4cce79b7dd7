using System.Collections.Generic;
using UnityEngine;

/// Loads the Tiled tilesets once and maps the global tile ids of the current level map to their tiles.
public class TilesetManager
{
    public const string k_tilesetResourceFolder = "Tilesets/";

    private static TilesetManager s_instance;
    public static TilesetManager Instance { get { return s_instance ?? ( s_instance = new TilesetManager() ); } }

    private readonly Dictionary<string, TiledTileset> m_tilesets = new Dictionary<string, TiledTileset>();
    private readonly Dictionary<int, TiledTile> m_tilesByGID = new Dictionary<int, TiledTile>();

    public TiledTileset GetTileset( string name )
    {
        TiledTileset tileset;
        if( !m_tilesets.TryGetValue( name, out tileset ) )
        {
            tileset = new TiledTileset( name, new LoadedXmlData( k_tilesetResourceFolder + name ) );
            m_tilesets[name] = tileset;
        }
        return tileset;
    }

    /// After this the tiles' IDs (and this manager's indexer) are the global ids of the current level.
    public void CalibrateGIDsForCurrentLevel( UberDictionary<TiledTileset, int> tilesetFirstGIDs )
    {
        m_tilesByGID.Clear();
        foreach( TiledTileset tileset in tilesetFirstGIDs.Keys )
        {
            int firstGID = tilesetFirstGIDs[tileset];
            foreach( TiledTile tile in tileset.Tiles.Values )
            {
                tile.ID = firstGID + tile.LocalID;
                m_tilesByGID[tile.ID] = tile;
            }
        }
    }

    public TiledTile this[int gid]
    {
        get
        {
            TiledTile tile;
            m_tilesByGID.TryGetValue( gid, out tile );
            return tile;
        }
    }
}

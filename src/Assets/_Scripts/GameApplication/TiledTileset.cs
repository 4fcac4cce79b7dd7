using System.Collections.Generic;
using UnityEngine;

/// A Tiled tileset (.tsx read as an XML resource under Tilesets/): its tiles by local id.
public class TiledTileset
{
    public string Name;
    public Dictionary<int, TiledTile> Tiles = new Dictionary<int, TiledTile>();

    public TiledTileset( string name, LoadedXmlData xmlData )
    {
        Name = name;
        if( xmlData == null || xmlData.HadLoadError || !xmlData.Data.DataItems.ContainsKey( "tileset" ) )
        {
            return;
        }
        XmlDataItem tileset = xmlData.Data.DataItems["tileset"][0];
        if( !tileset.DataItems.ContainsKey( "tile" ) )
        {
            return;
        }
        foreach( XmlDataItem tileXml in tileset.DataItems["tile"] )
        {
            int localID = int.Parse( tileXml.Attributes["id"] );
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if( tileXml.DataItems.ContainsKey( "properties" ) )
            {
                foreach( XmlDataItem props in tileXml.DataItems["properties"] )
                {
                    if( !props.DataItems.ContainsKey( "property" ) ) continue;
                    foreach( XmlDataItem prop in props.DataItems["property"] )
                    {
                        string value;
                        prop.Attributes.TryGetValue( "value", out value );
                        properties[prop.Attributes["name"]] = value ?? string.Empty;
                    }
                }
            }
            string prefabName = null;
            if( tileXml.DataItems.ContainsKey( "image" ) )
            {
                prefabName = Globals.StripPathAndFileExtension( tileXml.DataItems["image"][0].Attributes["source"] );
            }
            Tiles[localID] = new TiledTile( localID, prefabName, properties );
        }
    }
}

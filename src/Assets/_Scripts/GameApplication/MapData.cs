using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Map data loaded from a Tiled xml map. Each layer's name is the key to a grid of the tiled data.
/// 
/// The xml structure (from Tiled).
/// 
/// map: The map element.
///     tileset: Each tileset used by the map, with its firstgid and source.
///     layer: Each map layer.
///         name: the name of the layer is the key to a map where the value is a grid of the tiled data.
/// </summary>
public class MapData
{
    /// <summary>
    /// Each layer ID maps to the same array object as its named field below, because InitArray
    /// registers that array, so a write through Ground is also visible through
    /// Layers[MapTileLayerID.Ground].
    /// </summary>
    public UberDictionary<MapTileLayerID, TiledTile[][]> Layers = new UberDictionary<MapTileLayerID, TiledTile[][]>("Layers", "MapData.cs");

    /// <summary>
    /// A gid of 0 means an empty cell, so that cell is left null.
    /// </summary>
    private const int k_NO_TILE = 0;

    /// <summary>
    /// Width and height are set by the first layer parsed, and every later layer and additive map
    /// is checked against them.
    /// </summary>
    public int m_widthInCells;
    public int m_heightInCells;

    /// <summary>
    /// Only the first layer parsed allocates the arrays. Any later layer only has its size checked.
    /// </summary>
    private bool m_arraysInitialized = false;

    #region Layer Arrays

    public TiledTile[][] Fog;
    public TiledTile[][] Entities;
    public TiledTile[][] Death;
    public TiledTile[][] Ground;
    public TiledTile[][] Keyholes;

    #endregion

    /// <summary>
    /// Constructor to load map data from an xml file.
    /// </summary>
    /// <param name="xmlData">Data from and XML file</param>
    /// <param name="additiveMapResourceNames">Additive map data will be merged with <paramref name="xmlData"/>.</param>
    public MapData(LoadedXmlData xmlData, List<string> additiveMapResourceNames = null)
    {
        // The base map must be parsed first so the arrays and dimensions exist before additive
        // maps are checked and merged into them.
        ParseXmlLevelData(xmlData);
        TryMergeAdditiveMapData(additiveMapResourceNames);
    }

    /// <summary>
    /// All layers are indexed [x][y], with x in [0, width) and y in [0, height). Cells stay null
    /// until a tile is loaded.
    /// </summary>
    private void InitArrays(int tilesWide, int tilesTall)
    {
        m_widthInCells = tilesWide;
        m_heightInCells = tilesTall;

        Fog = new TiledTile[tilesWide][];
        Entities = new TiledTile[tilesWide][];
        Death = new TiledTile[tilesWide][];
        Ground = new TiledTile[tilesWide][];
        Keyholes = new TiledTile[tilesWide][];

        InitArray(Fog, MapTileLayerID.Fog);
        InitArray(Entities, MapTileLayerID.Entities);
        InitArray(Death, MapTileLayerID.Death);
        InitArray(Ground, MapTileLayerID.Ground);
        InitArray(Keyholes, MapTileLayerID.Keys);

        m_arraysInitialized = true;
    }

    private void VerifyDimensionsAndArrays(int tilesWide, int tilesTall)
    {
        if (m_arraysInitialized == false)
        {
            InitArrays(tilesWide, tilesTall);
            return;
        }

        // A mismatch is reported, but parsing goes on. The arrays keep the size of the first
        // layer.
        if (tilesWide != m_widthInCells
            || tilesTall != m_heightInCells)
        {
            GuiManager.ErrorMessage("Found a layer size mismatch. We expect that all layers cover the entire map. Mismatch sizes: ("
                + tilesWide + ", " + tilesTall + ") != ("
                + m_widthInCells + ", " + m_heightInCells + ")");
        }
    }

    private void InitArray(TiledTile[][] tileArray, MapTileLayerID layerID)
    {
        for (int x = 0; x < m_widthInCells; x++)
        {
            tileArray[x] = new TiledTile[m_heightInCells];
        }
        Layers.Add(layerID, tileArray);
    }

    private void ParseXmlLevelData(LoadedXmlData xmlData)
    {
        // Only the first map element is read.
        XmlDataItem mapFromXml = xmlData.Data.DataItems["map"][0];

        List<XmlDataItem> tilesetsFromXml = mapFromXml.DataItems["tileset"];
        List<XmlDataItem> layersFromXml = mapFromXml.DataItems["layer"];
        // Store for each tileset the firstgid
        var tilesetWithFirstGIDs = new UberDictionary<TiledTileset, int>("tilesetToFirstGIDMap", "ParseXmlLevelData.cs");
        foreach (var tilesetXmlItem in tilesetsFromXml)
        {
            var gidStart = tilesetXmlItem.AttributeInt32("firstgid");
            // @NOTE: It's important to do FileName only or the Tileset sprite lookup won't find its match
            string tilesetName = Globals.StripPathAndFileExtension(tilesetXmlItem.Attributes["source"]);
            // The tileset is looked up by bare file name, so two sources with the same file name
            // resolve to one tileset.
            TiledTileset tileset = TilesetManager.Instance.GetTileset(tilesetName);

            // Store for use on ALL entities in the new level. IMPORTANT!
            tilesetWithFirstGIDs.Add(tileset, gidStart);
        }

        // After this line Tile TypedIDs will be correct for this map.
        TilesetManager.Instance.CalibrateGIDsForCurrentLevel(tilesetWithFirstGIDs);

        // Each layer name must match a MapTileLayerID name.
        foreach (XmlDataItem mapLayer in layersFromXml)
        {
            MapTileLayerID layerID = Globals.GetEnumValue<MapTileLayerID>(mapLayer.Attributes["name"]);
            ParseXmlMapLayer(mapLayer, layerID);
        }
    }

    private void ParseXmlMapLayer(XmlDataItem mapLayer, MapTileLayerID layerID)
    {
        int tilesWide = System.Convert.ToInt32(mapLayer.Attributes["width"]);
        int tilesTall = System.Convert.ToInt32(mapLayer.Attributes["height"]);

        VerifyDimensionsAndArrays(tilesWide, tilesTall);

        // A layer with no data or tile elements still sizes the arrays, but all its cells stay
        // null.
        if (mapLayer.DataItems.ContainsKey("data")
           && mapLayer.DataItems["data"][0].DataItems.ContainsKey("tile"))
        {
            List<XmlDataItem> gridData = mapLayer.DataItems["data"][0].DataItems["tile"];

            XML_LoadCells(layerID, tilesWide, tilesTall, gridData);
        }
    }

    /// <summary>
    /// Tiles arrive in row-major order, top row first, and y is flipped so the top row lands at y =
    /// height - 1. For example, at 8 wide and 4 tall, the 9th tile goes to (0, 2).
    /// </summary>
    public void XML_LoadCells(MapTileLayerID layerID, int tilesWide, int tilesTall, List<XmlDataItem> gridData)
    {
        int cellTypeIndex;
        int cellIndex = 0;

        // Create the row offset used to convert from cellIndex to x and y
        int remainingRows = (tilesTall - 1); // We start y row bottom up

        int cellCoordX;
        int cellCoordY = 0;
        int colCount = 0;

        foreach (XmlDataItem cell in gridData)
        {
            //Column 0, Row 0, data 1 ... is what we have
            //We need Column 0, Row 1, data 9 ... 
            cellTypeIndex = System.Convert.ToInt32(cell.Attributes["gid"]);
            cellCoordX = cellIndex;
            cellCoordY = remainingRows;
            XML_LoadCell(cellTypeIndex, cellCoordX, cellCoordY, layerID);

            cellIndex += 1;
            colCount += 1;

            // colCount counts every cell, so the modulo is 0 exactly at the end of each row.
            if ((colCount % tilesWide) == 0)
            { // float down to next row
                cellIndex = 0;
                remainingRows -= 1;
            }
        }
    }

    private void XML_LoadCell(int tileGID, int xCellIndex, int yCellIndex, MapTileLayerID layerID)
    {
        // Tile lookups below rely on CalibrateGIDsForCurrentLevel having run for this map's
        // tilesets.
        if (tileGID == k_NO_TILE) { return; }

        TiledTile tile = TilesetManager.Instance[tileGID];
        if (tile == null)
        {
            GuiManager.ErrorMessage("Trying to access tile ID [" + tileGID + "] that doesn't exist. For map layer: " + layerID + " at cell [" + xCellIndex + ", " + yCellIndex + "]"
                + "\nIs there a multi-tile object that doesn't have its additional cells set to IsFiller? They need an IsFiller property (mark 'x' in value)."
                + "\nOr maybe you deleted a tile from a tileset that this map is still trying to use.");
            return;
        }

        // Filler tiles are the extra cells of a multi-tile object. They are not stored, so their
        // cells stay null and only the object's own tile is placed.
        if (tile.IsFiller == false)
        {
            switch (layerID)
            {
                case MapTileLayerID.Ground:
                    Ground[xCellIndex][yCellIndex] = tile;
                    break;
                case MapTileLayerID.Death:
                    Death[xCellIndex][yCellIndex] = tile;
                    break;
                case MapTileLayerID.Entities:
                    Entities[xCellIndex][yCellIndex] = tile;
                    break;
                case MapTileLayerID.Fog:
                    Fog[xCellIndex][yCellIndex] = tile;
                    break;
                case MapTileLayerID.Keys:
                    Keyholes[xCellIndex][yCellIndex] = tile;
                    break;
                default:
                    GuiManager.ErrorMessage("Trying to load a Map Layer in MapData.cs that has no code to handle it: " + layerID);
                    break;
            }
        }
    }

    /// <summary>
    /// Will try to merge each named file's map data into this.
    /// </summary>
    /// <param name="additiveMapResourceNames"></param>
    private void TryMergeAdditiveMapData(List<string> additiveMapResourceNames)
    {
        // A null list means there is nothing to merge.
        if (additiveMapResourceNames == null) { return; }

        foreach (var additiveLevelName in additiveMapResourceNames)
        {
            TryMergeAdditiveMapData(additiveLevelName);
        }
    }

    /// <summary>
    /// Will try to merge the file's map data into this.
    /// </summary>
    /// <param name="additiveMapResourceName"></param>
    private void TryMergeAdditiveMapData(string additiveMapResourceName)
    {
        if (additiveMapResourceName == string.Empty) { return; }

        var xmlData = new LoadedXmlData(additiveMapResourceName);
        if (xmlData.HadLoadError) { return; }

        // @NOTE: Since We only support additive Layer, don't worry.
        MapData additiveMapData = new MapData(xmlData);
        AdditiveMergeFrom(additiveMapData, additiveMapResourceName);
    }

    /// <summary>
    /// Only cells that are empty in this map are filled. When both maps have a tile, this map's
    /// tile is kept and the conflict is reported. Tiles are shared by reference.
    /// </summary>
    private void AdditiveMergeFrom(MapData add, string additiveFileResource)
    {
        if (m_widthInCells != add.m_widthInCells || m_heightInCells != add.m_heightInCells)
        {
            GuiManager.ErrorMessage("Error loading additive map file "
                + additiveFileResource + ". Dimensions of + (" + add.m_widthInCells + ", " + add.m_heightInCells + ") do not match base map file dimensions of + ("
                + m_widthInCells + ", " + m_heightInCells + ")");
        }

        // Both maps build the same layer set in InitArrays, so every key here is also in this
        // map's Layers.
        foreach (var layerID in add.Layers.Keys)
        {
            var toLayer = Layers[layerID];
            var fromLayer = add.Layers[layerID];
            TiledTile toTile = null;
            TiledTile fromTile = null;

            for (int x = 0; x < m_widthInCells; x++)
            {
                for (int y = 0; y < m_heightInCells; y++)
                {
                    toTile = toLayer[x][y];
                    fromTile = fromLayer[x][y];
                    if (fromTile == null)
                    {
                        continue;
                    }
                    if (toTile != null)
                    {
                        GuiManager.ErrorMessage("Additive map " + additiveFileResource + " has a tile that conflicts with a tile in the destination on the " +
                            layerID + " layer at location (" + x + ", " + y + ")");
                        continue;
                    }

                    toLayer[x][y] = fromTile;
                }
            }
        }
    }
}

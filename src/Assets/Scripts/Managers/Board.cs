/*
 * Builds and owns the grid of Cell objects for one level and answers spatial queries about it.
 * LoadNewBoard reads a MapData layer by layer: ground creates cells, death adds death components,
 * and entities create objects. It consults the FogMap so fogged positions are skipped, and the
 * saved-cell survey so saved state is applied instead of the map's originals. FinishBoardCreation
 * then links neighbours, finds the outer ring and places the camera. The cell lists (AllCells,
 * LivingCells, EmptyCells, EmptyLivingCells, DeadCells) are shared state that CreateCell,
 * AddDeathComponentToCell and the keyhole pass keep in step, and the search methods read them or
 * walk m_cells in rings of growing radius. Static MapGridToWorld and MapWorldToGrid convert
 * between cell indices and world space with a 2×2 linear map whose coefficients
 * SetUpGridCoordinateSystem must set first.
 */
using UnityEngine;
using System.Collections.Generic;

using Sirenix.Serialization;
using DG.Tweening;
using System;
using System.Diagnostics;

using BrataRen.MergeDragons;
using System.Linq;

/// <summary>
/// Cell index (x, y) covers grid space [x, x+1) × [y, y+1). The float overloads floor or truncate
/// grid coordinates to find a cell, so integer grid coordinates fall on cell corners.
/// </summary>
public class Board : Singleton<Board> {
    /// <summary>
    /// Filled by GatherEggDataFromMapEntitiesLayer through CatalogLevelEgg, which adds each egg
    /// prefab name at most once. The scan reads the whole entities layer, fogged tiles included.
    /// </summary>
    public List<string> LevelEggPrefabNames = new List<string>();

    // ----  All Living Cells are considered in play, even empty ones.
    // This also includes cells with keyholes, which are not yet unlocked.
    public List<Cell> LivingCells = new List<Cell>();

    // ----  All Empty Cells (Living or Dead) where there is no Occupant.
    public List<Cell> EmptyCells = new List<Cell>();
    /// <summary>
    /// Living cells without an occupant. CreateCell adds every new cell here;
    /// AddDeathComponentToCell and the locked-keyhole pass in LoadNewBoard take cells out, and the
    /// BoardTooFull checks read its count.
    /// </summary>
    public List<Cell> EmptyLivingCells = new List<Cell>();

    // ----  All Cells (Living or Dead) that have the Component_FilledWithDeath component 
    public List<Cell> DeadCells = new List<Cell>();

    // ----  EVERY Cells in the level, dead living or already empty.
    // Necessary for keyhole events, in cases where you want a keyhole to react to neighboring
    // cells having their Dead component removed.
    // Generally speaking, everything else will use filtered lists from the above options.
    public List<Cell> AllCells = new List<Cell>();

    // ---- General Public ---- //
    public int m_widthInCells;
    /// <summary>
    /// Together with m_widthInCells, copied from the MapData in LoadNewBoard. InBounds and every
    /// grid loop treat indices 0..width-1 and 0..height-1 as the board.
    /// </summary>
    public int m_heightInCells;

    /// <summary>
    /// Starts as width × height in LoadNewBoard and loses one each time a ground position is loaded
    /// with no tile, so positions skipped by fog stay counted. Only PlayObjectAppearAnimsOnLoad
    /// reads it.
    /// </summary>
    int m_totalCellCount;
    /// <summary>
    /// Axis-aligned world rectangle around the whole grid, set by LockInBounds and handed to the
    /// camera; its z size is huge so depth plays no part.
    /// </summary>
    public Bounds m_bounds;
    /// <summary>
    /// The same rectangle grown by three cells on every side, used by InWideBounds_WorldSpace for
    /// objects that sit off the grid.
    /// </summary>
    public Bounds m_boundsWideForOffGridObjects;

    /// <summary>
    /// True whenever a level save is loaded. LoadNewBoard then reads death and entity data from the
    /// save before the map layers, and SetCameraPositionIfNecessary leaves the camera where it is.
    /// </summary>
    public static bool LoadedFromSave {
        get {
            return SaveData_Level.CurrentLoadedData != null;
        }
    }

    public float CenterX {
        get {
            return m_bounds.center.x;
        }
    }

    public float CenterY {
        get {
            return m_bounds.center.y;
        }
    }

    /// <summary>
    /// Threshold on LivingCells.Count for the dying-level effect. At -1 no count can be at or below
    /// it, so TryAddLevelDyingVFX and TryRemoveLevelDyingVFX do nothing until this static is
    /// raised.
    /// </summary>
    public static int k_tilesLeftAtWhichToAddLevelDyingVFX = -1;
    public const float k_zForLevelParticles = -5f;
    /// <summary>
    /// World point at the board centre, pushed to k_zForLevelParticles in z, used as the spot for
    /// level-wide particles.
    /// </summary>
    public static Vector3 CentralParticleLocator {
        get {
            return new Vector3(Singleton<Board>.Instance.CenterX,
                               Singleton<Board>.Instance.CenterY,
                               k_zForLevelParticles);
        }
    }

    public bool HasDeadCells {
        get {
            return DeadCells.Count > 0;
        }
    }

    /// <summary>
    /// True with 5 or fewer empty living cells, e.g. 5 gives true and 6 gives false.
    /// BoardTooFullForBeingToHarvest below uses a limit of 3 instead.
    /// </summary>
    public bool BoardTooFullForBeingToMakeNewObjects {
        get {
            return EmptyLivingCells.Count <= 5;
        }
    }

    public bool BoardTooFullForBeingToHarvest {
        get {
            return EmptyLivingCells.Count <= 3;
        }
    }

    /// <summary>
    /// Appear animations on load run only for boards of at most 150 counted positions; see
    /// m_totalCellCount for how fogged and missing tiles affect that count.
    /// </summary>
    public bool PlayObjectAppearAnimsOnLoad {
        get {
            return m_totalCellCount <= 150;
        }
    }


    /// <summary>
    /// Level that called LoadNewBoard; it supplies the level data, ID and save file name used while
    /// loading.
    /// </summary>
    Level m_ownerLevel;

    const int k_NO_TILE = 0;

    /// <summary>
    /// Jagged grid indexed [x][y], sized by InitCellArray. An entry stays null where the ground
    /// layer has no tile or where fog kept the ground from loading, and most lookups treat null as
    /// no cell.
    /// </summary>
    Cell[][] m_cells;

    public FogMap m_fogMap;
    public MapData m_mapData;

    /// <summary>
    /// Built by InitOutterRingDeadCells from GetOutterCellRing: the first cell met looking inward
    /// from each edge position. OutterRingDeadCells starts with the dead ones, and
    /// AddDeathComponentToCell adds to it afterwards.
    /// </summary>
    public List<Cell> OutterRingCells;
    public List<Cell> OutterRingDeadCells;

    /// <summary>
    /// Set when the death layer holds a starting-camera marker. LoadCellFromMapData_Death has
    /// already centred the camera then, so SetCameraPositionIfNecessary skips its default centring.
    /// </summary>
    bool m_cameraLocationFoundInMapFile = false;


    /// <summary>
    /// Coefficients of the linear map from grid to world: worldX = A·gx + B·gy, worldY = C·gx +
    /// D·gy. They start at zero, so SetUpGridCoordinateSystem must copy in the _Iso constants
    /// before any conversion.
    /// </summary>
    static float m_A = 0;
    static float m_B = 0;
    static float m_C = 0;
    static float m_D = 0;
    /// <summary>
    /// Determinant of that 2×2 map, cached so MapWorldToGrid can divide by it; it must be non-zero
    /// for the inverse to exist.
    /// </summary>
    static float m_AD_minus_BC;
    const float _A_Iso = 1.202107f;
    const float _B_Iso = -0.499750f;
    const float _C_Iso = 0.261094f;
    const float _D_Iso = 0.607450f;

    private const float k_spreadFactor = 1.0f;

    private static GameObject m_InWorldUIRoot;
    /// <summary>
    /// Looked up once, from the first UIPanel among the Board instance's children, and cached in a
    /// static for later calls.
    /// </summary>
    public static GameObject InWorldUIRoot {
        get {
            if(m_InWorldUIRoot == null) {
                m_InWorldUIRoot = Instance.GetComponentInChildren<UIPanel>().gameObject;
                if(m_InWorldUIRoot == null) {
                    GuiManager.ErrorMessage("Could not find a game object on the Board instance that has a UI Panel for drawing in-world UI.");
                }
            }
            return m_InWorldUIRoot;
        }
    }



    /// <summary>
    /// [x][y] flags for positions the loaded save had cell data for. LoadBoardLayerFromData skips
    /// these when asked, so saved death and entity state is not overwritten by the map's originals.
    /// </summary>
    bool[][] CellsThatHadSaveDataWithLastLoad;

    /// <summary>
    /// The key includes the current LivingCells count, e.g. 12 living cells gives a key ending in
    /// 12. An add and a remove therefore only refer to the same particles when the count is the
    /// same at both calls.
    /// </summary>
    string LevelDyingParticleKey {
        get {
            return "levelDyingParticles" + LivingCells.Count;
        }
    }

    /// <summary>
    /// Healed-cell count taken at the end of LoadNewBoard, so callers can compare later
    /// GetHealedCellCount results with the starting value.
    /// </summary>
    int _initialHealedCellCount;


    /// <summary>
    /// Must run before any MapGridToWorld or MapWorldToGrid call. LoadNewBoard calls it after
    /// InitCellArray and before LockInBounds, which depends on it.
    /// </summary>
    public void SetUpGridCoordinateSystem() {
        m_A = _A_Iso;
        m_B = _B_Iso;
        m_C = _C_Iso;
        m_D = _D_Iso;

        // With rounded constants: 1.2021 × 0.6075 − (−0.4998 × 0.2611) ≈ 0.7302 + 0.1305 ≈ 0.8607.
        m_AD_minus_BC = m_A * m_D - m_B * m_C;
    }

    /// <summary>
    /// Allocates the [x][y] grid with every entry null; CreateCell fills positions as ground tiles
    /// load.
    /// </summary>
    void InitCellArray() {
        m_cells = new Cell[m_widthInCells][];
        for(int x = 0; x < m_widthInCells; x++) {
            m_cells[x] = new Cell[m_heightInCells];
        }
    }


    /// <summary>
    /// Resets the flags for the current board size. When a save is loaded, it marks each saved cell
    /// index that lies inside the grid, and ignores indices outside it instead of indexing past the
    /// arrays.
    /// </summary>
    void SurveySavedCells() {
        CellsThatHadSaveDataWithLastLoad = new bool[m_widthInCells][];
        for(int x = 0; x < m_widthInCells; x++) {
            CellsThatHadSaveDataWithLastLoad[x] = new bool[m_heightInCells];
        }

        // A fresh game leaves every flag false, so no map layer is skipped.
        if(SaveData_Level.CurrentLoadedData == null) {
            return;
        }

        foreach(SaveData_Cell cellData in SaveData_Level.CurrentLoadedData.m_boardData.m_cellsData) {
            if(InBounds(cellData.m_xIndex, cellData.m_yIndex, false)) {
                CellsThatHadSaveDataWithLastLoad[cellData.m_xIndex][cellData.m_yIndex] = true;
            }
        }
    }


    /// <summary>
    /// The order matters: cells must exist before death or entities attach to them, bounds need the
    /// coordinate system, and saved data is applied before each map layer so the map pass can skip
    /// positions the save already covered.
    /// </summary>
    public void LoadNewBoard(Level levelOwner, MapData mapData) {
        m_ownerLevel = levelOwner;
        m_mapData = mapData;

        m_widthInCells = m_mapData.m_widthInCells;
        m_heightInCells = m_mapData.m_heightInCells;

        m_totalCellCount = m_widthInCells * m_heightInCells;

        InitCellArray();

        SetUpGridCoordinateSystem();
        SurveySavedCells();

        m_fogMap = new FogMap(m_mapData.Fog, 
                              m_mapData.Ground,
                              levelOwner,
                              CellsThatHadSaveDataWithLastLoad);
        m_fogMap.FinishInitialization();

        // Ground creates the Cell objects and fills the cell lists. It is not filtered by save
        // data, because saved cells still need a Cell to load into.
        LoadBoardLayerFromData(MapTileLayerID.Ground, false);
        // Bounds need the grid size and the coefficients set just above.
        LockInBounds();
        CameraManager.Instance.bounds = m_bounds;

        // This has to happen before we load the main entities layer.
        if(LoadedFromSave) {
            LoadFromSave_DeathLayer();
        }

        // Locked keyhole cells stay in LivingCells but leave both empty lists, so placement
        // searches and fullness checks do not treat them as free space.
        foreach(Cell cell in AllCells) {
            if(cell.IsKeyhole && !cell.IsUnlocked) {
                EmptyCells.Remove(cell);
                EmptyLivingCells.Remove(cell);
            }
        }

        // Map death applies only to positions the save did not cover.
        LoadBoardLayerFromData(MapTileLayerID.Death, true);

        // Reads the map's entities layer for egg prefabs, whatever the save or fog state.
        GatherEggDataFromMapEntitiesLayer();

        if(LoadedFromSave) {
            // Saved objects load first, then map entities load only at positions with no saved
            // cell data. A position with saved cell data gets no object from the map, even if the
            // save held none there.
            LoadFromSave_EntitiesLayer();
        }
        LoadBoardLayerFromData(MapTileLayerID.Entities, true);

        m_fogMap.SetVisibilityOfFogUI();

        // Links neighbours, builds the outer ring and sets the camera; all of these need every
        // layer loaded.
        FinishBoardCreation();
        _initialHealedCellCount = GetHealedCellCount();
    }


    /// <summary>
    /// Used when fog clears a position mid-game. It loads ground, death and entities at one index
    /// from m_mapData without the fog or save checks, then relinks the cell and its four neighbours
    /// so their links reach the new cell.
    /// </summary>
    public void LoadCellDuringGameplay_Unfogged(int x, int y) {
        LoadCellFromMapData(x, y, MapTileLayerID.Ground);
        LoadCellFromMapData(x, y, MapTileLayerID.Death);
        LoadCellFromMapData(x, y, MapTileLayerID.Entities);

        SetCellDirectionalLinks_PlusNeighbors(x, y);
        ObjectAnim.PlayCellAppears(x, y);
    }

    /// <summary>
    /// Returns the coordinates a multi-cell object on the entities layer at (x, y) would also
    /// cover, anchor excluded. Returns null when there is no tile, the object needs no cell
    /// placement, it covers one tile or fewer, or the footprint leaves the grid. Example: a 2×2
    /// object at (3, 4) gives (3, 5), (4, 4), (4, 5).
    /// </summary>
    public List<IntCoordinate2D> Fog_PreLoadCellEntity_GetDependentCellCoords(int x, int y) {
        // First, determine space requirements of prefab to be loaded. If it's more than 1x1,
        // we need to scan all rather than a single space.
        TiledTile cellTile = m_mapData.Layers[MapTileLayerID.Entities][x][y];
        if(cellTile == null) {
            return null;
        }

        MatchObjectDefinition def = MatchObjectDefinition.Definitions[cellTile.PrefabName];
        if(!def.RequiresCellPlacement || def.AreaInTiles <= 1) {
            return null;
        }

        List<IntCoordinate2D> outList = new List<IntCoordinate2D>();

        for(int xDex = 0; xDex < def.WidthInTiles; xDex++) {
            for(int yDex = 0; yDex < def.HeightInTiles; yDex++) {
                if(!InBounds(x + xDex, y + yDex, false)) {
                    GuiManager.ErrorMessage("It appears that a multitile object is extending beyond the board. " +
                        "Obj: " + def.PrefabName +
                        ", at (" + x + ", " + y + ")");
                    return null;
                }

                // Entries go in x-major order, so offset (0, 0), the anchor, is always at index 0
                // when the loops end.
                outList.Add(new IntCoordinate2D(x + xDex, y + yDex));
            }
        }

        // remove anchor.
        outList.RemoveAt(0);
        return outList;
    }



    /// <summary>
    /// Runs after all layers are loaded: neighbour links for every cell, the outer ring lists, then
    /// the camera.
    /// </summary>
    public void FinishBoardCreation() {
        SetAllCellDirectionalLinks();
        InitOutterRingDeadCells();
        SetCameraPositionIfNecessary();
    }



    /// <summary>
    /// Sums DeadLevel.HP over DeadCells and logs the total.
    /// </summary>
    private void LogTotalDeadTilePoints() {
        int deathCount = 0;
        foreach(Cell cell in DeadCells) {
            deathCount += cell.DeathComponent.DeadLevel.HP;
        }
        UnityEngine.Debug.Log("Death Count: " + deathCount);
    }


    /// <summary>
    /// Saved levels keep their camera. Otherwise a start position from the level data is used;
    /// failing that, a death-layer marker has already centred the camera; only with neither does
    /// this centre on the board.
    /// </summary>
    void SetCameraPositionIfNecessary() {
        if(LoadedFromSave) {
            return;
        }

        if(m_ownerLevel.Data.HasStartCameraVars) {
            CameraManager.Instance.CenterAt(m_ownerLevel.Data.StartCameraVars.x, m_ownerLevel.Data.StartCameraVars.y);

            float startZoom = m_ownerLevel.Data.StartCameraVars.z;
            if(GuiManager.Aspect4x3) {
                // On 4:3 screens a positive override replaces the zoom; otherwise the zoom is
                // scaled, e.g. a start zoom of 10 becomes 12.67.
                startZoom = (m_ownerLevel.Data.StartZoom4x3Override > 0) ?
                            m_ownerLevel.Data.StartZoom4x3Override :
                            startZoom * 1.267f;
            }
            CameraManager.Instance.Zoom = startZoom;
        }
        // If we didn't find a camera location in the map file, center the camera at 0, 0
        else if(!m_cameraLocationFoundInMapFile){
            // MapGridToWorld(0, 0) is (0, 0) for this linear map, so the camera ends on the bounds
            // centre.
            Vector2 crap = MapGridToWorld(0, 0);
            CameraManager.Instance.CenterAt(CenterX + crap.x, CenterY + crap.y);
        }
    }



    /// <summary>
    /// Maps grid corners to world space and takes the extreme of each axis. The corner picked for
    /// each extreme matches the signs of the _Iso constants (A, C and D positive, B negative): x is
    /// smallest at (0, height) and largest at (width, 0), y is smallest at (0, 0) and largest at
    /// (width, height).
    /// </summary>
    void LockInBounds() {
        float minX = MapGridToWorld(0, m_heightInCells).x;
        float maxY = MapGridToWorld(m_widthInCells, m_heightInCells).y;

        float maxX = MapGridToWorld(m_widthInCells, 0).x;
        float minY = MapGridToWorld(0, 0).y;

        float boundsWidth = maxX - minX;
        float boundsHeight = maxY - minY;

        Vector3 center = new Vector3(minX + (boundsWidth / 2f),
                                     minY + (boundsHeight / 2f),
                                     0);

        Vector3 size = new Vector3(boundsWidth,
                                   boundsHeight,
                                   999999f);
        // Bounds z values are irrelevant for our 2D cameras.
        m_bounds = new Bounds(center, size);

        // Used for when we want internal off-grid object locking,
        // So they don't get locked at the edge of the board.
        const int offGridBoundsExt = 3;

        // Same calculation with the grid padded by offGridBoundsExt cells on every side, e.g. a
        // 10×8 grid is measured as if it ran from −3 to 13 and from −3 to 11.
        minX = MapGridToWorld(-offGridBoundsExt, m_heightInCells + offGridBoundsExt).x;
        maxY = MapGridToWorld(m_widthInCells + offGridBoundsExt, m_heightInCells + offGridBoundsExt).y;

        maxX = MapGridToWorld(m_widthInCells + offGridBoundsExt, -offGridBoundsExt).x;
        minY = MapGridToWorld(-offGridBoundsExt, -offGridBoundsExt).y;

        boundsWidth = maxX - minX;
        boundsHeight = maxY - minY;

        center = new Vector3(minX + (boundsWidth / 2f),
                             minY + (boundsHeight / 2f),
                             0);

        size = new Vector3(boundsWidth,
                           boundsHeight,
                           999999f);

        m_boundsWideForOffGridObjects = new Bounds(center, size);
    }

    /// <summary>
    /// Walks every grid position in the layer, optionally skipping positions flagged in
    /// CellsThatHadSaveDataWithLastLoad, and loads only those the fog map reports clear.
    /// </summary>
    void LoadBoardLayerFromData(MapTileLayerID layerID, bool skipCellsAlreadyLoadedFromSave) {
        TiledTile[][] layerData = m_mapData.Layers[layerID];

        for(int xCell = 0; xCell < m_mapData.m_widthInCells; xCell++) {
            for(int yCell = 0; yCell < m_mapData.m_heightInCells; yCell++) {
                if(skipCellsAlreadyLoadedFromSave && CellsThatHadSaveDataWithLastLoad[xCell][yCell]) {
                    continue;
                }
                if(Fog_ShouldLoadCell(layerID, xCell, yCell)) {
                    LoadCellFromMapData(layerData[xCell][yCell], xCell, yCell, layerID);
                }
            }
        }
    }


    /// <summary>
    /// Applies a layer from a second MapData onto this board. Tiles come from mapData, but the fog
    /// map, grid and cell lists are this board's, and no save skipping is done. m_cells is indexed
    /// by mapData's positions, so mapData must be no larger than this board.
    /// </summary>
    public void AdditivelyAddBoardLayerFromData(MapTileLayerID layerID, MapData mapData) {
        TiledTile[][] layerData = mapData.Layers[layerID];

        for(int xCell = 0; xCell < mapData.m_widthInCells; xCell++) {
            for(int yCell = 0; yCell < mapData.m_heightInCells; yCell++) {
                if(Fog_ShouldLoadCell(layerID, xCell, yCell)) {
                    LoadCellFromMapData(layerData[xCell][yCell], xCell, yCell, layerID);
                }
            }
        }
    }

    /// <summary>
    /// Logs and skips tiles with no prefab name (a camera marker here is on the wrong layer) and
    /// IsEgg definitions with no categories. A tile counts as an egg only when its definition is
    /// IsEgg and lists CategoryID.Eggs; unknown prefab names are passed over without a message.
    /// </summary>
    void GatherEggDataFromMapEntitiesLayer() {
        TiledTile[][] layerData = m_mapData.Layers[MapTileLayerID.Entities];
        TiledTile tile = null;

        for(int xCell = 0; xCell < m_mapData.m_widthInCells; xCell++) {
            for(int yCell = 0; yCell < m_mapData.m_heightInCells; yCell++) {
                tile = m_mapData.Layers[MapTileLayerID.Entities][xCell][yCell];
                if(tile == null) {
                    continue;
                }
                if(string.IsNullOrEmpty(tile.PrefabName)) {
                    if(tile.IsStartingCameraLocation) {
                        GuiManager.ErrorMessage("Found Starting Camera location on Entities Layer instead of Dead Layer.");
                    }
                    else {
                        GuiManager.ErrorMessage("In GatherEggDataFromMapEntitiesLayer() found Entity Tile with null prefab. ID: " + tile.ID);
                    }
                    continue;
                }

                MatchObjectDefinition def;
                if(MatchObjectDefinition.Definitions.TryGetValue(tile.PrefabName, out def)) {
                    if(def.Categories == null && def.IsEgg) {
                        GuiManager.ErrorMessage("Map has prefab ID in a tile which has a null categories list, " +
                            "but are marked as IsEgg in data so they are expected to have a category: " + tile.PrefabName);
                        continue;
                    }

                    if(def.IsEgg && def.Categories.Contains(CategoryID.Eggs)) {
                        CatalogLevelEgg(tile.PrefabName);
                    }
                }
            }
        }
    }

    private void CatalogLevelEgg(string prefabNameOfEgg) {
        if(!LevelEggPrefabNames.Contains(prefabNameOfEgg)) {
            LevelEggPrefabNames.Add(prefabNameOfEgg);
        }

    }


    /// <summary>
    /// Fog tiles always load; every other layer loads only where the fog map is clear, so fogged
    /// positions get no cell until LoadCellDuringGameplay_Unfogged.
    /// </summary>
    bool Fog_ShouldLoadCell(MapTileLayerID currentLayerID, int xCellIndex, int yCellIndex) {
        // Every cell is included on the fog map. The only time we don't load a cell is 
        // because it was fogged.
        if(currentLayerID == MapTileLayerID.Fog) {
            return true;
        }
        return m_fogMap.IsClearAt(xCellIndex, yCellIndex);
    }



    /// <summary>
    /// Overload that reads the tile for this position and layer from m_mapData.
    /// </summary>
    void LoadCellFromMapData(int xCellIndex, int yCellIndex, MapTileLayerID layerID) {
        TiledTile cellTile = m_mapData.Layers[layerID][xCellIndex][yCellIndex];
        LoadCellFromMapData(cellTile, xCellIndex, yCellIndex, layerID);
    }

    /// <summary>
    /// A null tile means nothing to load. On the ground layer that position gets no cell and
    /// m_totalCellCount drops by one.
    /// </summary>
    void LoadCellFromMapData(TiledTile tile, int xCellIndex, int yCellIndex, MapTileLayerID layerID) {
        if(tile == null) {
            // No tile -> No cell.
            if(layerID == MapTileLayerID.Ground) {
                m_totalCellCount--;
            }
            return;
        }

        switch(layerID) {
            case MapTileLayerID.Ground: 
                LoadCellFromMapData_Ground(tile, xCellIndex, yCellIndex);
                break;

            case MapTileLayerID.Death:
                LoadCellFromMapData_Death(tile, xCellIndex, yCellIndex);
                break;

            case MapTileLayerID.Entities:
                LoadCellFromMapData_Entities(tile, xCellIndex, yCellIndex);
                break;

            default:
                GuiManager.ErrorMessage("Trying to load a tile in Board.cs from an unhandled Map Layer: " + layerID);
                break;
        }

        // After dispatch, a death or entities tile over a null cell is reported, except the
        // starting-camera marker, which may sit anywhere.
        switch(layerID) {
            case MapTileLayerID.Ground:
            case MapTileLayerID.Fog:
                break; // these may be null

            default:
                // Other layers should never have data where there is no ground cell.
                if(m_cells[xCellIndex][yCellIndex] == null && !tile.IsStartingCameraLocation) {
                    GuiManager.ErrorMessage("Trying to load " + layerID + " cell layer data in a square " +
                                            "that has no ground tile (and thus a null cell). " +
                                            "Index: (" + xCellIndex + ", " + yCellIndex + ")");
                }
                break;
        }
    }


    void LoadCellFromMapData_Ground(TiledTile tile, int xCellIndex, int yCellIndex) {
        CreateCell(tile, xCellIndex, yCellIndex);
    }

    /// <summary>
    /// The starting-camera marker shares the death layer but carries no death. It centres the
    /// camera, records that in m_cameraLocationFoundInMapFile and returns without touching the
    /// cell.
    /// </summary>
    void LoadCellFromMapData_Death(TiledTile tile, int xCellIndex, int yCellIndex) {
        Cell targetCell = m_cells[xCellIndex][yCellIndex];

        if(tile.IsStartingCameraLocation) {
            Vector2 camWorldPosition = MapGridToWorld(xCellIndex, yCellIndex);
            CameraManager.Instance.CenterAt(camWorldPosition.x, camWorldPosition.y);
            m_cameraLocationFoundInMapFile = true;
            return;
        }

        Component_FilledWithDeath deathComponent = AddDeathComponentToCell(targetCell);
        deathComponent.InitDeadLevel(tile.DeadLevelValue, targetCell.gameObject, true);
    }


    /// <summary>
    /// Creates the map object for one tile at its lower-left anchor. Any exception is caught and
    /// reported with the tile ID and level, so one bad tile does not stop the rest of the layer.
    /// </summary>
    void LoadCellFromMapData_Entities(TiledTile entityTile, int xCellIndex, int yCellIndex) {
        try {
            if(string.IsNullOrEmpty(entityTile.PrefabName)) {
                GuiManager.ErrorMessage("Level " + m_ownerLevel.ID + " has entity with null prefab. Tile GID: " + entityTile.ID);
                return;
            }

            MatchObjectDefinition objDefinition = MatchObjectDefinition.Definitions[entityTile.PrefabName];
            DrawnObject createdObject = null;
            // Controls what prefab we use. If set to a prefab, this'll instead
            // create that prefab once the level has ever been completed.
            if(m_ownerLevel.Data.EverCompleted &&
                objDefinition.WinProxyPrefab != null)
            {   
                // Once the level has ever been completed, a definition with a WinProxyPrefab is
                // swapped for the definition named after that prefab. That definition's size is
                // then used for the MetaCell.
                objDefinition = MatchObjectDefinition
                    .Definitions[objDefinition.WinProxyPrefab.name];
            }

            // Timing path used when DEBUG.PrintObjectCreationTimes is set: builds the MetaCell,
            // creates the object and logs the elapsed milliseconds with the English name.
            if(DEBUG.PrintObjectCreationTimes) {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                MetaCell metaCell = new MetaCell(xCellIndex, yCellIndex,
                                                 objDefinition.WidthInTiles,
                                                 objDefinition.HeightInTiles);
                createdObject = objDefinition.CreateInMetaCell(metaCell, true, true);

                sw.Stop();
                Globals.LogUnityMessage(sw.ElapsedMilliseconds + " to create [" + objDefinition.EnglishName + "]");
            }
            else {
                MetaCell metaCell = new MetaCell(xCellIndex, yCellIndex,
                                                 objDefinition.WidthInTiles,
                                                 objDefinition.HeightInTiles);

                // If the keyhole layer has a tile at the anchor, the cell becomes a keyhole keyed
                // to this definition and the tile's fog group instead of getting the object, and
                // createdObject stays null.
                Cell keyhole = metaCell.Anchor;
                TiledTile keyholeTile = m_mapData.Keyholes[keyhole.XIndex][keyhole.YIndex];
                if(keyholeTile != null) {
                    CloudDungeon.MakeCellKeyhole(metaCell, 
                                                 keyholeTile.FogGroup,
                                                 objDefinition);
                }
                else {
                    createdObject = objDefinition.CreateInMetaCell(metaCell, true, true);
                }
            }

            // Fix Monsters & OffgridMatchObjects being immune to BOARD RING death
            // same way they're immune to initial level death.
            if(createdObject != null) {
                createdObject.MakeImmuneToDeathOnCreation = false;
            }
        }
        catch(Exception e) {
            GuiManager.ErrorMessage(e, "Error loading cell Entity (tile GID: " + entityTile.ID + ") from XML in level: " + m_ownerLevel.ID);
        }
    }


    /// <summary>
    /// Attaches a death component and moves the cell from the living lists to DeadCells; it stays
    /// in EmptyCells and AllCells. The outer-ring dead list is updated only for cells already
    /// flagged as ring cells, and only if the cell is not listed yet.
    /// </summary>
    public Component_FilledWithDeath AddDeathComponentToCell(Cell cell) {
        Component_FilledWithDeath deathComponent = cell.gameObject.AddComponent<Component_FilledWithDeath>();
        DeadCells.Add(cell);

        if(cell.IsOutterRingCell && !OutterRingDeadCells.Contains(cell)) {
            OutterRingDeadCells.Add(cell);
        }

        EmptyLivingCells.Remove(cell);
        LivingCells.Remove(cell);

        return deathComponent;
    }




    /// <summary>
    /// Instantiates the ground tile's prefab, places the Cell at its index and adds it to all four
    /// lists as empty and living. Later death and keyhole steps take it out of the lists that no
    /// longer fit.
    /// </summary>
    void CreateCell(TiledTile tile, int xCellIndex, int yCellIndex) {
        Cell cell = Globals.CreateFromPrefab(tile.PrefabName).GetComponent<Cell>();
        cell.Initialize(this, xCellIndex, yCellIndex);
        m_cells[xCellIndex][yCellIndex] = cell;

        EmptyCells.Add(cell);
        EmptyLivingCells.Add(cell);
        LivingCells.Add(cell);
        AllCells.Add(cell);
    }

    /// <summary>
    /// Links every position; SetCellDirectionalLinks returns at once for null entries.
    /// </summary>
    public void SetAllCellDirectionalLinks() {
        for(int xIndex = 0; xIndex < m_widthInCells; xIndex++) {
            for(int yIndex = 0; yIndex < m_heightInCells; yIndex++) {
                SetCellDirectionalLinks(xIndex, yIndex);
            }
        }
    }


    /// <summary>
    /// Points m_left, m_right, m_down and m_up at the neighbouring grid entries, which may be null
    /// where no cell exists. At a grid edge that side is left as it was. InitWallsAndTufts runs
    /// after the links are set.
    /// </summary>
    public void SetCellDirectionalLinks(int x, int y) {
        if(m_cells[x][y] == null) {
            return;
        }

        if(x > 0) {
            m_cells[x][y].m_left = m_cells[x - 1][y];
        }

        if(x < m_widthInCells - 1) {
            m_cells[x][y].m_right = m_cells[x + 1][y];
        }

        if(y != 0) {
            m_cells[x][y].m_down = m_cells[x][y - 1];
        }

        if(y < m_heightInCells - 1) {
            m_cells[x][y].m_up = m_cells[x][y + 1];
        }

        m_cells[x][y].InitWallsAndTufts();
    }


    /// <summary>
    /// Used when a single cell appears mid-game. The neighbours are relinked too, because their
    /// links were set while this position was still null; InBounds with the null check skips
    /// neighbours that have no cell.
    /// </summary>
    public void SetCellDirectionalLinks_PlusNeighbors(int x, int y) {
        SetCellDirectionalLinks(x, y);

        if(InBounds(x + 1, y, true)) {
            SetCellDirectionalLinks(x + 1, y);
            m_cells[x + 1][y].InitWallsAndTufts();
        }

        if(InBounds(x - 1, y, true)) {
            SetCellDirectionalLinks(x - 1, y);
            m_cells[x - 1][y].InitWallsAndTufts();
        }

        if(InBounds(x, y + 1, true)) {
            SetCellDirectionalLinks(x, y + 1);
            m_cells[x][y + 1].InitWallsAndTufts();
        }

        if(InBounds(x, y - 1, true)) {
            SetCellDirectionalLinks(x, y - 1);
            m_cells[x][y - 1].InitWallsAndTufts();
        }
    }


    /// <summary>
    /// Marks each ring cell with IsOutterRingCell and seeds OutterRingDeadCells with those already
    /// dead. From then on AddDeathComponentToCell adds newly dead ring cells.
    /// </summary>
    void InitOutterRingDeadCells() {
        OutterRingCells = GetOutterCellRing();
        OutterRingDeadCells = new List<Cell>();

        foreach(Cell cell in OutterRingCells) {
            cell.IsOutterRingCell = true;
            if(cell.Dead) {
                OutterRingDeadCells.Add(cell);
            }
        }
    }

    /// <summary>
    /// Index lookup that returns null both outside the grid and at null entries; the two flags only
    /// choose which of those cases are logged.
    /// </summary>
    public Cell GetCell(int boardX,
                        int boardY,
                        bool errorOnOutofBounds,
                        bool errorOnInternalNull) {

        if(boardX >= m_widthInCells || boardY >= m_heightInCells || boardX < 0 || boardY < 0) {
            if(errorOnOutofBounds) {
                GuiManager.ErrorMessage("Trying to access Board Cell out of bounds: [" + boardX + ", " + boardY + "]   :(");
            }
            return null;
        }

        if(m_cells[boardX][boardY] == null && errorOnInternalNull) {
            GuiManager.ErrorMessage("Trying to access internal null Board Cell at: [" + boardX + ", " + boardY + "]   :(");
        }

        return m_cells[boardX][boardY];
    }


    /// <summary>
    /// Converts world to grid and floors each axis, so grid (3.9, −0.2) looks up (3, −1), which is
    /// out of bounds and returns null.
    /// </summary>
    public Cell GetCell(float worldX, float worldY, bool errorOnOutofBounds, bool errorOnInternalNull) {
        Vector2 gridPos = MapWorldToGrid(new Vector2(worldX, worldY));
        return GetCell(Mathf.FloorToInt(gridPos.x), Mathf.FloorToInt(gridPos.y), errorOnOutofBounds, errorOnInternalNull);
    }


    public Cell GetCell(float worldX, float worldY) {
        return GetCell(worldX, worldY, false, false);
    }


    /// <summary>
    /// Returns the cell under the point when there is one. Otherwise it scans every non-null grid
    /// entry for the smallest distance from the point to the cell's Center, and returns null only
    /// if the grid holds no cells at all.
    /// </summary>
    public Cell GetCellNear(float nearWorldX, float nearWorldY) {
        Vector2 gridPos = MapWorldToGrid(new Vector2(nearWorldX, nearWorldY));
        Cell closestCell = GetCell(Mathf.FloorToInt(gridPos.x), Mathf.FloorToInt(gridPos.y), false, false);

        if(closestCell) {
            return closestCell;
        }

        Vector2 startWorldPosition = new Vector2(nearWorldX, nearWorldY);
        Cell searchCell = null;
        float closestDistance = float.MaxValue;

        for(int x = 0; x < m_cells.Length; x++) {
            for(int y = 0; y < m_cells[x].Length; y++) {
                searchCell = m_cells[x][y];

                if(searchCell == null) {
                    continue;
                }

                float distance = Vector2.Distance(startWorldPosition, searchCell.Center);
                if(distance < closestDistance) {
                    closestDistance = distance;
                    closestCell = searchCell;
                }
            }
        }

        if(closestCell == null) {
            GuiManager.ErrorMessage("Ended with a null cell in GetCellNear(), which should be impossible.");
        }

        return closestCell;
    }


    /// <summary>
    /// EmptyCells includes dead cells, so the result may be dead; returns null when there are none.
    /// </summary>
    public Cell GetRandomEmptyCell() {
        if(EmptyCells.Count == 0) {
            return null;
        }

        return Globals.RandomElement(EmptyCells);
    }

    /// <summary>
    /// With preferEmpty and at least one empty living cell, picks from those; otherwise picks from
    /// all living cells, occupied or not.
    /// </summary>
    public Cell GetRandomLivingCell(bool preferEmpty) {
        if(preferEmpty && EmptyLivingCells.Count > 0) {
            return Globals.RandomElement(EmptyLivingCells);
        }

        return Globals.RandomElement(LivingCells);
    }


    /// <summary>
    /// Integer grid coordinates are where cells meet, since a cell spans [x, x+1) in grid space.
    /// Starting the range at 1 keeps the point off the x = 0 and y = 0 edges.
    /// </summary>
    public Vector2 GetRandomPointOnInternalGridJoint() {
        int xInteger = Globals.RandomInt(1, m_widthInCells - 1);
        int yInteger = Globals.RandomInt(1, m_heightInCells - 1);
        return MapGridToWorld(xInteger, yInteger);
    }

    public Cell GetRandomEmptyLivingCell() {
        if(EmptyLivingCells.Count == 0) {
            return null;
        }

        return Globals.RandomElement(EmptyLivingCells);
    }


    /// <summary>
    /// Finds an empty cell with GetEmptyCellNear and returns a random point inside its renderer's
    /// axis-aligned world bounds. If no cell is found, the input position comes back unchanged.
    /// </summary>
    public Vector2 GetEmptyWorldPointNear(Vector2 nearPosition,
                                          int searchCellRadius,
                                          CellProximitySearchTypeID searchType,
                                          bool allowDeadCells) {
        Cell cell = GetEmptyCellNear(nearPosition, searchCellRadius, searchType, allowDeadCells);
        if(cell == null) {
            return nearPosition;
        }

        float randWorldX = Globals.Random(cell.Renderer.bounds.min.x, cell.Renderer.bounds.max.x);
        float randWorldY = Globals.Random(cell.Renderer.bounds.min.y, cell.Renderer.bounds.max.y);

        return new Vector2(randWorldX, randWorldY);
    }



    /// <summary>
    /// Searches rings of growing radius around the cell nearest the point. RandomFromAll gathers
    /// every empty cell up to the radius and picks one at random; PreferCloser stops at the first
    /// ring with any candidate. A negative radius means searching out to the farthest board edge.
    /// Returns null when nothing qualifies.
    /// </summary>
    public Cell GetEmptyCellNear(Vector2 nearPosition,
                                 int searchCellRadius,
                                 CellProximitySearchTypeID searchType,
                                 bool allowDeadCells) {

        List<Cell> cellsOptions = new List<Cell>();

        Cell startingCell = GetCellNear(nearPosition.x, nearPosition.y);

        if(searchCellRadius < 0) {
            searchCellRadius = MaxCellCountToEdgeOfBoardFrom(startingCell);
        }

        bool searchComplete = false;
        for(int currentRadius = 0; currentRadius <= searchCellRadius; currentRadius++) {
            List<Cell> cellsInRing = GetCellRing(startingCell, currentRadius);
            RemoveOccupiedCells(ref cellsInRing);

            if(!allowDeadCells) {
                RemoveDeadCells(ref cellsInRing);
            }

            if(cellsInRing.Count == 0) {
                continue;
            }

            switch(searchType) {
                case CellProximitySearchTypeID.RandomFromAll:
                    cellsOptions.AddRange(cellsInRing);
                    break;

                case CellProximitySearchTypeID.PreferCloser:
                    cellsOptions = cellsInRing;
                    searchComplete = true;
                    break;

                default:
                    GuiManager.ErrorMessage("In Board::GetEmptyCell(), encountered an unhandled search type: " + searchType);
                    break;
            }

            if(searchComplete) {
                break;
            }
        }

        if(cellsOptions.Count == 0) {
            return null;
        }

        return Globals.RandomElement(cellsOptions);
    }



    /// <summary>
    /// Largest index distance from the cell to any grid edge. Example: width 10, height 8, cell (3,
    /// 6) gives max(3, 7) = 7 horizontally and max(6, 2) = 6 vertically, so the result is 7.
    /// </summary>
    int MaxCellCountToEdgeOfBoardFrom(Cell start) {
        int longestHorizontal = Mathf.Max(start.XIndex, m_widthInCells - start.XIndex);
        int longestVertical = Mathf.Max(start.YIndex, m_heightInCells - start.YIndex);
        return Mathf.Max(longestHorizontal, longestVertical);
    }


    /// <summary>
    /// Iterates from the end so RemoveAt does not shift entries that are still to be checked.
    /// </summary>
    public void RemoveOccupiedCells(ref List<Cell> cells) {
        if(cells == null || cells.Count == 0) {
            return;
        }

        for(int cellIndex = cells.Count -1; cellIndex >= 0; cellIndex--) {
            if(cells[cellIndex].Occupied) {
                cells.RemoveAt(cellIndex);
            }
        }
    }


    /// <summary>
    /// Drops cells that carry a death component, walking backwards for the same reason as
    /// RemoveOccupiedCells.
    /// </summary>
    public void RemoveDeadCells(ref List<Cell> cells) {
        if(cells == null || cells.Count == 0) {
            return;
        }

        for(int cellIndex = cells.Count -1; cellIndex >= 0; cellIndex--) {
            if(cells[cellIndex].DeathComponent != null) {
                cells.RemoveAt(cellIndex);
            }
        }
    }


    /// <summary>
    /// Returns the square ring of cells at the given Chebyshev radius; radius 0 gives just the
    /// centre. Each side walks 2·radius steps and stops before its far corner, which starts the
    /// next side, so every ring position is visited once. Example: centre (5, 5), radius 1 visits
    /// (4,6), (5,6), (6,6), (6,5), (6,4), (5,4), (4,4), (4,5). Positions outside the grid or
    /// without a cell are skipped.
    /// </summary>
    public List<Cell> GetCellRing(Cell center, int radius) {   
        List<Cell> cells = new List<Cell>();

        if(radius <= 0) {
            cells.Add(center);
            return cells;
        }

        int diameter = radius * 2;
        int x = center.XIndex;
        int y = center.YIndex;

        x -= radius;
        y += radius;
        int maxX = x + diameter, maxY = y;
        for(; x < maxX; x++) {
            if(InBounds(x, y, true)) {
                cells.Add(m_cells[x][y]);
            }
        }

        maxY -= diameter;
        for(; y > maxY; y--) {
            if(InBounds(x, y, true)) {
                cells.Add(m_cells[x][y]);
            }
        }

        maxX -= diameter;
        for(; x > maxX; x--) {
            if(InBounds(x, y, true)) {
                cells.Add(m_cells[x][y]);
            }
        }

        maxY += diameter;
        for(; y < maxY; y++) {
            if(InBounds(x, y, true)) {
                cells.Add(m_cells[x][y]);
            }
        }

        return cells;
    }

    /// <summary>
    /// Traces the board's silhouette: from the top row it looks down, from the right column left,
    /// from the bottom row up and from the left column right, keeping the first cell met. The four
    /// walks share x and y, so each side starts at the corner where the previous one ended. A cell
    /// found away from the current edge position can be met from several sides, so after the top
    /// row such cells are added only if not already listed.
    /// </summary>
    List<Cell> GetOutterCellRing() {
        List<Cell> ringCells = new List<Cell>();
        int x = 0;
        int y = m_heightInCells - 1;
        Cell firstCell = null;

        // TOP ROW
        for(; x < m_widthInCells - 1; x++) {
            firstCell = GetFirstCellInLine(x, y, 0, -1);
            if(firstCell != null) {
                ringCells.Add(firstCell);
            }
        }

        // RIGHT COLUMN
        for(; y > 0; y--) {
            firstCell = GetFirstCellInLine(x, y, -1, 0);
            if(firstCell != null) {
                if(firstCell.XIndex == x && firstCell.YIndex == y) {
                    ringCells.Add(firstCell);
                }
                else if(!ringCells.Contains(firstCell)) {
                    ringCells.Add(firstCell);
                }
            }
        }

        // BOTTOM ROW
        for(; x > 0; x--) {
            firstCell = GetFirstCellInLine(x, y, 0, 1);
            if(firstCell != null) {
                if(firstCell.XIndex == x && firstCell.YIndex == y) {
                    ringCells.Add(firstCell);
                }
                else if(!ringCells.Contains(firstCell)) {
                    ringCells.Add(firstCell);
                }
            }
        }

        // LEFT COLUMN
        for(; y < m_heightInCells - 1; y++) {
            firstCell = GetFirstCellInLine(x, y, 1, 0);
            if(firstCell != null) {
                if(firstCell.XIndex == x && firstCell.YIndex == y) {
                    ringCells.Add(firstCell);
                }
                else if(!ringCells.Contains(firstCell)) {
                    ringCells.Add(firstCell);
                }
            }
        }

        return ringCells;
    }


    /// <summary>
    /// Steps from the start by (xDelta, yDelta) until a non-null cell is found or the grid ends. It
    /// returns null in the latter case, and also when the start itself is outside the grid.
    /// </summary>
    public Cell GetFirstCellInLine(int startXIndex, int startYIndex, int xDelta, int yDelta) {
        if(xDelta == 0 && yDelta == 0) {
            GuiManager.ErrorMessage("GetFirstCellInLine() does not want xDelta and yDelta to both be 0. That makes no sense!");
            return null;
        }

        if(Mathf.Abs(xDelta + yDelta) > 1) {
            GuiManager.ErrorMessage("GetFirstCellInLine() only allows xDelta or yDelta to be non-zero. Not both.");
            return null;
        }

        Cell cell = null;
        int xIndex = startXIndex;
        int yIndex = startYIndex;

        if(!InBounds(xIndex, yIndex, false)) {
            GuiManager.ErrorMessage("The starting cell index given to GetFirstCellInLine() " +
                                    "was out of bounds. This should never happen.");
            return null;
        }

        while(cell == null && InBounds(xIndex, yIndex, false)) {
            cell = m_cells[xIndex][yIndex];
            if(cell != null) {
                return cell;
            }
            xIndex += xDelta;
            yIndex += yDelta;
        }

        return null;
    }


    /// <summary>
    /// Repeatedly picks the dead cell nearest the point by squared distance, which orders cells the
    /// same as true distance, and removes it from a working copy until numToFind are chosen or none
    /// qualify. With NeedsHealing, cells whose death component needs no more healing are never
    /// picked. Returns null only when there are no dead cells; otherwise it returns a list that may
    /// be shorter than asked for, or empty.
    /// </summary>
    public List<Cell> GetDeadCellsClosestTo(Vector2 searchStart,
                                            int numToFind,
                                            DeadCellSearchID deadSearchType) {
        if(DeadCells.Count == 0) {
            return null;
        }

        List<Cell> searchableDeadCells = new List<Cell>(DeadCells);

        List<Cell> deadCellsToReturn = new List<Cell>();
        bool foundEnoughCells = false;

        while(deadCellsToReturn.Count < numToFind &&
              searchableDeadCells.Count != 0 &&
              !foundEnoughCells) {

            float shortestDistance = float.MaxValue;
            Cell closestCell = null;

            // Determine closest cell
            foreach(Cell deadCell in searchableDeadCells) {
                if(deadSearchType == DeadCellSearchID.NeedsHealing && 
                    !deadCell.GetComponent<Component_FilledWithDeath>().NeedsMoreHealing) {
                    continue;
                }

                float distance = (deadCell.Center - searchStart).sqrMagnitude;
                if(distance < shortestDistance) {
                    shortestDistance = distance;
                    closestCell = deadCell;
                }
            }

            if(closestCell != null) {
                deadCellsToReturn.Add(closestCell);
                searchableDeadCells.Remove(closestCell);
            }
            else {
                foundEnoughCells = true;
            }
        }

        return deadCellsToReturn;
    }


    // Keep in mind "true" means there IS a problem with the meta cell you're looking at,
    // Even though the function returns 'Would'...
    public bool WouldMetaCellBeOutOfBounds_OrOverNullCell(int boardX,
                                                          int boardY,
                                                          int metaCellWidth,
                                                          int metaCellHeight,
                                                          OOBErrorTypeID errorType) {

        // Checks run in order: lower-left anchor outside the grid, then the far corner past the
        // right or top edge, then any null cell under the footprint. Example on width 10: a 3-wide
        // meta cell at x = 8 reaches x = 10, past the last index 9, so it fails the second check.
        if(boardX >= m_widthInCells || boardY >= m_heightInCells || boardX < 0 || boardY < 0) {
            if(errorType == OOBErrorTypeID.ShowIfLowerLeftAnchorIsOOB ||
                errorType == OOBErrorTypeID.ShowIfAnyOOB) {
                GuiManager.ErrorMessage("MetaCell would be out of bounds: [" + boardX + ", " + boardY + "]   :(");
            }
            return true;
        }

        if(boardX + metaCellWidth - 1 >= m_widthInCells || boardY + metaCellHeight - 1 >= m_heightInCells) {
            if(errorType == OOBErrorTypeID.ShowIfAnyOOB) {
                GuiManager.ErrorMessage("MetaCell would extend over the edge of the board. Lower left of MetaCell cell: "
                                        + "[" + boardX + ", " + boardY + "] with dimensions " + metaCellWidth + " x " + metaCellHeight);
            }
            return true;
        }

        // Null-cell errors are logged only for ShowIfOverNullCell and ShowIfAnyOOB.
        bool showNullCellErrors = errorType == OOBErrorTypeID.ShowIfOverNullCell || errorType == OOBErrorTypeID.ShowIfAnyOOB;
        if(WouldMetaCellBeOverNullCell(boardX, boardY, metaCellWidth, metaCellHeight, showNullCellErrors)) {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Checks every position in the footprint for a null entry. It does no bounds checking, so the
    /// footprint must already lie inside the grid or the array index fails.
    /// </summary>
    public bool WouldMetaCellBeOverNullCell(int boardX, int boardY, int metaCellWidth, int metaCellHeight, bool errorIfNull) {
        for(int x = boardX; x < boardX + metaCellWidth; x++) {
            for(int y = boardY; y < boardY + metaCellHeight; y++) {
                if(m_cells[x][y] == null) {
                    if(errorIfNull) {
                        GuiManager.ErrorMessage("MetaCell would be over a null cell inside the board at: [" + x + ", " + y + "]   :(");
                    }
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Null when the footprint leaves the grid or covers a null cell; otherwise a MetaCell at that
    /// lower-left index.
    /// </summary>
    public MetaCell GetMetaCell(int boardX, int boardY, int metaCellWidth, int metaCellHeight, OOBErrorTypeID errorType) {
        if(WouldMetaCellBeOutOfBounds_OrOverNullCell(boardX, boardY, metaCellWidth, metaCellHeight, errorType)) {
            return null;
        }

        return new MetaCell(boardX, boardY, metaCellWidth, metaCellHeight);
    }



    /// <summary>
    /// Converts the world point to grid space, picks the lower-left index that centres a footprint
    /// of this size on it, then clamps it so the footprint stays inside the grid. Example: on width
    /// 10, a 3-wide footprint with computed lower-left x = 8 would reach x = 10, so it is moved to
    /// 7.
    /// </summary>
    public MetaCell GetMetaCell_CenteredOn(float worldX,
                                           float worldY,
                                           int metaWidth,
                                           int metaHeight,
                                           bool errorIfOverNullCell) {
        Vector2 gridCoords = MapWorldToGrid(new Vector2(worldX, worldY));

        int xLowerLeft = GetLowerLeftMetaCellCornerIndex(gridCoords.x, metaWidth);
        int yLowerLeft = GetLowerLeftMetaCellCornerIndex(gridCoords.y, metaHeight);

        // If the mouse is outside the board, it will select an anchor cell outside the board,
        // But we still need the meta cell to be IN the board (Ex world border tiles we can't place on)
        if(xLowerLeft < 0) {
            xLowerLeft = 0;
        }
        else if(xLowerLeft + metaWidth > m_widthInCells) {
            xLowerLeft = m_widthInCells - metaWidth;
        }

        if(yLowerLeft < 0) {
            yLowerLeft = 0;
        }
        else if(yLowerLeft + metaHeight > m_heightInCells) {
            yLowerLeft = m_heightInCells - metaHeight;
        }

        // If the clamped footprint covers a null cell, the search restarts from the centre of its
        // lower-left cell over the whole board (radius −1), nearest ring first, allowing dead,
        // occupied and sticky cells. Only missing cells and grid edges rule positions out then,
        // and that search can still return null.
        if(WouldMetaCellBeOverNullCell(xLowerLeft, yLowerLeft, metaWidth, metaHeight, false)) {
            if(errorIfOverNullCell) {
                GuiManager.ErrorMessage("Tried to get a centered MetaCell centered at ("
                                        + worldX + ", " + worldY + ") but it was over a null cell.");
            }
            Vector2 crap = MapGridToWorld(xLowerLeft + 0.5f, yLowerLeft + 0.5f);
            return GetMetaCellNear(crap, 1,1,
                                   true, -1, metaWidth, metaHeight,
                                   CellProximitySearchTypeID.PreferCloser,
                                   CellAdjacencySearchTypeID.AllowAll,
                                   true,true,true
                                   );
        }

        return new MetaCell(xLowerLeft,
                            yLowerLeft,
                            metaWidth,
                            metaHeight);
    }


    public MetaCell GetMetaCell_CenteredOn(float worldX,
                                           float worldY,
                                           DrawnObject forObject,
                                           bool errorIfOverNullCell = false) {
        return GetMetaCell_CenteredOn(worldX,
                                      worldY,
                                      forObject.Definition.WidthInTiles,
                                      forObject.Definition.HeightInTiles,
                                      errorIfOverNullCell);
    }

    /// <summary>
    /// Same checks as GetMetaCell; errorType chooses which failures are logged.
    /// </summary>
    public MetaCell GetMetaCell_WithLowerLeftIndex(int lowerLeftXIndex,
                                                   int lowerLeftYIndex,
                                                   int metaWidth,
                                                   int metaHeight,
                                                   OOBErrorTypeID errorType) {
        if(WouldMetaCellBeOutOfBounds_OrOverNullCell(lowerLeftXIndex, lowerLeftYIndex, metaWidth, metaHeight, errorType)) {
            return null;
        }

        return new MetaCell(lowerLeftXIndex,
                            lowerLeftYIndex,
                            metaWidth,
                            metaHeight);
    }

    /// <summary>
    /// Turns a grid-space centre into the lower-left index of a footprint of the given size. Odd
    /// sizes subtract half the size rounded down and truncate: size 3 at 5.7 gives 4.7, then 4.
    /// Even sizes subtract (size − 2) / 2 and choose by the fraction: size 2 at 3.7 gives 3 and at
    /// 3.3 gives 2, so the two cells straddle the nearer cell boundary. The int cast truncates
    /// toward zero, so small negative values become 0 rather than −1.
    /// </summary>
    private int GetLowerLeftMetaCellCornerIndex(float metaCellCenterCoordinate, int dimensionSizeInCells) {
        if(dimensionSizeInCells % 2 == 0) {
            metaCellCenterCoordinate -= (dimensionSizeInCells - 2) / 2;

            if(Globals.GetRemainder(metaCellCenterCoordinate) > 0.5f) {
                return (int)metaCellCenterCoordinate;
            }

            return (int)metaCellCenterCoordinate - 1;
        }

        metaCellCenterCoordinate -= (dimensionSizeInCells - 1) / 2;
        return (int)metaCellCenterCoordinate;
    }


    /// <summary>
    /// Searches from the world Center of the given MetaCell's anchor, using that MetaCell's size as
    /// the inner area to ring around.
    /// </summary>
    public MetaCell GetEmptyMetaCellNear(MetaCell searchAround,
                                         bool allowOverlapOfCenter,
                                         int searchCellRadius,
                                         int metaWidth,
                                         int metaHeight,
                                         CellProximitySearchTypeID searchType,
                                         CellAdjacencySearchTypeID adjacencyPreference,
                                         bool allowDeadCells,
                                         bool allowStickyCells = true) {

        return GetEmptyMetaCellNear(
                        searchAround.Anchor.Center,
                        searchAround.m_widthInCells, searchAround.m_heightInCells,
                        allowOverlapOfCenter, searchCellRadius, metaWidth, metaHeight,
                        searchType, adjacencyPreference,
                        allowDeadCells, allowStickyCells);
    }

    /// <summary>
    /// Forwards to GetMetaCellNear with occupied cells disallowed.
    /// </summary>
    public MetaCell GetEmptyMetaCellNear(Vector2 lowerLeftCellSearchAnchorWorld,
                                         int innerCellWidth, int innerCellHeight,
                                         bool allowOverlapOfCenter,
                                         int maxSearchCellRadius,
                                         int metaWidth, int metaHeight,
                                         CellProximitySearchTypeID searchType,
                                         CellAdjacencySearchTypeID adjacencyPreference,
                                         bool allowDeadCells,
                                         bool allowStickyCells) {
        return GetMetaCellNear(
                    lowerLeftCellSearchAnchorWorld,
                    innerCellWidth, innerCellHeight,
                    allowOverlapOfCenter,
                    maxSearchCellRadius,
                    metaWidth, metaHeight,
                    searchType, adjacencyPreference,
                    allowDeadCells,
                    false,
                    allowStickyCells);
    }


    /// <summary>
    /// Ring search for a free footprint around an inner area whose lower-left cell is the cell
    /// nearest the given world point. Inner sizes below 1 are raised to 1 and logged. The radius
    /// rules and the RandomFromAll and PreferCloser modes match GetEmptyCellNear, with each ring
    /// built by GetMetaCellRing.
    /// </summary>
    public MetaCell GetMetaCellNear(Vector2 lowerLeftCellSearchAnchorWorld,
                                    int innerCellWidth, int innerCellHeight,
                                    bool allowOverlapOfCenter,
                                    int maxSearchCellRadius,
                                    int metaWidth, int metaHeight,
                                    CellProximitySearchTypeID searchType,
                                    CellAdjacencySearchTypeID adjacencyPreference,
                                    bool allowDeadCells,
                                    bool allowOccupiedCells,
                                    bool allowStickyCells) {
        if(innerCellWidth < 1) {
            innerCellWidth = 1;
            GuiManager.ErrorMessage("innerCellWidth passed in as less than 1. 1 is minimum allowed. If you want to search " +
                "from the middle, just set radius to 0.");
        }

        if(innerCellHeight < 1) {
            innerCellHeight = 1;
            GuiManager.ErrorMessage("innerCellHeight passed in as less than 1. 1 is minimum allowed. If you want to search " +
                "from the middle, just set radius to 0.");
        }

        List<MetaCell> metaCellOptions = new List<MetaCell>();

        Cell anchorCell = GetCellNear(lowerLeftCellSearchAnchorWorld.x, lowerLeftCellSearchAnchorWorld.y);

        if(maxSearchCellRadius < 0) {
            maxSearchCellRadius = MaxCellCountToEdgeOfBoardFrom(anchorCell);
        }

        bool searchComplete = false;
        for(int currentRadius = 0; currentRadius <= maxSearchCellRadius; currentRadius++) {
            List<MetaCell> metaCellsInRing = GetMetaCellRing(anchorCell, innerCellWidth, innerCellHeight,
                                                             allowOverlapOfCenter, currentRadius,
                                                             metaWidth, metaHeight,
                                                             allowOccupiedCells, allowDeadCells, allowStickyCells);

            if(metaCellsInRing.Count == 0) {
                continue;
            }

            switch(searchType) {
                case CellProximitySearchTypeID.RandomFromAll:
                    metaCellOptions.AddRange(metaCellsInRing);
                    break;

                case CellProximitySearchTypeID.PreferCloser:
                    metaCellOptions = metaCellsInRing;
                    searchComplete = true;
                    break;

                default:
                    GuiManager.ErrorMessage("In Board::GetEmptyMetaCellNear(), encountered an unhandled search type: " + searchType);
                    break;
            }

            if(searchComplete) {
                break;
            }
        }

        // PreferAdjacent keeps only candidates for which SharesXorYOverlap is true against the
        // inner area, but falls back to the full candidate list when none are.
        if(adjacencyPreference == CellAdjacencySearchTypeID.PreferAdjacent) {
            List<MetaCell> metaCells = GetListWithRemovedNonAdjacentCells(
                    metaCellOptions,
                    new MetaCell(
                            anchorCell.XIndex, anchorCell.YIndex,
                            innerCellWidth, innerCellHeight));

            if(metaCells.Count > 0) {
                metaCellOptions = metaCells;
            }
        }

        if(metaCellOptions.Count == 0) {
            return null;
        }

        return Globals.RandomElement(metaCellOptions);
    }


    List<MetaCell> GetListWithRemovedNonAdjacentCells(List<MetaCell> metaCells, MetaCell compareTo) {
        List<MetaCell> adjacent = new List<MetaCell>();

        for(int i = 0; i < metaCells.Count; i++) {
            MetaCell metaCell = metaCells[i];

            if(metaCell.SharesXorYOverlap(compareTo)) {
                adjacent.Add(metaCell);
            }
        }

        return adjacent;
    }


    /// <summary>
    /// Overload taking the anchor cell and size from an existing MetaCell.
    /// </summary>
    public List<MetaCell> GetMetaCellRing(MetaCell around,
                                          bool allowOverlapOfCenter, int radius,
                                          int metaWidth, int metaHeight,
                                          bool allowOccupiedCells, bool allowDeadCells,
                                          bool allowStickyCells) {
        return GetMetaCellRing(around.Anchor, around.m_widthInCells, around.m_heightInCells,
                               allowOverlapOfCenter, radius,
                               metaWidth, metaHeight,
                               allowOccupiedCells, allowDeadCells, allowStickyCells);
    }


    /// <summary>
    /// Lists footprints whose lower-left corners walk a square ring around the inner area and that
    /// pass MeetsRequirements; radius 0 tests only the footprint at the anchor itself. Without
    /// allowOverlapOfCenter, the ring's left and bottom sides are pushed out by size − 1, so
    /// footprints there stop short of the inner area.
    /// </summary>
    public List<MetaCell> GetMetaCellRing(Cell lowerLeftAnchor,
                                          int anchorWidth, int anchorHeight,
                                          bool allowOverlapOfCenter, int radius,
                                          int metaWidth, int metaHeight,
                                          bool allowOccupiedCells, bool allowDeadCells,
                                          bool allowStickyCells) {

        if(anchorWidth < 1) {
            anchorWidth = 1;
            GuiManager.ErrorMessage("anchorWidth passed in as less than 1. 1 is minimum allowed. If you want to search " +
                "from the middle, just set radius to 0.");
        }

        if(anchorHeight < 1) {
            anchorHeight = 1;
            GuiManager.ErrorMessage("anchorHeight passed in as less than 1. 1 is minimum allowed. If you want to search " +
                "from the middle, just set radius to 0.");
        }

        List<MetaCell> outMetaCells = new List<MetaCell>();

        if(radius <= 0) {
            MetaCell metaCell = GetMetaCell_WithLowerLeftIndex(lowerLeftAnchor.XIndex, lowerLeftAnchor.YIndex,
                                                               metaWidth, metaHeight,
                                                               OOBErrorTypeID.ShowIfLowerLeftAnchorIsOOB);
            if(metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells)) {
                outMetaCells.Add(metaCell);
            }
            return outMetaCells;
        }

        int xStart, yStart, xEnd, yEnd;

        // Example with a 1×1 inner cell at (5, 5), radius 1, a 2×2 footprint and no overlap:
        // xStart = yStart = 5 − 1 − 1 = 3 and xEnd = yEnd = 6. A footprint at x = 3 covers columns
        // 3–4, ending next to column 5; with overlap allowed, xStart is 4 and the footprint would
        // cover column 5.
        int xOffset = allowOverlapOfCenter ? 1 : metaWidth;
        int yOffset = allowOverlapOfCenter ? 1 : metaHeight;

        xStart = lowerLeftAnchor.XIndex
                - radius
                - (xOffset - 1);

        xEnd = lowerLeftAnchor.XIndex
            + (anchorWidth - 1)
            + radius;

        yStart = lowerLeftAnchor.YIndex
            - radius
            - (yOffset - 1);

        yEnd = lowerLeftAnchor.YIndex
            + (anchorHeight - 1)
            + radius;

        int x = xStart;      
        int y = yEnd;

        // As in GetCellRing, each of the four sides stops one short of its far corner, which the
        // next side starts from. Candidates outside the grid or over null cells are dropped
        // without logging.
        for(; x < xEnd; x++) {
            MetaCell metaCell = GetMetaCell_WithLowerLeftIndex(x, y, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
            if(metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells)) {
                outMetaCells.Add(metaCell);
            }
        }

        for(; y > yStart; y--) {
            MetaCell metaCell = GetMetaCell_WithLowerLeftIndex(x, y, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
            if(metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells)) {
                outMetaCells.Add(metaCell);
            }
        }

        for(; x > xStart; x--) {
            MetaCell metaCell = GetMetaCell_WithLowerLeftIndex(x, y, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
            if(metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells)) {
                outMetaCells.Add(metaCell);
            }
        }

        for(; y < yEnd; y++) {
            MetaCell metaCell = GetMetaCell_WithLowerLeftIndex(x, y, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
            if(metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells)) {
                outMetaCells.Add(metaCell);
            }
        }

        return outMetaCells;
    }


    /// <summary>
    /// Returns a 1×1 meta cell at the cell under the screen centre, clamped into the grid and moved
    /// by the centred lookup if that position is null.
    /// </summary>
    public MetaCell GetClosestMetaCellToScreenCenter() {
        Vector3 center = GuiManager.GetScreenCenterInWorldSpace();
        return Instance.GetMetaCell_CenteredOn(center.x, center.y, 1, 1, false);
    }

    /// <summary>
    /// Collects each matching object's MetaCell once by accepting a cell only when it is the
    /// occupant's anchor, so a 2×2 object met at four cells is listed once. Dead cells are searched
    /// only when allowDeadCells is set; AddDeathComponentToCell moves a cell out of LivingCells, so
    /// the two passes see different cells.
    /// </summary>
    public List<MetaCell> GetMetaCellsWithOccupantOfType(MatchObjectDefinition defToMatch, bool allowDeadCells = false) {
        List<MetaCell> matchingMetaCells = new List<MetaCell>();
        foreach(Cell cell in LivingCells) {
            // GetMetaCellsWithOccupantOfType needs to ONLY add the meta cell to the list ONCE. So we ensure it does not
            // double count here.
            if(cell.Occupied && cell.Occupant.Definition == defToMatch && cell.Occupant.m_metaCell.Anchor == cell) {
                matchingMetaCells.Add(cell.Occupant.m_metaCell);
            }
        }

        if(allowDeadCells) {
            foreach(Cell deadCell in DeadCells) {
                if(deadCell.Occupied && deadCell.Occupant.Definition == defToMatch && 
                    deadCell.Occupant.m_metaCell.Anchor == deadCell) {
                    matchingMetaCells.Add(deadCell.Occupant.m_metaCell);
                }
            }
            return matchingMetaCells;
        }

        return matchingMetaCells;
    }

    /// <summary>
    /// Collects anchor-unique MetaCells whose occupant belongs to the named chain. A non-negative
    /// chainIndexToBiasToward then keeps only those whose ChainPosition is nearest to it. Example:
    /// positions 2, 4 and 7 with bias 5 give distances 3, 1 and 2, so only the position-4 objects
    /// remain.
    /// </summary>
    public List<MetaCell> GetMetaCellsWithOccupantOfSameChainAs(string chain, int chainIndexToBiasToward, bool allowDeadCells = false) {
        List<MetaCell> matchingMetaCells = new List<MetaCell>();
        foreach(Cell cell in LivingCells) {
            if(cell.Occupied && cell.Occupant.Definition.HasChain && 
                cell.Occupant.m_metaCell.Anchor == cell && 
                cell.Occupant.Definition.EnglishChainName == chain) {
                matchingMetaCells.Add(cell.Occupant.m_metaCell);
            }
        }

        if(allowDeadCells) {
            foreach(Cell deadCell in DeadCells) {
                if(deadCell.Occupied && deadCell.Occupant.Definition.HasChain && 
                    deadCell.Occupant.m_metaCell.Anchor == deadCell &&
                    deadCell.Occupant.Definition.EnglishChainName == chain) {
                    
                    matchingMetaCells.Add(deadCell.Occupant.m_metaCell);
                }
            }
        }

        if(chainIndexToBiasToward >= 0 && matchingMetaCells.Count > 0) {
            int closestChainIndex = int.MaxValue;
            foreach(MetaCell metaCell in matchingMetaCells) {
                int distance = metaCell.Anchor.Occupant.Definition.ChainPosition - chainIndexToBiasToward;
                distance = Mathf.Abs(distance);
                if(distance < closestChainIndex) {
                    closestChainIndex = distance;
                }
            }

            List<MetaCell> closestMetaCellsToBias = new List<MetaCell>();
            foreach(MetaCell metaCell in matchingMetaCells) {
                if(Mathf.Abs(metaCell.Anchor.Occupant.Definition.ChainPosition - chainIndexToBiasToward) <= closestChainIndex) {
                    closestMetaCellsToBias.Add(metaCell);
                }
            }

            if(closestMetaCellsToBias.Count == 0) {
                GuiManager.ErrorMessage("Ended up with 0 meta cells in list:closestMetaCellsToBias.");
            } else {
                matchingMetaCells = closestMetaCellsToBias;
            }
        }

        return matchingMetaCells;
    }

    /// <summary>
    /// Adds the looped dying-level particles at the board centre when LivingCells.Count is at or
    /// below the threshold, keyed by LevelDyingParticleKey.
    /// </summary>
    public void TryAddLevelDyingVFX() {
        if(LivingCells.Count <= k_tilesLeftAtWhichToAddLevelDyingVFX) {
            ParticleManager.AddLoopedParticlesAt("ParticleRoot_LevelIsDying", CentralParticleLocator, LevelDyingParticleKey);
        }
    }

    public void TryRemoveLevelDyingVFX() {
        if(LivingCells.Count <= k_tilesLeftAtWhichToAddLevelDyingVFX) {
            ParticleManager.RemoveLoopedParticlesFrom("ParticleRoot_LevelIsDying", LevelDyingParticleKey, false);
        }
    }

    /// <summary>
    /// Counts every grid position. Fogged ones add to foggedCellCount and, where the ground layer
    /// has a tile, also to unhealedCellCount. Unfogged positions with a cell count as unhealed if
    /// dead and healed otherwise; unfogged null positions count nowhere.
    /// </summary>
    public void SetLandHealthStats(out int unhealedCellCount, out int healedCellCount, out int foggedCellCount) {
        unhealedCellCount = 0;
        foggedCellCount = 0;
        healedCellCount = 0;
        
        Cell cell = null;
        for(int x = 0; x < m_cells.Length; x++) {
            for(int y = 0; y < m_cells[x].Length; y++) {
                if(m_fogMap.FoggedAt(x, y)) {
                    foggedCellCount++;
                    if(m_mapData.Layers[MapTileLayerID.Ground][x][y] != null) {
                        // This is here to work around situations where we fog off cells which
                        // are empty space beyond the level edge, and the information wouldn't be
                        // useful to include in 'space left to heal'.
                        unhealedCellCount++;
                    }
                    continue;
                }

                cell = m_cells[x][y];
                if(cell == null) {
                    continue;
                }
                if(cell.Dead) {
                    unhealedCellCount++;
                }
                else {
                    healedCellCount++;
                }
            }
        }
    }

    public int GetInitialHealedCellCount() {
        return _initialHealedCellCount;
    }

    /// <summary>
    /// Runs the full SetLandHealthStats scan and returns only the healed count.
    /// </summary>
    public int GetHealedCellCount() {
        int healedCellCount;
        int background; // gets set but we never use it.
        int foggedCellCount;
        SetLandHealthStats(out background, out healedCellCount, out foggedCellCount);
        return healedCellCount;
    }


    // Checks for empty cell count vs self dims vs hardcoded requirements.
    public bool BoardTooFullFor(string prefabName) {
        return MatchObjectDefinition.Definitions.ContainsKey(prefabName) && BoardTooFullFor(MatchObjectDefinition.Definitions[prefabName]);
    }

    // Checks for empty cell count vs self dims vs hardcoded requirements.
    public bool BoardTooFullFor(MatchObjectDefinition def) {
        // Objects that need no cell are never blocked.
        if(!def.RequiresCellPlacement) {
            return false;
        }

        // Single-tile objects: the board is too full at 2 or fewer empty living cells, not
        // counting locked keyholes. Example: 3 such cells pass, 2 do not.
        if(def.WidthInTiles == 1 && def.HeightInTiles == 1) {
            return EmptyLivingCells.Count(cell => cell != null && (!cell.IsKeyhole || cell.IsUnlocked)) <= 2;
        }
        
        // Larger objects need at least their area plus 2 empty living cells, e.g. 6 for a 2×2,
        // before any placement is tried.
        int mustHaveAtLeastFreeCells = def.WidthInTiles * def.HeightInTiles + 2;
        if(EmptyLivingCells.Count < mustHaveAtLeastFreeCells) {
            return true;
        }

        bool blocked = false;
        // Quick break check, since we only need to find one space to pass.
        for(int i = 0; i < EmptyLivingCells.Count; i++) {
            // Each empty living cell is tried as a lower-left anchor whose footprint fits inside
            // the grid. The first footprint whose cells are all present, empty and alive, and not
            // locked keyholes, makes the board not too full; if none fits, it is too full.
            Cell anchor = EmptyLivingCells[i];
            if(anchor.XIndex + def.WidthInTiles <= m_widthInCells &&
                anchor.YIndex + def.HeightInTiles <= m_heightInCells) {
                for(int x = anchor.XIndex; x < anchor.XIndex + def.WidthInTiles; x++) {
                    for(int y = anchor.YIndex; y < anchor.YIndex + def.HeightInTiles; y++) {
                        if(m_cells[x][y] == null || !m_cells[x][y].EmptyAndAlive ||
                           (m_cells[x][y].IsKeyhole && !m_cells[x][y].IsUnlocked)) {
                            blocked = true;
                            break;
                        }
                    }
                    if(blocked) {
                        break;
                    }
                }
                if(!blocked) {
                    return false;
                }
                // Reset so the next anchor starts unblocked.
                blocked = false;
            }
        }
        return true;
    }



    /// <summary>
    /// No bounds check; callers must pass indices inside the grid.
    /// </summary>
    public bool OverNullCell(int xIndex, int yIndex) {
        return (m_cells[xIndex][yIndex] == null);
    }


    /// <summary>
    /// Grid-index check; with alsoCheckForNullInternalCells, a position without a cell also counts
    /// as out of bounds.
    /// </summary>
    public bool InBounds(int xIndex, int yIndex, bool alsoCheckForNullInternalCells = false) {
        if(xIndex < 0 || xIndex >= m_widthInCells) {
            return false;
        }
        if(yIndex < 0 || yIndex >= m_heightInCells) {
            return false;
        }

        if(alsoCheckForNullInternalCells && m_cells[xIndex][yIndex] == null) {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Negatives are rejected before the int cast because the cast truncates toward zero: −0.5
    /// would become 0 and pass. Positive values truncate like floor, e.g. 3.9 checks index 3.
    /// </summary>
    public bool InBounds(float xCellSpace, float yCellSpace, bool alsoCheckForNullInternalCells) {
        if(xCellSpace < 0 || yCellSpace < 0) {
            return false;
        }

        return InBounds((int)xCellSpace, (int)yCellSpace, alsoCheckForNullInternalCells);
    }


    /// <summary>
    /// The world point is converted to grid space, then checked like the float overload.
    /// </summary>
    public bool InBounds_WorldSpace(float xWorld, float yWorld, bool alsoCheckForNullInternalCells = false) {
        Vector2 gridPos = MapWorldToGrid(new Vector2(xWorld, yWorld));
        return InBounds(gridPos.x, gridPos.y, alsoCheckForNullInternalCells);
    }


    public bool InBounds_WorldSpace(Vector2 pos, bool alsoCheckForNullInternalCells) {
        Vector2 gridPos = MapWorldToGrid(pos);
        return InBounds(gridPos.x, gridPos.y, alsoCheckForNullInternalCells);
    }


    /// <summary>
    /// Plain Bounds containment against the grid padded by three cells; the z size of 999999 leaves
    /// depth out of the test for normal positions.
    /// </summary>
    public bool InWideBounds_WorldSpace(Vector3 pos) {
        return m_boundsWideForOffGridObjects.Contains(pos);
    }



    // This REQUIRES that the passed in list is of one definition only!
    // It also must include every OffGrid obj of that def, or else cells won't know
    // which ones are there or aren't!
    public void UpdateOffGridMatchLocations(List<DrawnObject> objectsOfType) {
        List<Cell> knownCells = new List<Cell>();
        Cell homeCell;

        // A cell is cleared the first time one of the objects lands on it in this pass, then every
        // object is added to the cell under its position; objects off the grid are skipped.
        foreach(DrawnObject onlyDefMatchingObj in objectsOfType) {
            homeCell = GetCell(onlyDefMatchingObj.X, onlyDefMatchingObj.Y);

            if(homeCell == null) {
                continue;
            }

            if(!knownCells.Contains(homeCell)) {
                homeCell.ClearOffGridMatchObjects();
                knownCells.Add(homeCell);
            }

            homeCell.AddOffGridMatchObject(onlyDefMatchingObj);
        }
    }


    /// <summary>
    /// False while any dead cell remains or any fog area left in the fog map is not a premium type;
    /// fogged premium areas alone do not count against it.
    /// </summary>
    public bool IsAllLandHealed_ExcludingFoggedPremium() {
        if(DeadCells.Count != 0) {
            return false;
        }

        foreach(Component_FogArea area in m_fogMap.FogAreas.Values) {
            if(!area.IsAnyPremiumType()) {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Inverse of MapGridToWorld by the 2×2 inverse: gx = (D·wx − B·wy) / det, gy = (A·wy − C·wx) /
    /// det. Results are fractional, and callers floor or truncate them to get indices.
    /// </summary>
    public static Vector2 MapWorldToGrid(Vector2 worldCoords) {
        float xInGridCoords = ((m_D * worldCoords.x) - (m_B * worldCoords.y)) / m_AD_minus_BC;
        float yInGridCoords = ((m_A * worldCoords.y) - (m_C * worldCoords.x)) / m_AD_minus_BC;
        return new Vector2(xInGridCoords, yInGridCoords);
    }


    public static Vector2 MapGridToWorld(Vector2 gridCoords) {
        return MapGridToWorld(gridCoords.x, gridCoords.y);
    }


    /// <summary>
    /// Linear map with no offset, so grid (0, 0) is world (0, 0). With the constants, grid (1, 0)
    /// maps to about (1.202, 0.261) and grid (0, 1) to about (−0.500, 0.607).
    /// </summary>
    public static Vector2 MapGridToWorld(float xInGridCoords, float yInGridCoords) {
        float x = (m_A * xInGridCoords) + (m_B * yInGridCoords);
        float y = (m_C * xInGridCoords) + (m_D * yInGridCoords);

        return new Vector2(x,y);
    }


    /// <summary>
    /// Saves each non-null cell's own save object plus the fog map's. Null positions are left out,
    /// so a later load finds saved data only where cells existed.
    /// </summary>
    public SaveData_Board GetSaveDataObject() {
        SaveData_Board boardData = new SaveData_Board();

        boardData.m_cellsData = new List<SaveData_Cell>();
        for(int x = 0; x < m_widthInCells; x++) {
            for(int y = 0; y < m_heightInCells; y++) {
                if(m_cells[x][y] == null) {
                    continue;
                }

                boardData.m_cellsData.Add(m_cells[x][y].GetSaveDataObject());
            }
        }
        boardData.m_fogMapData = m_fogMap.GetSaveDataObject();
        return boardData;
    }


    /// <summary>
    /// Runs after the ground layer and before the map death layer. Each saved cell restores itself;
    /// saved entries outside the grid or over a null position are skipped, with the error
    /// suppressed for Level_Home. For cells still dead whose map tile has death, the map's
    /// DeadLevelValue is recorded as the original level.
    /// </summary>
    void LoadFromSave_DeathLayer() {

        foreach(SaveData_Cell cellData in SaveData_Level.CurrentLoadedData.m_boardData.m_cellsData) {
            int boardXIndex = cellData.m_xIndex;
            int boardYIndex = cellData.m_yIndex;

            if(!InBounds(boardXIndex, boardYIndex, true)) {
                if(m_ownerLevel.ID != "Level_Home") {
                    GuiManager.ErrorMessage("Loaded cell data has index out of bounds for the current board. " +
                        "Did the board size change? Or did fog get added after the board was saved? " +
                        "If so, this message can be ignored. " +
                        "Index: [" + boardXIndex + ", " + boardYIndex + "]");
                }
                continue;
            }

            Cell cell = m_cells[boardXIndex][boardYIndex];
            
            cell.InitFromLoadedData(cellData);

            TiledTile tile = m_mapData.Layers[MapTileLayerID.Death][boardXIndex][boardYIndex];
            if(tile != null && cell.Dead) {
                cell.DeathComponent.SetOriginalDeadLevelValue(tile.DeadLevelValue);
            }
        }

        if(DEBUG.PrintSaveLoadMessages) {
            Globals.LogUnityMessage("Death Cell Data Loaded from: " + m_ownerLevel.SaveFileName);
        }
    }


    /// <summary>
    /// Each saved object loads inside its own try/catch, so one failure is reported and the rest
    /// continue. Monsters owned for this level then load if valid and their prefab is known and
    /// creatable, and each created one goes through MoveOffGridObjInBoundsIfNeeded.
    /// </summary>
    void LoadFromSave_EntitiesLayer() {
        foreach(SaveData_DrawnObject loadedDrawnObjectData in SaveData_Level.CurrentLoadedData.m_drawnObjectsData) {
            try {
                LoadFromSave_EntitiesLayer_SingleEntity(loadedDrawnObjectData);
            }
            catch(System.Exception e) {
                GuiManager.ErrorMessage(e, "ERROR Initializing object from save data. " +
                    "The data loaded fine from the save file, but creating the object failed: " +
                    loadedDrawnObjectData.m_prefabName);
            }
        }        

        foreach(SaveData_DrawnObject monster in OwnedMonsterManager.GetMonstersWithCurrentLevel(m_ownerLevel.ID)) {
            if(monster.IsValid() &&
                MatchObjectDefinition.Definitions.ContainsKey(monster.m_prefabName) &&
                DrawnObject.CanCreateObjectPrefab(monster.m_prefabName)) {
                DrawnObject obj
                    = DrawnObject.LoadFromSave_Entity(monster, false);
                if(obj == null) {
                    continue;
                }
                
                obj.MoveOffGridObjInBoundsIfNeeded();
            }
        }

        if(DEBUG.PrintSaveLoadMessages) {
            Globals.LogUnityMessage("Entities Data Loaded from: " + m_ownerLevel.SaveFileName);
        }
    }


    /// <summary>
    /// Known definitions first get their saved position passed through
    /// Globals.WideLevelBoundsCheck. The size comes from the definition, or from the saved size
    /// when the definition is null. With a positive size, the centred MetaCell is found; if its
    /// anchor is a locked keyhole on the keyhole layer whose key definition has this object's name,
    /// the keyhole is rebuilt instead of loading the object.
    /// </summary>
    void LoadFromSave_EntitiesLayer_SingleEntity(SaveData_DrawnObject loadedDrawnObjectData) {
        MatchObjectDefinition def =
            loadedDrawnObjectData.Definition;
        if(def != null) {
            loadedDrawnObjectData.m_position = Globals.WideLevelBoundsCheck(def, loadedDrawnObjectData.m_position);
        }
        Vector3 pos = loadedDrawnObjectData.m_position;
        int width = def?.WidthInTiles ?? loadedDrawnObjectData.m_widthInTiles;
        int height = def?.HeightInTiles ?? loadedDrawnObjectData.m_heightInTiles;
        if(width > 0 && height > 0) {
            MetaCell cell = Instance.GetMetaCell_CenteredOn(pos.x, pos.y,
                                                            width,
                                                            height,
                                                            false);
            if(cell != null && cell.HasCell) {
                Cell claimedCell = cell.Anchor;
                if(m_mapData.Keyholes[claimedCell.XIndex][claimedCell.YIndex] != null &&
                   !claimedCell.IsUnlocked &&
                   def != null &&
                   loadedDrawnObjectData.Definition.Name.Equals(claimedCell.KeyObjectDefinition.Name)
                   ) {
                    CloudDungeon.MakeCellKeyhole(cell, claimedCell.KeyedFogGroupId, 
                        loadedDrawnObjectData.Definition);
                    return;
                }
                DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
                return;
            }
            // With no usable MetaCell, the object still loads from its saved data.
            DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
            return;
        }
        // Usually this results from corruption in the save data, where the
        // width/height are missing despite us having a prefab name.
        Globals.RecordException("UnknownObjectInSave", "We are trying to load an object without its size/data: " 
        + loadedDrawnObjectData.m_prefabName, null);
        // After the record, the object is loaded anyway.
        DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
    }
}

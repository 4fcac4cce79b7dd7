/*
 * Builds the map for a friend's camp from the home level layout, adding overlay layouts when the
 * premium land 2 config state is not its default and when any saved board cell lies inside the
 * premium land 3 area. The constructor stores the level and monster save data before loading the
 * map, because the premium land 3 check reads level.m_boardData. The set of premium land 3 cells
 * is taken from the fog tiles of that overlay and cached in a static field shared by every
 * instance, so the overlay is parsed at most once while the cache holds.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GGFriendCamp
    {
        public MapData map;
        public SaveData_Level level;
        public SaveData_OwnedMonsters monsters;
        public GGFriendCamp(SaveData_Level campSaveData, SaveData_OwnedMonsters monsterSaveData)
        {
            level = campSaveData;
            monsters = monsterSaveData;
            map = LoadCampMapData();
        }

        private MapData LoadCampMapData()
        {
            LoadedXmlData data = new LoadedXmlData("Levels/Level_Home");
            List<string> additional = new List<string>();
            // Any state other than the enum's default value adds the premium land 2 overlay.
            if (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE != default(AppConfigPremiumLandState))
            {
                additional.Add("Levels/Level_Home - Add PL2");
            }
            if (HasItemOverPremiumLand3())
            {
                additional.Add("Levels/Level_Home - Add PL3");
            }

            return new MapData(data, additional);
        }

        /// <summary>
        /// Cached across all instances; filled on the first successful call of
        /// HasItemOverPremiumLand3.
        /// </summary>
        private static HashSet<GGIndex> pl3Indices;
        private bool HasItemOverPremiumLand3()
        {
            try
            {
                if (pl3Indices == null)
                {
                    // A HashSet makes each per-cell lookup below a constant-time check.
                    pl3Indices = new HashSet<GGIndex>(LoadPremiumLand3Indices());
                    if (pl3Indices == null)
                        return false;
                }

                // Returns true on the first saved cell whose coordinates fall in the premium land
                // 3 set.
                foreach (SaveData_Cell cell in level.m_boardData.m_cellsData)
                {
                    GGIndex index = new GGIndex(cell.m_xIndex, cell.m_yIndex);
                    if (pl3Indices.Contains(index))
                    {
                        return true;
                    }
                }

            }
            catch (System.Exception ex)
            {
                GuiManager.ErrorMessage(ex);
                return false;
            }

            // no pl3 item found
            return false;
        }

        private List<GGIndex> LoadPremiumLand3Indices()
        {
            LoadedXmlData tiled = new LoadedXmlData("Levels/Level_Home - Add PL3");
            // A load error yields null instead of an index list.
            if (tiled.HadLoadError)
            {
                return null;
            }

            // Built with no additional layouts only to read the overlay's fog layer.
            MapData mapData = new MapData(tiled, null);
            TiledTile[][] fogArr = mapData.Fog;
            List<GGIndex> ggIndices = new List<GGIndex>();
            for (int y = 0; y < fogArr.Length; y++)
            {
                TiledTile[] tiles = fogArr[y];
                for (int x = 0; x < tiles.Length; x++)
                {
                    TiledTile tile = tiles[x];
                    // Only non-null tiles with a fog group other than None mark premium land 3
                    // cells.
                    if (tile != null && tile.FogGroup != FogGroupID.None)
                    {
                        // The first component is the outer fog array index and the second the
                        // inner one; HasItemOverPremiumLand3 matches them against a cell's
                        // m_xIndex and m_yIndex in that order.
                        GGIndex index = new GGIndex(y, x);
                        ggIndices.Add(index);
                    }
                }
            }
            return ggIndices;
        }
    }
}

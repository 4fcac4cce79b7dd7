using System.Linq;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// Fog in the camp: the board builds its FogMap from the map's Fog layer (fog group P over three cells of
    /// Level_Home, the premium land goal's group), lays no land under it and shows the group's goal count; the fog
    /// clears and its cells are laid as soon as the goal completes, when a dragon comes to the camp (or the console clears all fog), and the fog map is saved
    /// and loaded with the camp.
    public class FogTests
    {
        static readonly int[] k_FoggedX = { 3, 4, 5 };      // the right half of the camp's bottom row (y 0)

        /// The camp's save fogged again as a new camp lays it (its fog cells fogged, no cell saved under them).
        internal static void Refog()
        {
            SaveData_Level camp = GGSaveLoad.LoadLevelData(HomeCampTests.k_Camp);
            if (camp == null) return;
            foreach (int x in k_FoggedX) camp.m_boardData.m_fogMapData.m_fogGroupIDMap[x][0] = FogGroupID.P;
            camp.m_boardData.m_cellsData.RemoveAll(c => c.m_yIndex == 0 && k_FoggedX.Contains(c.m_xIndex));
            GGSaveLoad.SaveLevelData(camp, HomeCampTests.k_Camp);
        }

        static bool Laid(int x) { return Board.Instance.AllCells.Any(c => c.XIndex == x && c.YIndex == 0 && c.EmptyAndAlive); }

        [Fact]
        public void TheCampsFogClearsWhenItsGoalIsMetAndStaysClearInItsSave()
        {
            Goal land = GoalManager.GetPremiumLandGoal2();
            var made = new System.Collections.Generic.List<DrawnObject>();
            try
            {
                land.Reset(); // an earlier test's dragons may have met it
                Refog();
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Component_FogArea area = land.FogArea;
                Assert.True(area.gameObject.activeSelf);
                Assert.Equal(DrawnObject.TotalDragonPower + " / 17", area.GetComponentInChildren<UILabel>().text);
                Assert.All(k_FoggedX, x => Assert.True(Board.Instance.m_fogMap.FoggedAt(x, 0) && !Laid(x)));

                // Dragons come to the camp until their power reaches what the goal asks for: the fog clears at once.
                while (DrawnObject.TotalDragonPower < land.TimesToComplete)
                {
                    Assert.False(land.Complete);
                    made.Add(DrawnObject.Create("Dragon_Fire_2"));
                }

                Assert.True(land.Complete);
                Assert.False(area.gameObject.activeSelf);
                Assert.All(k_FoggedX, x => Assert.True(Board.Instance.m_fogMap.IsClearAt(x, 0) && Laid(x)));
                foreach (DrawnObject dragon in made) dragon.DestroyDrawnObject_Immediate();
                made.Clear();

                LevelPlayTests.Leave();
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Assert.Null(land.FogArea);
                Assert.All(k_FoggedX, x => Assert.True(Board.Instance.m_fogMap.IsClearAt(x, 0) && Laid(x)));
            }
            finally
            {
                foreach (DrawnObject dragon in made) dragon.DestroyDrawnObject_Immediate();
                land.Reset();
                LevelPlayTests.Leave();
                Refog();
            }
        }

        [Fact]
        public void TheConsoleClearsEveryFogAreaAndDiscoversEveryObject()
        {
            var states = MatchObjectDefinition.Definitions.Values.ToDictionary(d => d, d => d.m_discoveryState);
            try
            {
                Refog();
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                ConsoleCommands.UnfogAll();
                Assert.All(k_FoggedX, x => Assert.True(Board.Instance.m_fogMap.IsClearAt(x, 0) && Laid(x)));

                Assert.Contains(states.Values, s => s != DiscoveryItemStateID.Discovered);
                ConsoleCommands.DiscoverAll();
                Assert.All(MatchObjectDefinition.Definitions.Values, d => Assert.Equal(DiscoveryItemStateID.Discovered, d.m_discoveryState));
            }
            finally
            {
                foreach (var kv in states) kv.Key.m_discoveryState = kv.Value;
                LevelPlayTests.Leave();
                Refog();
            }
        }
    }
}

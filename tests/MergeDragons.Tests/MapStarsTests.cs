using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The world map's stars (Component_MapStarSet on a level's location): a star pair per star goal of the level, as
    // many filled as the stars the player has won there, drawn when the world map is loaded.
    public class MapStarsTests
    {
        [Fact]
        public void TheWorldMapShowsTheStarsWonInALevel()
        {
            LevelData data = LevelDataManager.LevelData[LevelPlayTests.k_Level];
            int stars = data.MaxStarsAchieved;
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                data.MaxStarsAchieved = 1;          // its one star goal met

                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                FrameDriver.Run(2);

                Component_MapStarSet set = Object.FindObjectsOfType<WorldMapLocation>().Single(l => l.ActiveLevelData == data).GetComponentInChildren<Component_MapStarSet>();
                Component_MapStarPair[] pairs = set.GetComponentsInChildren<Component_MapStarPair>();
                Assert.Equal(data.ActiveStarGoals.Count, pairs.Length);
                Assert.True(pairs[0].Star_Filled.activeSelf);
                Assert.False(pairs[0].Star_Unfilled.activeSelf);
            }
            finally
            {
                data.MaxStarsAchieved = stars;
                LevelPlayTests.Leave();
            }
        }
    }
}

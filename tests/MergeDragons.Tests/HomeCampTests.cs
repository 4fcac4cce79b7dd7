using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The player's home camp: entered from the world map, saved as the player leaves it, and loaded again from
    // that save (Game.Request_LoadHome, the camp the player was last in).
    public class HomeCampTests
    {
        internal const string k_Camp = "Level_Home";

        [Fact]
        public void TheCampSavesItsObjectsAndLoadsThemAgain()
        {
            try
            {
                LevelPlayTests.Enter(k_Camp);
                DrawnObject coin = DrawnObject.CreateInFreeCell("Coin_2");
                Assert.True(TestGame.Until(() => coin.State == MatchStateID.InLevel));
                string[] before = Objects();
                Assert.Contains(before, n => n.StartsWith("Coin_2@"));

                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                Game.Instance.Request_LoadHome();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing));

                Assert.Equal(before, Objects());
            }
            finally { LevelPlayTests.Leave(); }
        }

        /// The camp's objects by cell, as "prefab@x,y" (but Kala's ship, which lands anew, unsaved, on an entry while a
        /// daily quest is open).
        static string[] Objects()
        {
            return Board.Instance.AllCells.Where(c => c.Occupied && c.Occupant.Definition.PrefabName != "Kala_Ship").Select(c => c.Occupant.Definition.PrefabName + "@" + c.XIndex + "," + c.YIndex).OrderBy(n => n).ToArray();
        }
    }
}

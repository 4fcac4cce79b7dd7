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
            ulong dragon = 0, coinId = 0;
            try
            {
                LevelPlayTests.Enter(k_Camp);
                DrawnObject coin = DrawnObject.CreateInFreeCell("Coin_2");
                coinId = coin.GUID;
                // A dragon is saved with the camp's objects and with the player's dragons: it comes back once.
                dragon = DrawnObject.CreateInFreeCell("Dragon_Fire_1").GUID;
                Assert.True(TestGame.Until(() => coin.State == MatchStateID.InLevel && DrawnObject.GuidMap[dragon].State == MatchStateID.InLevel));
                string[] before = Objects();
                int dragons = Dragons();
                Assert.Contains(before, n => n.StartsWith("Coin_2@"));

                ReturnToTheCamp();

                Assert.Equal(before, Objects());
                Assert.Equal(dragons, Dragons());
            }
            finally
            {
                if (DrawnObject.GuidMap.TryGetValue(dragon, out DrawnObject left) && left != null) left.DestroyDrawnObject();
                if (DrawnObject.GuidMap.TryGetValue(coinId, out DrawnObject coinLeft) && coinLeft != null) coinLeft.DestroyDrawnObject();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TheRewardsBroughtHomeDropInALabelledLootBubble()
        {
            DrawnObject orb = null;
            try
            {
                LevelPlayTests.Enter(k_Camp);
                // What the won level's bring-home menu saves, and the camp drops as it loads.
                var bringHome = new SaveData_BringHome();
                bringHome.m_drawnObjectsData.Add(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions["Coin_2"]));
                ReturnToTheCamp(() => GGSaveLoad.SaveBringHomeData(bringHome));

                // The bubble labelled as it drops (the camp's saved bubbles load unlabelled).
                orb = Object.FindObjectsOfType<LootOrb>().Single(o => o.GetComponent<Component_ObjectLabel>() != null);
                Assert.Equal(new[] { "Coin_2" }, orb.CustomLootBundle.InstanceLoot.Select(o => o.m_prefabName));
                Assert.Equal(I2.Loc.ScriptLocalization.Get("Script/Level_OrbRewardsLable"), orb.GetComponent<Component_ObjectLabel>().Text);
            }
            finally
            {
                GGSaveLoad.ClearBringHomeData();
                if (orb) orb.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void AnObjectPutInALootBubbleComesOutOfItAsItWas()
        {
            DrawnObject chest = null, orb = null, dropped = null;
            try
            {
                LevelPlayTests.Enter(k_Camp);
                chest = DrawnObject.CreateInFreeCell("Chest_Coin_1");
                FrameDriver.Run(2);
                chest.m_tapsLeft = 1;                                   // tapped twice before
                DrawnObject[] before = Object.FindObjectsOfType<DrawnObject>();
                orb = LootOrb.CreateFromInstance(chest);                // as the board does with an object it has no room for
                chest.DestroyDrawnObject_Immediate();
                Globals.SwoopDropToFreeMetaCell(orb);
                FrameDriver.Run(2);

                orb.Tapped();
                FrameDriver.Run(2);

                dropped = Object.FindObjectsOfType<DrawnObject>().Except(before).Single(o => o.Definition?.PrefabName == "Chest_Coin_1");
                Assert.Equal(1, dropped.m_tapsLeft);
            }
            finally
            {
                if (dropped) dropped.DestroyDrawnObject_Immediate();
                if (orb) orb.DestroyDrawnObject_Immediate();
                if (chest) chest.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TappingTheMonumentAsksToSendTheDragonsToWorkOnIt()
        {
            DrawnObject monument = null, dragon = null;
            try
            {
                LevelPlayTests.Enter(k_Camp);
                monument = DrawnObject.CreateInFreeCell("Monument_Dragonia_1");
                dragon = DrawnObject.CreateInFreeCell("Dragon_Fire_1");
                FrameDriver.Run(2);
                Assert.Equal(DragoniaMonument.WorkRequiredPerLevel[1], monument.GetComponent<WorkableOn>().m_workNeeded);

                monument.Tapped();

                var dialog = PopupModalsTests.Open<Component_NGUI_ModalDialog2ButtonPlain>(null);
                Assert.Equal("Send All Dragons?", dialog.Header.text);
                dialog.MainButtonPressed();
                Assert.True(TestGame.Until(() => dialog == null));
                // The camp's rested dragons are sent to work on it.
                Assert.Same(monument, ((Monster)dragon).ActionTarget);
            }
            finally
            {
                if (dragon) dragon.DestroyDrawnObject_Immediate();
                if (monument) monument.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
            }
        }

        /// The camp's objects by cell, as "prefab@x,y" (but Kala's ship, which lands anew, unsaved, on an entry while a
        /// daily quest is open).
        /// Out to the world map and into the camp again, as the player goes; what is done on the world map in between.
        internal static void ReturnToTheCamp(System.Action onTheWorldMap = null)
        {
            Game.Instance.Request_LoadWorldMap();
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
            onTheWorldMap?.Invoke();
            Game.Instance.Request_LoadHome();
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing));
        }

        static int Dragons() { return Object.FindObjectsOfType<Monster>().Count(m => m.State == MatchStateID.InLevel); }

        static string[] Objects()
        {
            return Board.Instance.AllCells.Where(c => c.Occupied && c.Occupant.Definition.PrefabName != "Kala_Ship").Select(c => c.Occupant.Definition.PrefabName + "@" + c.XIndex + "," + c.YIndex).OrderBy(n => n).ToArray();
        }
    }
}

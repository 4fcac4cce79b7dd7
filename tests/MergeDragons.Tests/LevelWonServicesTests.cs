using System;
using System.Linq;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    // What the game asks for once a level is won and the player is back on the world map: the level-complete CRM
    // offer (the EOS stand-in's md_level_complete_offer -> level_complete_stones, row md_offer_stones) and the
    // pre-rate dialog.
    public class LevelWonServicesTests
    {
        static readonly string[] k_CrmKeys = { "crm_offers", "historic_crm_offers_v2", "purchased_crm_offers" };

        /// Level_Grasslands_1 won as LevelPlayTests wins it; beforeLeaving runs on its bring-home menu, before the world map loads.
        static void WinTheLevel(Action beforeLeaving)
        {
            Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
            Cell free = Board.Instance.LivingCells.First(c => !c.Occupied);
            LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), free);
            free = Board.Instance.LivingCells.First(c => !c.Occupied && LevelPlayTests.Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_2"));
            LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_2"), free);
            Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.PointsTally && InLevel_UIEventHandler.Instance.Win_Label_YourScore.text == level.Points.ToString(), 0.25f));
            FrameDriver.Run(60);
            Input.SetMouseButton(0, true);
            Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.BringHomeMenu));
            Input.SetMouseButton(0, false);
            beforeLeaving();
            InLevel_UIEventHandler.Instance.DoneWithBringHomeMenuClicked();
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
        }

        [Fact]
        public void TheLevelCompleteOfferShowsOnTheWorldMapOpensItsPopupAndBoughtGivesWhatItsRowGives()
        {
            TestGame.Boot();
            ICRMOfferManagementService crm = GGServices.GetCRMOfferService();
            foreach (string key in k_CrmKeys) GGServices.GetDB().Remove(key);
            crm.LoadOffers();
            // A session of its own: no offer popup shown yet.
            ((System.Collections.Generic.HashSet<string>)typeof(CRMOfferManager).GetField("_popupTypesShownThisSession", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CRMOfferManager.Instance)).Clear();
            try
            {
                WinTheLevel(() => { });

                Assert.True(TestGame.Until(() => crm.GetOfferWithID("level_complete_stones") != null));
                WorldMap_UIEventHandler map = WorldMap_UIEventHandler.Instance;
                Assert.True(map.CRMOfferButton.gameObject.activeSelf);
                Assert.True(map.ModalCRMOffer.gameObject.activeSelf);

                // Bought (the store pays this once): the row's three stones are kept for the next camp visit.
                int stones = (GGSaveLoad.LoadBringHomeData()?.m_drawnObjectsData ?? new System.Collections.Generic.List<SaveData_DrawnObject>()).Count(d => d.m_prefabName == "Stone_1");
                StandInStore.ApproveNextPurchase();
                UICamera.Notify(map.ModalCRMOffer.transform.Find("buyButton").gameObject, "OnClick", null);
                Assert.True(TestGame.Until(() => crm.GetOfferWithID("level_complete_stones") == null));
                Assert.Equal(stones + 3, GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Count(d => d.m_prefabName == "Stone_1"));
            }
            finally
            {
                if (crm.GetOfferWithID("level_complete_stones") != null) crm.ExpireOffer("level_complete_stones");
                foreach (string key in k_CrmKeys) GGServices.GetDB().Remove(key);
                StandInStore.Reset();
                LevelPlayTests.Leave();
            }
        }
    }
}

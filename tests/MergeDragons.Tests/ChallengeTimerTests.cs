using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// A challenge level (Level_Challenge_1, "Challenge?" in the sheet): its countdown (GGChallengeLevelController)
    /// starts as it starts playing, with its time limit (its Good time), shown on the HUD's level timer; when the time
    /// runs out the time-up banner shows and more time is offered; the cost of more time.
    public class ChallengeTimerTests
    {
        internal const string k_Level = "Level_Challenge_1";

        /// Entered from the world map; its start tip (Tip_Challenge_Stage1), which holds the clock, closed by its button.
        static GGChallengeLevelController Enter()
        {
            bool seen = TomeTip.TipsShownBefore.Contains("Tip_Challenge_Stage1");
            LevelPlayTests.Enter(k_Level);
            TomeTipWindowComponent window = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
            Assert.True(seen || window.IsShowing && window.m_bodyLabel.text == TomeTip.Tips["Tip_Challenge_Stage1"].CurrentStep.Text);
            if (window.IsShowing) LevelPlayTests.Click(window, "m_doneButton");
            if (!seen) TomeTip.TipsShownBefore.Remove("Tip_Challenge_Stage1");
            return Singleton<GGChallengeLevelController>.Instance;
        }

        /// Won by play (the Life Flower it asks for), its tally to its end and back to the map by its Done button.
        static void WinByPlay()
        {
            Level level = Game.Instance.CurrentLevel;
            LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), Board.Instance.LivingCells.First(c => !c.Occupied));
            Cell free = Board.Instance.LivingCells.First(c => !c.Occupied && LevelPlayTests.Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_2"));
            LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_2"), free);     // the Life Flower it asks for
            Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.PointsTally, 0.25f));
            FrameDriver.Run(60, 0.25f);     // the tally to its end
            Input.SetMouseButton(0, true);
            Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.BringHomeMenu));
            Input.SetMouseButton(0, false);
            LevelPlayTests.Click(InLevel_UIEventHandler.Instance.BringHomeMenu_Container.transform, "DoneButton");
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
        }

        /// Its place on the map tapped: its level panel, with the challenge's stages.
        static Component_NGUI_ChallengeUIHolder_v2 Panel()
        {
            WorldMapManager.Instance.OnWorldFinishedLoading();
            UICamera.Notify(WorldMapManager.Instance.GetLocationForLevelID(k_Level).gameObject, "OnClick", null);
            Assert.True(WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.IsShowingFor(k_Level));
            return WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.ChallengeLevelUI_v2;
        }

        static void Leave()
        {
            PopupManager.SceneExitCleanup();
            LevelPlayTests.Leave();
            Level.DeleteSaveFileAndBackup(k_Level);
        }

        [Fact]
        public void AChallengeLevelCountsDownOnTheTimerFromItsTimeLimit()
        {
            try
            {
                GGChallengeLevelController controller = Enter();
                Component_NGUI_LevelTimer timer = InLevel_UIEventHandler.Instance.LevelTimer;
                Assert.True(timer.gameObject.activeSelf);
                float left = controller.TimeLeftInSeconds;
                Assert.InRange(left, 55f, 60f);                 // its limit: one minute

                FrameDriver.Run(40, 0.5f);

                Assert.Equal(left - 20f, controller.TimeLeftInSeconds, 1);
                Assert.Equal(Component_NGUI_LevelTimer.FormatTimeSpan(controller.TimeLeftInSeconds), timer.TimerLabel.text);
                Assert.Equal(controller.TimeLeftInSeconds / 60f, timer.Slider.value, 2);
            }
            finally { Leave(); }
        }

        /// Won once by play, the challenge is played again at its second stage: its tip (Tip_Challenge_Stage2), closed
        /// by its button, and its Great time (45 s) on the clock.
        [Fact]
        public void AChallengeWonOnceIsPlayedAgainAtItsSecondStage()
        {
            LevelData data = LevelDataManager.LevelData[k_Level];
            SaveData_LevelStats kept = data.GetSaveDataObject();
            SaveData_BringHome bringHome = GGSaveLoad.LoadBringHomeData();
            bool seen = TomeTip.TipsShownBefore.Contains("Tip_Challenge_Stage2");
            try
            {
                Enter();
                WinByPlay();

                LevelPlayTests.Enter(k_Level);

                TomeTipWindowComponent window = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
                Assert.True(window.IsShowing);
                Assert.Equal(TomeTip.Tips["Tip_Challenge_Stage2"].CurrentStep.Text, window.m_bodyLabel.text);
                LevelPlayTests.Click(window, "m_doneButton");
                Assert.False(window.IsShowing);
                Assert.InRange(Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds, 40f, 45f);
            }
            finally
            {
                if (!seen) TomeTip.TipsShownBefore.Remove("Tip_Challenge_Stage2");
                Leave();
                GGSaveLoad.SaveLevelStats(kept, k_Level);
                data.LoadSaveFileData();
                if (bringHome != null) GGSaveLoad.SaveBringHomeData(bringHome); else GGSaveLoad.ClearBringHomeData();  // (the eggs the win chose)
            }
        }

        /// The challenge's level panel: its name, its three stages' times (its Good, Great and Epic times) and, once a
        /// stage is won by play (LevelData.TimesWon, kept in its stats), that stage's mark; its close button hides it.
        [Fact]
        public void TheChallengesPanelShowsItsNameItsStagesTimesAndTheWonStagesMark()
        {
            LevelData data = LevelDataManager.LevelData[k_Level];
            SaveData_LevelStats kept = data.GetSaveDataObject();
            SaveData_BringHome bringHome = GGSaveLoad.LoadBringHomeData();
            using var errors = new LoggedErrors();
            try
            {
                TestGame.Boot();
                FrameDriver.Run(1);        // (a world map loaded again by Boot starts in the frame)
                Component_NGUI_ChallengeUIHolder_v2 stages = Panel();
                Component_NGUI_LevelInfoPanel panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
                Assert.Equal("Challenge 1", panel.Label_LevelName.text);
                Assert.Equal(new[] { "1:00", "0:45", "0:30" }, stages.Label_TimeTargets.Select(l => l.text));
                Assert.DoesNotContain(stages.CompletedMarks, m => m.activeSelf);
                LevelPlayTests.Click(panel, "Transitioner/CloseButton");
                Assert.False(panel.IsShowingFor(k_Level));

                Enter();
                WinByPlay();
                data.LoadSaveFileData();        // (the stats as its save keeps them, as the next start reads them)

                Assert.Equal(new[] { true, false, false }, Panel().CompletedMarks.Select(m => m.activeSelf));
                Assert.Empty(errors.Messages);
            }
            finally
            {
                Leave();
                GGSaveLoad.SaveLevelStats(kept, k_Level);
                data.LoadSaveFileData();
                if (bringHome != null) GGSaveLoad.SaveBringHomeData(bringHome); else GGSaveLoad.ClearBringHomeData();
            }
        }

        [Fact]
        public void WhenTheTimeRunsOutMoreTimeIsOfferedAndRefusedTheLevelEnds()
        {
            bool tipSeen = TomeTip.TipsShownBefore.Contains("Tip_Challenge_Levels_Shop");
            if (!tipSeen) TomeTip.TipsShownBefore.Add("Tip_Challenge_Levels_Shop");    // (its shop tutorial done before)
            try
            {
                GGChallengeLevelController controller = Enter();
                Level level = Game.Instance.CurrentLevel;

                Assert.True(TestGame.Until(() => InLevel_UIEventHandler.Instance.TimeUpBanner.activeSelf, 0.5f));
                Assert.True(controller.IsTimeUp());
                Component_NGUI_ModalBuyTime modal = null;
                Assert.True(TestGame.Until(() => (modal = Object.FindObjectOfType<Component_NGUI_ModalBuyTime>()) != null));

                LevelPlayTests.Click(modal, "CancelButton");

                Assert.Equal(LevelStateID.Resetting, level.State);
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
            }
            finally
            {
                if (!tipSeen) TomeTip.TipsShownBefore.Remove("Tip_Challenge_Levels_Shop");
                Leave();
            }
        }

        [Fact]
        public void TimerTurnsRedAndOffersMoreTimeUnderAQuarter()
        {
            try
            {
                Enter();
                Component_NGUI_LevelTimer timer = InLevel_UIEventHandler.Instance.LevelTimer;
                timer.SetTimerValue(20f, 100f, false);
                Assert.Equal(Color.red, timer.sliderFill.color);
                Assert.True(timer.PlusButtonTransform.gameObject.activeSelf);
                Assert.Equal("20s", timer.TimerLabel.text);

                timer.SetTimerValue(40f, 100f, false);
                Assert.Equal(Color.yellow, timer.sliderFill.color);
                Assert.False(timer.PlusButtonTransform.gameObject.activeSelf);
            }
            finally { Leave(); }
        }

        [Fact]
        public void FirstTimeBoostIsFreeThenFiftyGemsDoublingUpToTwoHundred()
        {
            var player = new SaveData_PlayerData();
            GGChallengeLevelController.OnSave(player);
            try
            {
                GGChallengeLevelController controller = Enter();
                GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = false });
                Assert.Equal(0, controller.GetTimeBoostCost());

                GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = true });
                int[] costs = new int[4];
                for (int purchases = 0; purchases < 4; purchases++)
                {
                    controller.SetSavedData(10f, purchases);
                    costs[purchases] = controller.GetTimeBoostCost();
                }
                Assert.Equal(new[] { 50, 100, 200, 200 }, costs);

                var saved = new SaveData_PlayerData();
                GGChallengeLevelController.OnSave(saved);
                Assert.True(saved.HasReceivedFreeTimeBoost);
            }
            finally
            {
                Leave();
                GGChallengeLevelController.OnLoad(player);
            }
        }
    }
}

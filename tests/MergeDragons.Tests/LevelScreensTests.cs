using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The level's and the world map's screens that the player opens from the HUD: the level names on the map and in
    /// the level panel, the goal star's info panel, the to-win panel, the level options.
    public class LevelScreensTests
    {
        [Fact]
        public void TheMapsPlacesAndTheLevelPanelShowTheLevelsName()
        {
            TestGame.Boot();
            FrameDriver.Run(1);        // (a world map loaded again by Boot starts in the frame)
            WorldMapManager.Instance.OnWorldFinishedLoading();
            WorldMapLocation place = WorldMapManager.Instance.GetLocationForLevelID(LevelPlayTests.k_Level);
            Assert.Equal("Grasslands 1", place.TextToggler_LevelName.GetText());

            UICamera.Notify(place.gameObject, "OnClick", null);

            Component_NGUI_LevelInfoPanel panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
            Assert.True(panel.IsShowingFor(LevelPlayTests.k_Level));
            Assert.Equal("Grasslands 1", panel.Label_LevelName.text);
        }

        [Fact]
        public void TheWorldMapCountsTheLevelsLeftToUnlockTheCamp()
        {
            LevelData[] levels = LevelDataManager.LevelData.Values.ToArray();
            int[] won = levels.Select(l => l.TimesWon).ToArray();
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                // Three levels beaten, but not the one that unlocks the camp.
                string[] beaten = { "Level_Home", LevelPlayTests.k_Level, "Level_Grasslands_3" };
                foreach (LevelData l in levels) l.TimesWon = beaten.Contains(l.LevelID) ? 1 : 0;
                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                FrameDriver.Run(1);

                var reminder = WorldMap_UIEventHandler.Instance.transform.Find("ToUnlockCamp").GetComponent<Component_NGUI_ToUnlockCamp>();
                Assert.True(reminder.m_container.activeSelf);
                Assert.Equal("Beat 3 more levels to unlock your camp", reminder.m_label.text);
            }
            finally
            {
                for (int i = 0; i < levels.Length; i++) levels[i].TimesWon = won[i];
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void AGoalStarTappedShowsItsGoalInTheInfoPanelAndItsCloseButtonHidesIt()
        {
            try
            {
                Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;

                UICamera.Notify(hud.GoalButtons_Empty[0], "OnClick", null);

                GameObject info = hud.Universal_Goals_InfoPanel;
                Assert.True(info.activeInHierarchy);
                Assert.Equal(I2.Loc.ScriptLocalization.Script.Goal_QuestTitle + " 1", hud.Universal_Goals_GoalTitle.text);
                Goal goal = level.Data.ActiveStarGoals[0];
                Assert.Equal(goal.Text, goal.TimesToComplete == 1 ? hud.Universal_Goals_GoalTextWide.text : hud.Universal_Goals_GoalText.text);
                Assert.True(goal.EverViewed);

                LevelPlayTests.Click(info.transform, "CloseButton");
                Assert.True(TestGame.Until(() => !info.activeSelf));
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void HoldingTheToWinStarShowsWhatWinsTheLevel()
        {
            try
            {
                Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                Assert.True(hud.ToWinGoalStar.activeInHierarchy);

                UICamera.Notify(hud.ToWinGoalStar, "OnHover", true);
                Assert.True(hud.ToWinPanel.m_transitioner.IsShowing);
                Assert.Equal(level.Data.LevelCompletion_PrefabName, hud.ToWinPanel.m_drawnIcon_winObject.PrefabNameOfDrawnObject);

                UICamera.Notify(hud.ToWinGoalStar, "OnHover", false);
                Assert.False(hud.ToWinPanel.m_transitioner.IsShowing);
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void TheLevelOptionsTakeThePlayerBackToTheWorldMap()
        {
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                Transform hud = InLevel_UIEventHandler.Instance.transform;

                LevelPlayTests.Click(hud, "LevelOptionsButton");
                var options = hud.Find("LevelOptions").GetComponent<Component_NGUI_ModalLevelOptions>();
                Assert.True(options.m_uiTransitioner.IsShowing);
                FrameDriver.Run(2);
                LevelPlayTests.Click(options.transform, "WorldButton");

                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
            }
            finally { LevelPlayTests.Leave(); }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The camp's stars: the camp's goals (three chains of the goals sheet), met by merging in the camp, each the next of
    // its chain through the goal panel's next goal button; at 10 stars a timed bundle chest (BundleService) and an alarm
    // clock (GGAlarmClockManager) fall into the camp, and each opens its offer.
    public class CampStarRewardsTests
    {
        // What three of a kind merge into (the match recipes).
        static readonly Dictionary<string, string> s_MadeFrom = new Dictionary<string, string>
        {
            { "LifeFlower_2", "LifeFlower_1" }, { "LifeFlower_3", "LifeFlower_2" }, { "Coin_2", "Coin_1" },
            { "Chest_Coin_1", "Coin_2" }, { "Dragon_Fire_1", "Egg_Fire" },
        };

        [Fact]
        public void TenCampStarsEarnedByMergingBringTheTimedBundleChestAndTheAlarmClock()
        {
            LevelData camp = LevelDataManager.LevelData[HomeCampTests.k_Camp];
            List<Goal> goals = camp.AllStarGoals;
            SaveData_Goal[] kept = goals.Select(g => g.GetSaveDataObject()).ToArray();
            var alarms = new SaveData_PlayerData();
            GGAlarmClockManager.OnSave(alarms);
            GGAlarmClockManager.OnLoad(new SaveData_PlayerData { spawnedStarGoals = new List<int>(), purchasedAlarmIds = new List<string>(), totalSleepReduction = 0 });
            InLevel_UIEventHandler hud = null;
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                hud = InLevel_UIEventHandler.Instance;
                before = LevelPlayTests.OnBoard();
                goals.ForEach(g => g.Reset());      // (goals an earlier test met in the camp)
                camp.TryUpdateActiveGoalSetIfChainsExist();
                GoalManager.SetLevelGoalsTextAndState(camp.ActiveStarGoals, camp.LevelID);
                Assert.Equal(10, goals.Count);

                while (true)
                {
                    int star = camp.ActiveStarGoals.FindIndex(g => !g.Complete);
                    Goal goal = camp.ActiveStarGoals[star];
                    while (!goal.Complete) LevelPlayTests.MergeThreeOnFreeCells(s_MadeFrom[goal.PrefabName]);
                    if (camp.GoalsCompleteInAllChains == 10) break;
                    Assert.Equal(0, LevelPlayTests.Count("TimedBundleChest_1") + LevelPlayTests.Count("Alarm_Bonus_0"));
                    Assert.True(TestGame.Until(() => hud.GoalButtons_Full[star].activeSelf));
                    LevelPlayTests.TakeDownNew(before);     // the merged objects and the goal's reward star
                    UICamera.Notify(hud.GoalButtons_Full[star], "OnClick", null);
                    if (hud.Universal_Goals_NextGoalButton.activeSelf)
                    {
                        UICamera.Notify(hud.Universal_Goals_NextGoalButton, "OnClick", null);
                        Assert.False(camp.ActiveStarGoals.Single(g => g.ChainID == goal.ChainID).Complete);
                    }
                    LevelPlayTests.Click(hud, "Universal_Goals_InfoPanel/CloseButton");
                }

                DrawnObject[] fallen = LevelPlayTests.OnBoard().Where(o => o.Definition.PrefabName == "TimedBundleChest_1" || o.Definition.PrefabName == "Alarm_Bonus_0").ToArray();
                Assert.Equal(2, fallen.Length);
                FrameDriver.Run(2);
                fallen.Single(o => o.Definition.PrefabName == "TimedBundleChest_1").Tapped();
                Assert.True(hud.ModalTimedBundle.transitioner.IsShowing);
                LevelPlayTests.Click(hud.ModalTimedBundle, "CloseButton");
                Assert.False(hud.ModalTimedBundle.transitioner.IsShowing);
                fallen.Single(o => o.Definition.PrefabName == "Alarm_Bonus_0").Tapped();
                Assert.True(hud.ModalTimedBonus.m_transitioner.IsShowing);
                LevelPlayTests.Click(hud.ModalTimedBonus, "CloseButton");
                Assert.False(hud.ModalTimedBonus.m_transitioner.IsShowing);
            }
            finally
            {
                if (before != null) LevelPlayTests.TakeDownNew(before);
                for (int i = 0; i < goals.Count; i++) { goals[i].Reset(); goals[i].InitFromSaveData(kept[i]); }
                camp.TryUpdateActiveGoalSetIfChainsExist();
                GGServices.GetGameStatsService().Update("hometotalstar", camp.GoalsCompleteInAllChains);
                GGServices.GetBundleService().StopBundleTimer("timedbundlechest_1");
                GGServices.GetDB().Remove("timedbundlechest_1");
                GGAlarmClockManager.OnLoad(alarms);
                LevelPlayTests.Leave();
            }
        }
    }
}

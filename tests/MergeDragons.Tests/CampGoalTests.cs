using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The camp's goals (the Level_Home rows of the goals sheet): the HUD shows the active ones, and making what a
    // goal asks for completes it, and a completed goal drops the camp's goal reward star on the board (a purple star
    // while the 8-hour cycle has some left).
    public class CampGoalTests
    {
        /// The camp entered with its first goal active and not yet met (as the bring-home menu readies the camp's goals
        /// before a player's first camp); the goal, and the objects the test made, are put back afterwards.
        static void InCampWithGoal(System.Action<Goal, LevelData> test)
        {
            LevelData data = LevelDataManager.LevelData[HomeCampTests.k_Camp];
            Goal goal = GoalManager.AllGoals.Single(g => g.LocalID == "Home_Create_LifeFlower_3");
            bool wasComplete = goal.Complete;         // a Life Flower an earlier test made in the camp
            DrawnObject[] before = null;
            try
            {
                goal.Reset();
                GoalManager.InitActiveGoalsWithSaveFileData(HomeCampTests.k_Camp);
                data.TryUpdateActiveGoalSetIfChainsExist();
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                test(goal, data);
            }
            finally
            {
                if (before != null) LevelPlayTests.TakeDownNew(before);
                goal.Reset();
                if (wasComplete) goal.ForceComplete();
                data.TryUpdateActiveGoalSetIfChainsExist();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void MakingWhatACampGoalAsksForCompletesIt()
        {
            InCampWithGoal((goal, data) =>
            {
                Assert.Contains(goal, data.ActiveStarGoals);
                Assert.False(goal.Complete);
                Assert.True(InLevel_UIEventHandler.Instance.GoalButtons_Empty[goal.UIIndex].activeSelf);

                LevelPlayTests.MergeThreeOnFreeCells("LifeFlower_2");      // the Life Flower the goal asks for

                Assert.True(goal.Complete);
            });
        }

        [Fact]
        public void ACampGoalSkippedFromTheConsoleDropsItsRewardStar()
        {
            InCampWithGoal((goal, data) =>
            {
                PurpleStarManager.InitFromSaveData(null);      // a new cycle: three purple stars left

                ConsoleCommands.SkipQuestFromChain(data.ActiveStarGoals.IndexOf(goal));

                Assert.True(goal.Complete);
                Assert.True(TestGame.Until(() => LevelPlayTests.Count("Purple_Star_1") == 1));
                Assert.Equal(0, LevelPlayTests.Count("FallenStar_1"));
            });
        }
    }
}

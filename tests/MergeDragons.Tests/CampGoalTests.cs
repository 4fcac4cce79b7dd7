using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The camp's goals (the Level_Home rows of the goals sheet): the HUD shows the active ones, and making what a
    // goal asks for completes it.
    public class CampGoalTests
    {
        [Fact]
        public void MakingWhatACampGoalAsksForCompletesIt()
        {
            Goal goal = null;
            DrawnObject[] before = null;
            try
            {
                // As the bring-home menu readies the camp's goals before a player's first camp.
                GoalManager.InitActiveGoalsWithSaveFileData(HomeCampTests.k_Camp);
                Level camp = LevelPlayTests.Enter(HomeCampTests.k_Camp);
                goal = camp.Data.ActiveStarGoals.Single(g => g.LocalID == "Home_Create_LifeFlower_3");
                Assert.False(goal.Complete);
                Assert.True(InLevel_UIEventHandler.Instance.GoalButtons_Empty[goal.UIIndex].activeSelf);

                before = LevelPlayTests.OnBoard();
                // Three Life Flower Buds side by side on free cells make the Life Flower the goal asks for.
                Cell a = Board.Instance.LivingCells.First(c => c.EmptyAndAlive && LevelPlayTests.Neighbors(c).Count(n => n != null && n.EmptyAndAlive) >= 2);
                Cell[] next = LevelPlayTests.Neighbors(a).Where(n => n != null && n.EmptyAndAlive).Take(2).ToArray();
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_2"), next[0]);
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_2"), next[1]);
                Assert.False(goal.Complete);

                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_2"), a);

                Assert.True(goal.Complete);
            }
            finally
            {
                if (before != null) LevelPlayTests.TakeDownNew(before);
                goal?.Reset();
                LevelDataManager.LevelData[HomeCampTests.k_Camp].TryUpdateActiveGoalSetIfChainsExist();
                LevelPlayTests.Leave();
            }
        }
    }
}

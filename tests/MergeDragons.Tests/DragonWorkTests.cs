using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Dragons at work on the board (Monster): a dragon dropped on a life flower (which has a harvest time and loot in
    /// its definition) harvests it and drops what it gave; a dragon near a Zomblin (Enemy) fights it off.
    public class DragonWorkTests
    {
        [Fact]
        public void ADragonDroppedOnALifeFlowerHarvestsIt()
        {
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                DrawnObject flower = LevelPlayTests.OnBoard().First(o => o.Definition.PrefabName == "LifeFlower_1");
                var dragon = (Monster)DrawnObject.Create("Dragon_Fire_1");
                dragon.SetRootPosition(flower.X, flower.Y);
                Assert.True(flower.IsHarvestable);
                Assert.True(TestGame.Until(() => dragon.MonsterState == MonsterStateID.Idle, 0.25f));

                dragon.StartingDrag();
                dragon.SetRootPosition(flower.m_metaCell.Center.x, flower.m_metaCell.Center.y);
                dragon.PlayerDroppedFromDrag();

                Assert.Equal(MonsterStateID.Harvest, dragon.MonsterState);
                Assert.True(TestGame.Until(() => dragon.GetProgressBar() && dragon.GetProgressBar().gameObject.activeInHierarchy && dragon.GetProgressBar().ProgressBarSlider.value > 0.5f, 0.25f));   // its meter shows and fills
                // what it gave, carried off and dropped (on the board or, with no free cell, in a loot bubble)
                Assert.True(TestGame.Until(() => Object.FindObjectsOfType<DrawnObject>().Any(o => o.Definition != null && o.Definition.PrefabName == "Coin_1"), 0.25f));
                Assert.True(flower.Verify());                   // a flower gives again and again
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void ADragonNearAZomblinFightsItOff()
        {
            Monster dragon = null;
            try
            {
                LevelPlayTests.Enter(EnemyTests.k_Level);
                Assert.True(TestGame.Until(() => Enemy.Enemies.Count > 0, 0.25f));      // the level's first Zomblin, out of its cave
                Enemy zomblin = Enemy.Enemies[0];
                int reported = Fabric.Crashlytics.Crashlytics.Exceptions.Count;
                dragon = (Monster)DrawnObject.Create("Dragon_Fire_1");
                dragon.SetRootPosition(zomblin.X + 1f, zomblin.Y);

                Assert.True(TestGame.Until(() => dragon.MonsterState == MonsterStateID.Attack && dragon.EnemyTarget == zomblin, 0.25f));
                Assert.True(TestGame.Until(() => !Enemy.Enemies.Contains(zomblin), 0.25f));

                Assert.True(zomblin.Killed);
                Assert.DoesNotContain(Fabric.Crashlytics.Crashlytics.Exceptions.Skip(reported), e => e.Reason.Contains("Dragon_Fire_1"));   // (its attack range is in its data)
            }
            finally
            {
                if (dragon) dragon.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
                Level.DeleteSaveFileAndBackup(EnemyTests.k_Level);
            }
        }
    }
}

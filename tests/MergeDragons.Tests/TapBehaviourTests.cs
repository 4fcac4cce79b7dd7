using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // An object's tap behaviour (Component_OnTapBehavior, from its Tap: columns): each tap drops its loot, and the
    // last of its taps ends it when its data says it dies on tap.
    public class TapBehaviourTests
    {
        [Fact]
        public void AChestThatDiesOnTapGoesWithItsLastTap()
        {
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject chest = DrawnObject.CreateInFreeCell("Chest_Coin_1");
                FrameDriver.Run(2);
                Assert.Equal(3, chest.m_tapsLeft);

                for (int i = 0; i < 3; i++) chest.Tapped();

                Assert.Equal(0, chest.m_tapsLeft);
                Assert.True(TestGame.Until(() => !chest || !LevelPlayTests.OnBoard().Contains(chest)));
            }
            finally
            {
                if (before != null) LevelPlayTests.TakeDownNew(before);     // the coins it dropped
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void AnUnknownObjectInATapsLootIsReportedAndTheTapGivenBack()
        {
            DrawnObject[] before = null;
            LootTable loot = LootTable.LootTables["Loot_Chest_Coin_1"];
            var items = loot.Items.ToArray();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject chest = DrawnObject.CreateInFreeCell("Chest_Coin_1");
                FrameDriver.Run(2);
                loot.Items.Clear();
                loot.Items.Add(new LootTablePair("Coin_Unknown", null, 1f));    // a name the sheets and prefabs lack
                int reported = Fabric.Crashlytics.Crashlytics.Exceptions.Count;

                chest.Tapped();

                Assert.Contains(Fabric.Crashlytics.Crashlytics.Exceptions.Skip(reported), e => e.Reason == "DrawnObject.Create could not create prefab: Coin_Unknown");
                Assert.Equal(3, chest.m_tapsLeft);
                Assert.Equal(before.Length + 1, LevelPlayTests.OnBoard().Length);
            }
            finally
            {
                loot.Items.Clear();
                loot.Items.AddRange(items);
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Objects with a behaviour of their own in a level: the level's tome (its Tome Tip column), tapped for its tip, with
    /// the help arrow pointing at it; a nest, whose eggs drop one a tap and whose tap count shows on it; the wind loot of
    /// the level's row, blown across the board.
    public class InLevelObjectTests
    {
        [Fact]
        public void TappingTheLevelsTomeShowsItsTipAndPutsAwayItsArrow()
        {
            LevelData data = LevelDataManager.LevelData[LevelPlayTests.k_Level];
            TomeTip tip = TomeTip.Tips["Tip_Welcome"];
            bool shown = TomeTip.TipsShownBefore.Remove("Tip_Welcome"), viewed = tip.EverViewed;
            tip.EverViewed = false;
            data.ShowArrowOnTomeTip = true;
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                DrawnObject tome = LevelPlayTests.OnBoard().Single(o => o.Definition.PrefabName == "TomeTip_1");     // its map's
                Component_TomeTipObj tomeTip = tome.GetComponent<Component_TomeTipObj>();
                Assert.True(tomeTip.m_bouncingArrow.activeSelf);
                Assert.True(tome.ObjContainer.m_object.activeSelf);     // its question mark, the tip not yet viewed

                tome.Tapped();

                TomeTipWindowComponent window = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
                Assert.True(window.IsShowing);
                Assert.Equal(tip.CurrentStep.Text, window.m_bodyLabel.text);
                Assert.False(tomeTip.m_bouncingArrow.activeSelf);
                SettingsScreenTests.Click(window.m_doneButton);
                Assert.True(tip.EverViewed);
                Assert.False(tome.ObjContainer.m_object.activeSelf);
                Assert.Contains(tome, LevelPlayTests.OnBoard());           // the tip is not deleted on done
            }
            finally
            {
                data.ShowArrowOnTomeTip = false;
                tip.EverViewed = viewed;
                if (!shown) TomeTip.TipsShownBefore.Remove("Tip_Welcome");
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void ANestDropsAnEggATapAndShowsTheEggsItHasLeft()
        {
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject nest = DrawnObject.CreateInFreeCell("Dragon_Fire_Nest");
                FrameDriver.Run(2);
                GameObject[] eggs = nest.GetComponent<Component_Nest>().m_eggGameObjectRenderers;
                Assert.Equal(3, eggs.Count(e => e.activeSelf));
                int count = LevelPlayTests.Count("Egg_Fire");

                nest.Tapped();

                Assert.Equal(count + 1, LevelPlayTests.Count("Egg_Fire"));
                Assert.Equal(2, eggs.Count(e => e.activeSelf));
                Assert.Equal("2", nest.GetComponent<Component_ObjectLabel>().Text);
                // Its last egg: the nest is empty and goes.
                nest.Tapped();
                nest.Tapped();
                Assert.Equal(count + 3, LevelPlayTests.Count("Egg_Fire"));
                Assert.Equal(0, eggs.Count(e => e.activeSelf));
                Assert.Equal("", nest.GetComponent<Component_ObjectLabel>().Text);
                Assert.True(TestGame.Until(() => !nest || !LevelPlayTests.OnBoard().Contains(nest)));
            }
            finally
            {
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TheLevelsWindLootBlowsAcrossTheBoardForThePlayerToCatch()
        {
            try
            {
                Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
                Assert.NotNull(level.Data.WindLootData);
                Component_WindCarried blown = null;
                Assert.True(TestGame.Until(() => (blown = Object.FindObjectOfType<Component_WindCarried>()) != null, 0.25f));
                DrawnObject coin = blown.GetComponent<DrawnObject>();
                Assert.Equal("Coin_2", coin.Definition.PrefabName);
                // Not caught, the wind takes it away past the board.
                Assert.True(TestGame.Until(() => !coin, 0.25f));

                // The next gust's loot, caught and dropped on the land, stays there.
                Assert.True(TestGame.Until(() => (blown = Object.FindObjectOfType<Component_WindCarried>()) != null, 0.25f));
                coin = blown.GetComponent<DrawnObject>();
                Cell free = Board.Instance.LivingCells.Single(c => !c.Occupied);
                LevelPlayTests.DragOnto(coin, free);
                FrameDriver.Run(120);
                Assert.Same(coin, free.Occupant);
                Assert.True((coin.Position2D - (Vector2)free.Center).magnitude < 0.05f);
            }
            finally { LevelPlayTests.Leave(); }
        }
    }
}

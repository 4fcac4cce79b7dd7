using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Dragons and their homes in the camp (Monster's autonomous actions, Component_MonsterHome): a dragon out of work
    /// capacity walks to a home and sleeps there, under a sleep meter, until its sleep is done, the player comes back
    /// to the game after it, or a rewarded video wakes it; the console's SleepAll / WakeAll send every dragon in and out.
    public class DragonSleepTests
    {
        /// The camp with a dragon home put in it; afterwards every dragon out of the home, the home taken away.
        static void WithAHome(System.Action<Component_MonsterHome> test)
        {
            var tipsShown = new System.Collections.Generic.List<string>(TomeTip.TipsShownBefore);
            CampShopTests.InCamp(() =>
            {
                Component_MonsterHome home = DrawnObject.CreateInFreeCell("MonsterHouse_1").Home;
                FrameDriver.Run(2);
                try { test(home); }
                finally
                {
                    ConsoleCommands.WakeAll();
                    TomeTip.TipsShownBefore.Clear();
                    TomeTip.TipsShownBefore.AddRange(tipsShown);
                }
            });
        }

        static bool AllAsleepIn(Component_MonsterHome home)
        {
            return Monster.Monsters.All(m => m.HomeCurrentlyInside == home && home.Sleepers.Contains(m));
        }

        [Fact]
        public void ATiredDragonGoesHomeAndSleepsUntilItsSleepIsDone()
        {
            WithAHome(home =>
            {
                var dragon = (Monster)DrawnObject.CreateInFreeCell("Dragon_Fire_1");
                FrameDriver.Run(2);
                dragon.m_workCapacityLeft = 0;

                Assert.True(TestGame.Until(() => home.Sleepers.Contains(dragon)));
                Assert.Same(home, dragon.HomeCurrentlyInside);
                Assert.False(dragon.Root.activeSelf);
                Assert.DoesNotContain(dragon, Monster.ActiveMonsters);
                FrameDriver.Run(2);
                var meter = home.m_drawnObject.GetProgressBar().ProgressBar.GetComponent<Component_ProgressMeterRider>();
                Assert.Contains(I2.Loc.ScriptLocalization.Script.Sleeping, meter.OptionalLabel_1.text);

                // Its sleep time passes (and that of a dragon asleep before it).
                Assert.True(TestGame.Until(() => { home.sleepAppointmentFinishTime?.ResetTo(0); return !home.Sleepers.Contains(dragon); }));

                Assert.DoesNotContain(dragon, home.Sleepers);
                Assert.Null(dragon.HomeCurrentlyInside);
                Assert.True(dragon.Root.activeSelf);
                Assert.Contains(dragon, Monster.ActiveMonsters);
                Assert.True(dragon.m_workCapacityLeft >= dragon.MonsterDef.WorkCapacity);
                Assert.True(home.m_drawnObject.GetProgressBar() == null);
            });
        }

        [Fact]
        public void SleepAllSendsEveryDragonHomeAndWakeAllBringsThemOut()
        {
            WithAHome(home =>
            {
                ConsoleCommands.SleepAll(true);
                Assert.True(TestGame.Until(() => AllAsleepIn(home)));
                Assert.Empty(Monster.ActiveMonsters);

                ConsoleCommands.WakeAll();

                Assert.False(DEBUG.ForceAllMonstersToSleep);
                Assert.Empty(home.Sleepers);
                Assert.All(Monster.Monsters, m => Assert.Null(m.HomeCurrentlyInside));
                Assert.Equal(Monster.Monsters.Count, Monster.ActiveMonsters.Count);
            });
        }

        [Fact]
        public void TheDragonsAsleepInTheCampAreAsleepThereWhenItLoadsAgain()
        {
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                DrawnObject.CreateInFreeCell("MonsterHouse_1");
                ConsoleCommands.SleepAll(true);
                Assert.True(TestGame.Until(() => AllAsleepIn(Component_MonsterHome.GetAllMonsterHomes().Single())));
                ConsoleCommands.SleepAll(false);
                int sleepers = Monster.Monsters.Count;

                HomeCampTests.ReturnToTheCamp();

                Component_MonsterHome home = Component_MonsterHome.GetAllMonsterHomes().Single();
                Assert.Equal(sleepers, home.Sleepers.Count);
                Assert.All(home.Sleepers, m => Assert.Same(home, m.HomeCurrentlyInside));
                Assert.Empty(Monster.ActiveMonsters);
            }
            finally
            {
                ConsoleCommands.WakeAll();
                foreach (Component_MonsterHome left in Component_MonsterHome.GetAllMonsterHomes() ?? new System.Collections.Generic.List<Component_MonsterHome>())
                    left.m_drawnObject.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void BackInTheGameTheDragonsWhoseSleepPassedMeanwhileWakeUp()
        {
            WithAHome(home =>
            {
                DrawnObject.CreateInFreeCell("Dragon_Fire_1");
                ConsoleCommands.SleepAll(true);
                Assert.True(TestGame.Until(() => AllAsleepIn(home)));
                ConsoleCommands.SleepAll(false);
                int sleepers = home.Sleepers.Count;
                // Away for the first sleeper's time and one more sleep.
                home.sleepAppointmentFinishTime.ResetTo(-(int)home.SleepSeconds - 1);

                FrameDriver.Pause(false);

                Assert.Equal(sleepers - 2, home.Sleepers.Count);
                Assert.Equal(2, Monster.ActiveMonsters.Count);
            });
        }

        [Fact]
        public void WithEveryDragonAsleepARewardedVideoWakesTheBestOne()
        {
            var player = Game.Instance.player;
            int watched = player.rvDragonSleepWatchCount;
            long watchedAt = player.rvDragonSleepWatchTime;
            try
            {
                WithAHome(home =>
                {
                    Assert.True(ServiceBoot.RunUntil(GGAds.CanShowRewardedVideo));
                    ConsoleCommands.SleepAll(true);
                    Assert.True(TestGame.Until(() => AllAsleepIn(home) && home.m_drawnObject.GetProgressBar() != null));
                    ConsoleCommands.SleepAll(false);
                    var bar = home.m_drawnObject.GetProgressBar().ProgressBar.GetComponent<Component_SleepingBar>();
                    Assert.Same(bar, Component_SleepingBar.activeRewardedVideoButton);
                    Monster best = home.GetBestMonster();

                    bar.OnRewardedButtonClicked();
                    Component_WakeDragon popup = InLevel_UIEventHandler.Instance.wakeDragonPopup;
                    Assert.True(popup.transition.IsShowing);
                    Assert.Contains(best.MonsterDef.WorkCapacity.ToString(), popup.dragonDescriptionLabel.text);
                    popup.OnConfirm();

                    Assert.True(ServiceBoot.RunUntil(() => best.HomeCurrentlyInside == null));
                    Assert.Contains(best, Monster.ActiveMonsters);
                    Assert.False(popup.transition.IsShowing);
                    Assert.Equal(watched + 1, player.rvDragonSleepWatchCount);
                });
            }
            finally
            {
                player.rvDragonSleepWatchCount = watched;
                player.rvDragonSleepWatchTime = watchedAt;
            }
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.Framework.Context;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Dragons and their homes in the camp (Monster's autonomous actions, Component_MonsterHome): a dragon out of work
    /// capacity walks to a home and sleeps there, under a sleep meter, until its sleep is done, the player comes back
    /// to the game after it, or a rewarded video wakes it; the console's SleepAll / WakeAll send every dragon in and out.
    public class DragonSleepTests
    {
        /// The camp with a dragon home put in it; afterwards every dragon out of the home, the home and the dragons that
        /// the test made taken away (never the camp's own), the camp left as the player leaves it.
        static void WithAHome(System.Action<Component_MonsterHome> test)
        {
            var tipsShown = new System.Collections.Generic.List<string>(TomeTip.TipsShownBefore);
            Wallet wallet = Wallet.Take();
            DrawnObject home = null;
            Monster[] campDragons = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                campDragons = Object.FindObjectsOfType<Monster>();
                home = DrawnObject.CreateInFreeCell("MonsterHouse_1");
                FrameDriver.Run(2);
                test(home.Home);
            }
            finally
            {
                ConsoleCommands.WakeAll();
                foreach (Monster made in Object.FindObjectsOfType<Monster>()) if (campDragons != null && !campDragons.Contains(made)) made.DestroyDrawnObject_Immediate();
                if (home) home.DestroyDrawnObject_Immediate();
                TomeTip.TipsShownBefore.Clear();
                TomeTip.TipsShownBefore.AddRange(tipsShown);
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                wallet.Put();
            }
        }

        static bool AllAsleepIn(Component_MonsterHome home)
        {
            return Monster.Monsters.All(m => m.HomeCurrentlyInside == home && home.Sleepers.Contains(m));
        }

        [Fact]
        public void TheCampsBestHomeIsOnItsBoardAndGivesThatHomesSleepDiscount()
        {
            WithAHome(home =>
            {
                Assert.Equal("MonsterHouse_1", LevelDataManager.GetIdOfBestHome());
                Assert.Equal((int)MatchObjectDefinition.Definitions["MonsterHouse_1"].FloatRegister3, LevelDataManager.GetBestHomeDiscount());
            });
        }

        [Fact]
        public void ATiredDragonGoesHomeAndSleepsUntilItsSleepIsDone()
        {
            WithAHome(home =>
            {
                Monster dragon = PutToSleep(home);
                Assert.Same(home, dragon.HomeCurrentlyInside);
                Assert.False(dragon.Root.activeSelf);
                Assert.DoesNotContain(dragon, Monster.ActiveMonsters);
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

        /// A dragon out of work capacity, asleep in the home under its sleep meter.
        static Monster PutToSleep(Component_MonsterHome home)
        {
            var dragon = (Monster)DrawnObject.CreateInFreeCell("Dragon_Fire_1");
            FrameDriver.Run(2);
            dragon.m_workCapacityLeft = 0;
            Assert.True(TestGame.Until(() => home.Sleepers.Contains(dragon) && home.m_drawnObject.GetProgressBar() != null));
            return dragon;
        }

        [Fact]
        public void TheSleepMetersSpeedUpWakesTheSleepersForGemsWithBonusEnergy()
        {
            WithAHome(home =>
            {
                Monster dragon = PutToSleep(home);
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 100;

                SettingsScreenTests.Click(home.m_drawnObject.GetProgressBar().SpeedUpButton.gameObject);
                LevelPlayTests.Click(PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null), "m_confirmButton");
                FrameDriver.Run(2);

                Assert.Empty(home.Sleepers);
                Assert.Contains(dragon, Monster.ActiveMonsters);
                Assert.True(dragon.m_workCapacityLeft > dragon.MonsterDef.WorkCapacity);
                Assert.True(Currencies.GetCurrencyAmount(CurrencyID.Premium) < 100);
            });
        }

        [Fact]
        public void InTheManualWakeTestTheHomesWakeControlWakesItsDragons()
        {
            Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED, true, true);
            try
            {
                WithAHome(home =>
                {
                    Monster dragon = PutToSleep(home);
                    Component_DragonSleepControl control = Object.FindObjectsOfType<Component_DragonSleepControl>().Single(c => c.Home == home);
                    Assert.True(control.gameObject.activeSelf);

                    control.Event_WakeClicked();

                    Assert.Empty(home.Sleepers);
                    Assert.Contains(dragon, Monster.ActiveMonsters);
                });
            }
            finally
            {
                Context.GetInstance().RemoveData("mdsettingsctx", ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED);
                Component_MonsterHome.FocusedHome = null;
            }
        }

        [Fact]
        public void RelaxAllSendsDragonsToRestInAHomeAndTappingItLetsOneOut()
        {
            WithAHome(home =>
            {
                ConsoleCommands.RelaxAll(true);
                // A relaxer may be let out by chance (Component_MonsterHome.Update_Relaxers) in the frame it went in; the
                // "Dragons Chill" tip its going in brings then holds the camp still until the player closes it by its button.
                TomeTipWindowComponent tip = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
                Assert.True(TestGame.Until(() =>
                {
                    if (home.Relaxers.Count == 0 && tip.IsShowing) LevelPlayTests.Click(tip, "m_doneButton");
                    return home.Relaxers.Count > 0;
                }));
                Monster relaxer = home.Relaxers[0];
                Assert.False(relaxer.Root.activeSelf);

                home.m_drawnObject.Tapped();

                Assert.DoesNotContain(relaxer, home.Relaxers);
                Assert.Null(relaxer.HomeCurrentlyInside);
                Assert.True(relaxer.Root.activeSelf);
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

                    LevelPlayTests.Click(bar, "rewardedVideoButton");
                    Component_WakeDragon popup = InLevel_UIEventHandler.Instance.wakeDragonPopup;
                    Assert.True(popup.transition.IsShowing);
                    Assert.Contains(best.MonsterDef.WorkCapacity.ToString(), popup.dragonDescriptionLabel.text);
                    LevelPlayTests.Click(popup.transition, "ConfirmButton");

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

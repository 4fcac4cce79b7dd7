using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The developer console's economy and meta commands (ConsoleCommands' public static methods, as the
    /// console calls them): currencies and caps, the energy timer, the test purchase, the rating dialogs, the shop,
    /// victory chest and daily pass resets, the tutorial, the timers, the camera switches and deleting all saves.</summary>
    public class ConsoleMetaCommandsTests
    {
        [Fact]
        public void CurrencyCommandsSetAmountsRaisingCapsAndCapCommandsCutAmounts()
        {
            TestGame.Boot();
            Wallet wallet = Wallet.Take();
            try
            {
                Currencies.CurrencyCaps[CurrencyID.Emblems] = 100;
                Currencies.CurrencyCaps[CurrencyID.Stone] = 100;
                Currencies.CurrencyCaps[CurrencyID.Energy] = 20;
                ConsoleCommands.SetCoins(250);
                ConsoleCommands.SetStone(7);
                ConsoleCommands.SetPremium(1234);
                ConsoleCommands.SetEnergy(40);

                Assert.Equal(new[] { 250, 7, 1234, 40 }, new[] { Currencies.Emblems, Currencies.Stone, Currencies.Premium, Currencies.Energy });
                Assert.Equal(new[] { 250, 100, 40 }, new[] { Currencies.CurrencyCaps[CurrencyID.Emblems], Currencies.CurrencyCaps[CurrencyID.Stone], Currencies.CurrencyCaps[CurrencyID.Energy] });

                ConsoleCommands.SetCapCoins(60);
                ConsoleCommands.SetCapStone(300);
                Assert.Equal(60, Currencies.CurrencyCaps[CurrencyID.Emblems]);
                Assert.Equal(60, Currencies.Emblems); // cut down to the new cap
                Assert.Equal(300, Currencies.CurrencyCaps[CurrencyID.Stone]);
                Assert.Equal(7, Currencies.Stone);
            }
            finally { wallet.Put(); }
        }

        [Fact]
        public void EnergySecondsLeftMovesTheAppointmentAndADueOneCreditsACharge()
        {
            TestGame.Boot();
            Wallet wallet = Wallet.Take();
            // (the world map's appointment keeper, which the command asks to update at once)
            try
            {
                Currencies.CurrencyCaps[CurrencyID.Energy] = 20;
                Currencies.CurrencyAmounts[CurrencyID.Energy] = 5;

                ConsoleCommands.SetEnergySecsLeft(0);
                Assert.Equal(6, Currencies.Energy);
                Assert.InRange(Currencies.s_nextEnergyTime.SecondsLeft, Currencies.k_energyEveryNSeconds - 2, Currencies.k_energyEveryNSeconds);

                ConsoleCommands.SetEnergySecsLeft(90);
                Assert.Equal(6, Currencies.Energy);
                Assert.InRange(Currencies.s_nextEnergyTime.SecondsLeft, 88, 90);

                TimeStamp next = Currencies.s_nextEnergyTime;
                ConsoleCommands.SetLifeSecsLeft(10); // the life currency is gone: nothing changes
                Assert.Same(next, Currencies.s_nextEnergyTime);
                Assert.Equal(6, Currencies.Energy);
            }
            finally
            {
                wallet.Put();
            }
        }

        [Fact]
        public void TestPurchaseBuysTheTestPackThroughBillingUnpaidAndAnUnknownPackNothing()
        {
            TestGame.Boot();
            Assert.True(Billing.Ready);
            int gems = Currencies.Premium, purchases = StandInStore.Purchases.Count;
            try
            {
                ConsoleCommands.TestPurchase();
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                Assert.Equal("tiny", StandInStore.Purchases.Last().ProductId);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Equal(gems, Currencies.Premium);

                ConsoleCommands.TestPurchase("S11_no_such_pack");
                FrameDriver.Run(3);
                Assert.DoesNotContain(StandInStore.Purchases, p => p.ProductId == "S11_no_such_pack");
            }
            finally { PopupManager.SceneExitCleanup(); }
        }

        [Fact]
        public void RatingCommandsPromptShowThePreRateDialogAndResetADecline()
        {
            TestGame.Boot();
            PopupModalsTests.CloseAll();
            UniRate rate = UniRate.Instance;
            int uses = rate.usesUntilPrompt;
            float days = rate.daysUntilPrompt;
            // the 24 levels won that the rating prompt waits for
            var won = Enumerable.Range(0, 24).Select(i => "S11_Won_" + i).ToList();
            foreach (string id in won)
            {
                var level = (LevelData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(LevelData));
                level.TimesWon = 1;
                LevelDataManager.LevelData[id] = level;
            }
            Func<int> preRates = () => Object.FindObjectsOfType<Component_NGUI_ModalDialog2ButtonPlain>().Count(d => d.Header.text == I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Title);
            try
            {
                int shown = rate.PromptsShown;
                ConsoleCommands.ShowRatingDialog();
                Assert.Equal(shown + 1, rate.PromptsShown);

                ConsoleCommands.ShowPreRateDialog();
                FrameDriver.Run(2);
                Assert.Equal(1, preRates());
                PopupModalsTests.CloseAll();

                rate.usesUntilPrompt = 0;
                rate.daysUntilPrompt = 0;
                PlayerPrefs.SetString("UniRateDeclinedVersion", Application.version);
                ConsoleCommands.TryShowRatingDialog();
                FrameDriver.Run(2);
                Assert.Equal(0, preRates()); // declined: not asked again

                ConsoleCommands.ResetRatingDialog();
                Assert.Equal("", PlayerPrefs.GetString("UniRateDeclinedVersion", ""));
                ConsoleCommands.TryShowRatingDialog();
                FrameDriver.Run(2);
                Assert.Equal(1, preRates());
            }
            finally
            {
                foreach (string id in won) LevelDataManager.LevelData.Remove(id);
                rate.usesUntilPrompt = uses;
                rate.daysUntilPrompt = days;
                rate.Reset();
                PopupModalsTests.CloseAll();
            }
        }

        [Fact]
        public void ShopAndVictoryChestResetsClearThePlayersRecordsAndSaveThem()
        {
            TestGame.Boot();
            var unlocks = new List<string>(ShopSaveManager.PlayerActivatedUnlocks);
            var packs = new List<string>(ShopSaveManager.HardCoinIDsPurchased);
            var timed = new List<SaveData_TimedShopEntry>(ShopSaveManager.SmartTimedShopEntries);
            VictoryChestVO[] chests = VictoryChestManager.chestsInventory;
            try
            {
                ShopSaveManager.NewUnlockActivated("S11_Unlock");
                ShopSaveManager.HardCoinPurchaseMade(new PremiumCurrencyPackDefinition { SaveID = "S11_Pack" });
                ShopSaveManager.SmartTimedShopEntries.Add(new SaveData_TimedShopEntry { m_timedShopId = "S11_Timed" });
                VictoryChestManager.chestsInventory = new[] { new VictoryChestVO { m_chestPrefabName = "S11_Chest" }, new VictoryChestVO(), new VictoryChestVO() };

                ConsoleCommands.Shop_ResetOneTimePurchases();
                ConsoleCommands.Shop_ResetUnlocks();
                Assert.Empty(ShopSaveManager.HardCoinIDsPurchased);
                Assert.Empty(ShopSaveManager.PlayerActivatedUnlocks);

                ConsoleCommands.Shop_ResetTimedShop();
                Assert.Empty(ShopSaveManager.SmartTimedShopEntries);
                Assert.Empty(GGSaveLoad.LoadPlayerData().m_shopSaveData.SmartTimedShopEntries);

                ConsoleCommands.DeleteSavedVictoryChests();
                Assert.Equal(0, VictoryChestManager.NumberOfOccupiedSlots());
                Assert.DoesNotContain(GGSaveLoad.LoadPlayerData().victoryChestsInventory, c => c.ToVictoryChestVO().m_chestPrefabName == "S11_Chest");
            }
            finally
            {
                ShopSaveManager.PlayerActivatedUnlocks.Clear();
                ShopSaveManager.PlayerActivatedUnlocks.AddRange(unlocks);
                ShopSaveManager.HardCoinIDsPurchased.Clear();
                ShopSaveManager.HardCoinIDsPurchased.AddRange(packs);
                ShopSaveManager.SmartTimedShopEntries.Clear();
                ShopSaveManager.SmartTimedShopEntries.AddRange(timed);
                VictoryChestManager.chestsInventory = chests;
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        [Fact]
        public void DailyPassCommandsReopenTodaySetTheDaysLeftAndClearThePass()
        {
            SaveData_DailyPass kept = DailyPass.GetSaveDataObject();
            long now = DateTime.UtcNow.ToFileTimeUtc(), yesterday = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc();
            var collectedToday = new SaveData_DailyPass { m_gemsPerDay = 100, m_totalDaysStartedWith = 30, m_daysCollected = 2, m_daysLeftToCollect = 28,
                m_creationTime = yesterday, m_lastCollectedTime = now, m_lastUpdatedTime = now };
            try
            {
                DailyPass.InitFromSaveData(collectedToday);
                ConsoleCommands.DailyPass_ClearToday();
                Assert.True(DailyPass.Instance.CanCollectToday);
                Assert.Equal(29, DailyPass.Instance.DaysLeftToCollect);

                ConsoleCommands.DailyPass_SetDaysLeft(5);
                Assert.Equal(5, DailyPass.Instance.DaysLeftToCollect);
                Assert.Equal(6, DailyPass.Instance.TotalDaysStartedWith); // the one collected and the five left
                ConsoleCommands.DailyPass_SetDaysLeft(0);
                Assert.Null(DailyPass.Instance);

                DailyPass.InitFromSaveData(collectedToday);
                ConsoleCommands.DailyPass_Clear();
                Assert.Null(DailyPass.Instance);
            }
            finally { DailyPass.InitFromSaveData(kept); }
        }

        [Fact]
        public void ShowTutorialRepeatsASeenTipAndResetTutorialForgetsTheSeenTips()
        {
            TestGame.Boot(); // on the world map, with its tip window
            var shown = new List<string>(TomeTip.TipsShownBefore);
            var tips = new[] { "tipsRegular", "tipsPeppe" }.SelectMany(f => ((UberDictionary<string, TomeTip>)typeof(TomeTip).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Values).ToList();
            var viewed = tips.Where(t => t.EverViewed).ToList();
            bool saved = GGSaveLoad.LoadTutorial() != null;
            TomeTip tip = TomeTip.Tips["Tip_Welcome"];
            TomeTipWindowComponent window = WorldMap_UIEventHandler.Instance.TomeTipWindowComponent;
            try
            {
                if (!TomeTip.TipsShownBefore.Contains("Tip_Welcome")) TomeTip.TipsShownBefore.Add("Tip_Welcome");
                tip.EverViewed = true;
                GGSaveLoad.SaveTutorial(TomeTip.GetSaveDataObject());

                ConsoleCommands.ShowTutorial("Tip_Welcome"); // a once-only tip, already seen
                Assert.True(window.IsShowing);
                Assert.Equal(tip.CurrentStep.Text, window.m_bodyLabel.text);
                Assert.False(DEBUG.Tips_AllowRepeats);
                window.m_transitioner.Hide();

                ConsoleCommands.ResetTutorial();
                Assert.Empty(TomeTip.TipsShownBefore);
                Assert.DoesNotContain(tips, t => t.EverViewed);
                SaveData_Tutorial onDisk = GGSaveLoad.LoadTutorial();
                Assert.True(onDisk == null || onDisk.m_tipsShownBefore == null || onDisk.m_tipsShownBefore.Count == 0);
            }
            finally
            {
                if (window.IsShowing) window.m_transitioner.Hide();
                TomeTip.TipsShownBefore.Clear();
                TomeTip.TipsShownBefore.AddRange(shown);
                foreach (TomeTip t in tips) t.EverViewed = viewed.Contains(t);
                if (saved) GGSaveLoad.SaveTutorial(TomeTip.GetSaveDataObject());
                else GGSaveLoad.ClearTutorialData();
            }
        }

        [Fact]
        public void DumpTimerDataLogsTheSavedTimersAndRemoveTimersFromDiskRemovesThemAll()
        {
            TestGame.Boot();
            string key = MDConsts.PERSISTENCY_KEY__TIMER_MANAGER_DATA;
            string kept = TestGame.DB.GetString(key, null);
            var timers = new TimerService(); // the game's service over the same store, so the booted timers stay
            string logged = null;
            Application.LogCallback onLog = (condition, stack, type) => { if (condition.StartsWith("DumpTimerData")) logged = condition; };
            using (TestGame.Use(typeof(ITimerService), timers))
            {
                try
                {
                    timers.AddTimer(new TimerData("S11_Timer", DateTime.UtcNow, 600), true);
                    Application.logMessageReceived += onLog;
                    ConsoleCommands.DumpTimerData();
                    Assert.Contains("S11_Timer", logged);

                    ConsoleCommands.RemoveTimersFromDisk();
                    Assert.Empty(timers.GetTimerIDList());
                    Assert.DoesNotContain("S11_Timer", TestGame.DB.GetString(key, ""));
                }
                finally
                {
                    Application.logMessageReceived -= onLog;
                    timers.Destroy();
                    if (kept != null) TestGame.DB.SetString(key, kept, true);
                    else TestGame.DB.Remove(key);
                }
            }
        }

        [Fact]
        public void CameraDebugShowsTheCameraLabelsAndFreePanLetsTheCameraLeaveItsBounds()
        {
            TestGame.Boot(); // on the world map
            CameraManager camera = CameraManager.Instance;
            Bounds bounds = camera.bounds;
            Vector3 position = CameraManager.Camera.transform.position;
            WorldMap_UIEventHandler hud = WorldMap_UIEventHandler.Instance;
            try
            {
                ConsoleCommands.ToggleCameraDebug();
                Assert.True(hud.Label_Debug_CameraText.gameObject.activeSelf);
                Assert.True(hud.Label_Debug_CameraState.gameObject.activeSelf);
                ConsoleCommands.ToggleCameraDebug();
                Assert.False(hud.Label_Debug_CameraText.gameObject.activeSelf);

                camera.bounds = new Bounds(Vector3.zero, new Vector3(100f, 100f, 0f));
                camera.CenterAt(500f, 0f);
                Assert.True(CameraManager.Camera.transform.position.x < 100f);
                ConsoleCommands.WorldMapFreePan();
                camera.CenterAt(500f, 0f);
                Assert.True(CameraManager.Camera.transform.position.x > 400f);

                ConsoleCommands.ToggleChallengesTestMode();
                Assert.True(ConsoleCommands.TEST_CHALLENGES_MODE_ENABLED);
            }
            finally
            {
                DEBUG.CameraBoundsUnlocked = DEBUG.CameraDebugCoordsEnabled = DEBUG.CameraDebugStateEnabled = false;
                ConsoleCommands.TEST_CHALLENGES_MODE_ENABLED = false;
                camera.bounds = bounds;
                CameraManager.Camera.transform.position = position;
            }
        }

        [Fact]
        public void DeleteAllSavesEmptiesTheSaveStoreTheSaveFilesAndThePrefs()
        {
            TestGame.Boot();
            // The game's store writes what it holds and its file is kept aside: the command deletes md_db, here under
            // a store of the test's own; the save files are a folder of the test's own; the prefs come back on Dispose.
            bool? written = null;
            GGSyncManager.Instance.Flush(ok => written = ok);
            Assert.True(TestGame.Until(() => written.HasValue));
            string db = BrataRen.Framework.Services.SQLite.SqliteUtilities.GetPathToDatabaseFile(GGSyncManagerSQLite.DB_NAME);
            byte[] kept = System.IO.File.ReadAllBytes(db);
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "s11-saves-" + Guid.NewGuid().ToString("N"));
            var host = new GameObject("sync host").AddComponent<S3Host>();
            var store = new GGSyncManagerSQLite();
            using (TestGame.KeepDeviceData())
            {
                try
                {
                    GGSyncManager.CreateInstance(store, host);
                    GGSaveLoad.localManager = new GGLocalSaveManager(folder);
                    GGSaveLoad.localManager.SaveBinaryData(new byte[] { 1 }, "PlayerData");
                    PlayerPrefs.SetInt("S11_Pref", 1);
                    Assert.False(store.IsEmpty());

                    ConsoleCommands.DeleteAllSaves();

                    Assert.True(store.IsEmpty());
                    Assert.Empty(GGSaveLoad.localManager.LoadAllFilenames());
                    Assert.False(PlayerPrefs.HasKey("S11_Pref"));
                }
                finally
                {
                    ((BrataRen.Framework.Services.SQLite.SqliteDatabase)typeof(GGSyncManagerSQLite).GetField("_database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store)).CloseConnectionImmediately();
                    System.IO.File.WriteAllBytes(db, kept);
                    if (System.IO.Directory.Exists(folder)) System.IO.Directory.Delete(folder, true);
                    Object.DestroyImmediate(host.gameObject);
                }
            }
            TestGame.Boot(); // the game's store and save files back, on md_db as it was
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.MergeDragon.Star;
using BrataRen.MergeDragons.Saving;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The shop's purchase state (ShopSaveManager) and the save models of survey 1 (SaveData_Shop, _Level*,
    /// _MonsterHome, _Timer, _TimeStamp, _RangeF, _PurpleStarManager, _VictoryChest, _Tutorial, _Wallet): what the
    /// save code writes, binary and as sync objects, reads back the same.</summary>
    public class ShopAndSaveModelsTests : IDisposable
    {
        static GGBinaryReader Binary(Action<GGBinaryWriter> write)
        {
            var stream = new MemoryStream();
            var writer = new GGBinaryWriter(new BinaryWriter(stream));
            write(writer);
            writer.Save(true);
            return new GGBinaryReader(stream.ToArray());
        }

        // As the sync manager stores and loads a file: as JSON, its parts read back as typed sync objects.
        static T ViaJson<T>(GGSyncObject exported) where T : GGSyncObject, new()
        {
            var file = new GGSyncObject();
            file.SetValue(0, exported);
            return new GGSyncObject(file.WriteToJson()).GetSyncObject<T>(0);
        }

        // A row of the timed shop's data sheet, as its loader reads it.
        static TimedShopMenu_ItemDefinition TimedShopRow(string id)
        {
            var columns = new Dictionary<string, int> { { "Timed Shop ID", 0 }, { "Loot ID", 1 }, { "Cost", 2 }, { "Stars to Unlock", 3 } };
            return new TimedShopMenu_ItemDefinition(new ExcelRow(columns, new[] { id, "Loot_Eggs", "10", "0" }));
        }

        // The shop state of the run (a copy), put back when the test ends.
        readonly SaveData_Shop m_Saved = ViaJson<SyncData_Shop>(ShopSaveManager.GetSaveDataObject().Export()) is SyncData_Shop s ? new SaveData_Shop(s) : null;

        static void Clear()
        {
            ShopSaveManager.InitFromSaveData(new SaveData_Shop(new SyncData_Shop()));
            ShopSaveManager.DidPurchasePremiumLand = ShopSaveManager.DidPurchasePremiumLand2 = ShopSaveManager.DidPurchasePremiumLand3 = false;
        }

        public void Dispose()
        {
            Clear();
            ShopSaveManager.InitFromSaveData(m_Saved);
        }

        [Fact]
        public void ShopPurchaseStateSurvivesTheSyncAndTheBinarySave()
        {
            Clear();
            ShopSaveManager.NewUnlockActivated("unlock_1");
            ShopSaveManager.HardCoinPurchaseMade(new PremiumCurrencyPackDefinition { SaveID = "gems_small" });
            ShopSaveManager.HardCoinPurchaseMade(new PremiumCurrencyPackDefinition { SaveID = "gems_small" });
            ShopSaveManager.EventTimedOfferPurchased("offer_1");
            ShopSaveManager.PurchasedTimedBundleChest("bundle_1");
            ShopSaveManager.PurchasedProgressionDupe("dupe_1");
            ShopSaveManager.PurchasedProgressionDupe("dupe_2");
            ShopSaveManager.RemovePurchasedProgressionDupe("dupe_1");
            ShopSaveManager.DidPurchaseStarterPack = true;
            ShopSaveManager.DidPurchasePremiumLand2 = true;
            ShopSaveManager.SmartTimedShopEntries.Add(new SaveData_TimedShopEntry { m_timedShopId = "slot_a", m_prefabId = "Egg_1", m_saleLimit = 3, m_timesPurchased = 1 });
            ShopSaveManager.ShopLimitedItems.Add(new SaveData_ShopLimitedItem { m_prefabId = "Egg_1", m_totalPurchased = 2 });

            SaveData_Shop saved = ShopSaveManager.GetSaveDataObject();
            var fromSync = new SaveData_Shop(ViaJson<SyncData_Shop>(saved.Export()));
            SaveData_Shop fromBinary = new SaveData_Shop(Binary(saved.Write));

            foreach (SaveData_Shop loaded in new[] { fromSync, fromBinary })
            {
                Clear();
                ShopSaveManager.InitFromSaveData(loaded);
                Assert.True(ShopSaveManager.DidPlayerActivateUnlock("unlock_1"));
                Assert.Equal(new List<string> { "gems_small" }, ShopSaveManager.HardCoinIDsPurchased);
                Assert.True(ShopSaveManager.DidPurchaseEventTimedOffer("offer_1"));
                Assert.True(ShopSaveManager.HasPurchasedTimedBundleChest("bundle_1"));
                Assert.False(ShopSaveManager.HasPurchasedProgressionDupe("dupe_1"));
                Assert.True(ShopSaveManager.HasPurchasedProgressionDupe("dupe_2"));
                Assert.True(ShopSaveManager.DidPurchaseStarterPack);
                Assert.True(ShopSaveManager.DidPurchasePremiumLand2);
                Assert.False(ShopSaveManager.DidPurchasePremiumLand3);
                SaveData_TimedShopEntry entry = ShopSaveManager.GetSaveDataForTimedShopDefinition(TimedShopRow("slot_a"));
                Assert.Equal(1, entry.m_timesPurchased);
                Assert.Equal(3, entry.m_saleLimit);
                Assert.Equal(2, ShopSaveManager.ShopLimitedItems[0].m_totalPurchased);
            }
        }

        [Fact]
        public void ShopUnlockIsActivatedOnceAndAPremiumLandIsNeverUnboughtByALoad()
        {
            Clear();
            ShopSaveManager.NewUnlockActivated("unlock_1");
            ShopSaveManager.NewUnlockActivated("unlock_1");
            Assert.Single(ShopSaveManager.PlayerActivatedUnlocks);

            ShopSaveManager.DidPurchasePremiumLand = true;
            ShopSaveManager.InitFromSaveData(new SaveData_Shop(new SyncData_Shop()));
            Assert.True(ShopSaveManager.DidPurchasePremiumLand);
            Assert.Null(ShopSaveManager.GetSaveDataForTimedShopDefinition(TimedShopRow("none")));
        }

        [Fact]
        public void OldShopSaveFormatLoadsWithTheLaterListsEmpty()
        {
            // Format 2: unlocks and hard coins only.
            SaveData_Shop old = new SaveData_Shop(Binary(w =>
            {
                w.Write(2);
                w.Write(1); w.Write("unlock_1");
                w.Write(1); w.Write("gems_small");
            }));
            Assert.Equal(new List<string> { "unlock_1" }, old.UnlocksActivatedByPlayer);
            Assert.Equal(new List<string> { "gems_small" }, old.HardCoinIDsPurchased);
            Assert.Null(old.m_dailyPass);
            Assert.Empty(old.EventTimedOffersPurchased);
            Assert.Empty(old.SmartTimedShopEntries);
            Assert.Empty(old.ShopLimitedItems);
        }

        [Fact]
        public void LevelSaveModelsReadBackWhatTheyWrite()
        {
            var stats = new SaveData_LevelStats { m_timesWon = 3, m_timesLost = 1, m_maxStarsAchieved = 2, m_highScore = 900, m_bestTime = 12.5f, m_timesWonSinceLastReward = 1, m_numProgressRewardsCollected = 4, m_timesExitedWithoutEnd = 2 };
            foreach (SaveData_LevelStats back in new[] { new SaveData_LevelStats(Binary(stats.Write)), new SaveData_LevelStats(ViaJson<SyncData_LevelStats>(stats.Export())) })
                Assert.Equal(stats.ToString(), back.ToString());

            var home = new SaveData_MonsterHome { m_sleeperGuids = new List<ulong> { 11UL, ulong.MaxValue }, m_relaxerGuids = new List<ulong>(), m_existsSleepAppt = true, m_sleepTimeAppointment = new TimeStamp(60).GetSaveDataObject() };
            foreach (SaveData_MonsterHome back in new[] { new SaveData_MonsterHome(Binary(home.Write)), new SaveData_MonsterHome(ViaJson<SyncData_MonsterHome>(home.Export())) })
            {
                Assert.Equal(home.m_sleeperGuids, back.m_sleeperGuids);
                Assert.Empty(back.m_relaxerGuids);
                Assert.True(back.m_existsSleepAppt);
                Assert.Equal(home.m_sleepTimeAppointment.m_timestamp, back.m_sleepTimeAppointment.m_timestamp);
            }

            var loot = new SaveData_LootBundle { m_lootPrefabNames = new List<string> { "Egg_1", "Coin_2" }, m_instanceLoot = new List<SaveData_DrawnObject>() };
            SaveData_LootBundle lootBack = new SaveData_LootBundle(Binary(loot.Write));
            Assert.Equal(loot.m_lootPrefabNames, lootBack.m_lootPrefabNames);
            Assert.Equal(loot.m_lootPrefabNames, new SaveData_LootBundle(ViaJson<SyncData_LootBundle>(loot.Export())).m_lootPrefabNames);
        }

        [Fact]
        public void LevelSaveKeepsItsObjectsAndOnlyALevelWithObjectsCountsAsData()
        {
            var level = new SaveData_Level
            {
                m_currentPoints = 40, m_levelComplete = true, m_timeRemaining = 12.5f, m_numTimePurchases = 2, m_assetMapVersion = "R_2",
                m_drawnObjectsData = new List<SaveData_DrawnObject> { new SaveData_DrawnObject { m_guid = 7, m_prefabName = "Egg_1" }, new SaveData_DrawnObject { m_guid = 8 } },
            };
            SyncData_Level exported = ViaJson<SyncData_Level>(level.Export());
            Assert.True(SyncData_Level.HasData(exported));
            var back = new SaveData_Level(exported);
            Assert.Equal(40, back.m_currentPoints);
            Assert.True(back.m_levelComplete);
            Assert.Equal(12.5f, back.m_timeRemaining);
            Assert.Equal("R_2", back.m_assetMapVersion);
            Assert.Equal(new[] { "Egg_1" }, back.m_drawnObjectsData.Select(o => o.m_prefabName));

            // A level without objects (a cleared save) is no data: the sync manager guards the home camp against it.
            Assert.False(SyncData_Level.HasData(ViaJson<SyncData_Level>(new SaveData_Level().Export())));
            Assert.False(SyncData_Level.HasData(new SyncData_Level()));
        }

        [Fact]
        public void LevelStatsOfAnOldFormatSkipTheRetiredFieldsAndCountOneExit()
        {
            // Format 1 still holds the retired helper list and perfect chain count after the best time.
            SaveData_LevelStats old = new SaveData_LevelStats(Binary(w =>
            {
                w.Write(1);
                w.Write(5); w.Write(2); w.Write(3); w.Write(1000); w.Write(30f);
                w.Write(new List<string> { "helper" }); w.Write(7);
            }));
            Assert.Equal(5, old.m_timesWon);
            Assert.Equal(30f, old.m_bestTime);
            Assert.Equal(0, old.m_timesWonSinceLastReward);
            Assert.Equal(1, old.m_timesExitedWithoutEnd);
        }

        [Fact]
        public void TimeSaveModelsKeepTimersStampsAndRanges()
        {
            var timer = new Timer(new RangeF(10f, 20f));
            timer.Update(4f);
            SaveData_Timer timerData = timer.GetSaveDataObject();
            foreach (SaveData_Timer back in new[] { new SaveData_Timer(Binary(timerData.Write)), new SaveData_Timer(ViaJson<SyncData_Timer>(timerData.Export())) })
            {
                var loaded = new Timer(back);
                Assert.Equal(timer.TimeLeft, loaded.TimeLeft);
                Assert.Equal(timer.OriginalTime, loaded.OriginalTime);
                loaded.Reset();
                Assert.InRange(loaded.OriginalTime, 10f, 20f);
            }

            var plain = new Timer(5f).GetSaveDataObject();
            Assert.False(new SaveData_Timer(Binary(plain.Write)).m_exists_timeRange);

            var stars = new SaveData_PurpleStarManager { m_purpleStarsLeft = 3, m_purpleStarAppt = new TimeStamp(3600).GetSaveDataObject() };
            foreach (SaveData_PurpleStarManager back in new[] { new SaveData_PurpleStarManager(Binary(stars.Write)), new SaveData_PurpleStarManager(ViaJson<SyncData_PurpleStarManager>(stars.Export())) })
            {
                Assert.Equal(3, back.m_purpleStarsLeft);
                Assert.Equal(stars.m_purpleStarAppt.m_timestamp, back.m_purpleStarAppt.m_timestamp);
            }

            // A broken purple star save loads as none left and the next star in 8 hours.
            SaveData_PurpleStarManager broken = new SaveData_PurpleStarManager(Binary(w => w.Write(1)));
            Assert.Equal(0, broken.m_purpleStarsLeft);
            Assert.InRange(new TimeStamp(broken.m_purpleStarAppt).SecondsLeft, 28790, 28800);
        }

        [Fact]
        public void ChestTutorialAndWalletModelsReadBackWhatTheyWrite()
        {
            long started = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToFileTimeUtc();
            var chest = new SaveData_VictoryChest { m_chestPrefabName = "Chest_Gold", m_timeUnlockStarted = started, m_hasStartedUnlocking = true };
            foreach (SaveData_VictoryChest back in new[] { new SaveData_VictoryChest(Binary(chest.Write)), new SaveData_VictoryChest(ViaJson<SyncData_VictoryChest>(chest.Export())) })
            {
                var vo = back.ToVictoryChestVO();
                Assert.Equal("Chest_Gold", vo.m_chestPrefabName);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), vo.m_timeUnlockStarted);
                Assert.True(vo.m_hasStartedUnlocking);
            }

            var tutorial = new SaveData_Tutorial { m_tipsShownBefore = new List<string> { "tip_merge", "tip_heal" } };
            Assert.Equal(tutorial.m_tipsShownBefore, new SaveData_Tutorial(Binary(tutorial.Write)).m_tipsShownBefore);
            var tutorialBack = new SaveData_Tutorial();
            tutorialBack.Import(ViaJson<SyncData_Tutorial>(tutorial.Export()));
            Assert.Equal(tutorial.m_tipsShownBefore, tutorialBack.m_tipsShownBefore);
            Assert.Equal("Tutorial.txt", SaveData_Tutorial.SaveFileName);

            var wallet = new SaveData_Wallet { m_emblems = 1, m_stone = 2, m_premium = 3, m_energy = 4, m_cap_emblems = 5, m_cap_stone = 6, m_cap_premium = 7, m_cap_energy = 8 };
            var walletBack = new SaveData_Wallet();
            walletBack.Import(ViaJson<SyncData_Wallet>(wallet.Export()));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, new[] { walletBack.m_emblems, walletBack.m_stone, walletBack.m_premium, walletBack.m_energy, walletBack.m_cap_emblems, walletBack.m_cap_stone, walletBack.m_cap_premium, walletBack.m_cap_energy });
        }
    }
}

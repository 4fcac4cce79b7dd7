using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The wallet as the load steps set it up (Globals' base storage, Currencies.Init, SetNewGameData) and as the
    // shop, camp and events move it (Credit, Charge, Fill, caps).
    public class CurrenciesTests : IDisposable
    {
        readonly Dictionary<CurrencyID, int> m_savedBase = new Dictionary<CurrencyID, int>(Globals.CurrencyBaseStorageAmounts);

        public CurrenciesTests()
        {
            TestGame.Boot(); // the chalice cap and start come through GGServices.GetDB()
            Globals.CurrencyBaseStorageAmounts.Clear();
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Emblems, 500);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Stone, 300);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Premium, 0);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Energy, 20);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Life, 5);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Shovel, 99);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Bomb, 99);
            Globals.CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Swapper, 99);
            Currencies.CurrencyCaps.Clear();
            Currencies.CurrencyAmounts.Clear();
            Currencies.CurrencyNewGameAmounts.Clear();
            Currencies.CurrencyIconPrefabs.Clear();
            InnerMetrics.Init(null);

            Currencies.Init();
            Currencies.SetNewGameData();
        }

        [Fact]
        public void EnergyComesBackWhenItsAppointmentIsDue()
        {
            // The world map's appointment keeper (Component_EnergyAppointment) looks at the appointment every second.
            Currencies.CurrencyAmounts[CurrencyID.Energy] = 5;
            Currencies.s_nextEnergyTime = new TimeStamp(1);
            UnityEngine.FrameDriver.Run(2);
            Assert.Equal(5, Currencies.Energy);

            Assert.True(TestGame.Until(() => Currencies.Energy == 6));
            Assert.True(Currencies.s_nextEnergyTime.SecondsLeft > 1);
        }

        public void Dispose()
        {
            Globals.CurrencyBaseStorageAmounts.Clear();
            foreach (var kv in m_savedBase) Globals.CurrencyBaseStorageAmounts.Add(kv.Key, kv.Value);
        }

        [Fact]
        public void NewGameStartsWithTheStartingAmounts()
        {
            Assert.Equal(95, Currencies.Emblems);
            Assert.Equal(30, Currencies.Stone);
            Assert.Equal(200, Currencies.Premium);
            Assert.Equal(28, Currencies.Energy); // the chalice start: base storage + 8, above the cap of 20
            Assert.Equal(20, Currencies.CurrencyCaps[CurrencyID.Energy]);
            Assert.Equal("Energy_1", Currencies.CurrencyIconPrefabs[CurrencyID.Energy]);
        }

        [Fact]
        public void CreditStopsAtTheCapAndGivesBackTheOverflowButGemsRaiseTheirCap()
        {
            Assert.Equal(5, Currencies.Credit(CurrencyID.Emblems, 410));
            Assert.Equal(500, Currencies.Emblems);
            Assert.Equal(7, Currencies.Credit(CurrencyID.Emblems, 7)); // already full: nothing taken
            Assert.True(Currencies.IsFull(CurrencyID.Emblems));

            Assert.Equal(0, Currencies.Credit(CurrencyID.Premium, 1000));
            Assert.Equal(1200, Currencies.Premium);
            Assert.Equal(1200, Currencies.CurrencyCaps[CurrencyID.Premium]);
        }

        [Fact]
        public void ChargeNeverGoesBelowZeroAndGemsSpentAreCounted()
        {
            Assert.True(Currencies.CanAfford(CurrencyID.Premium, 200));
            Assert.False(Currencies.CanAfford(CurrencyID.Premium, 201));

            Currencies.Charge(CurrencyID.Premium, 150);
            Currencies.Charge(CurrencyID.Stone, 50);

            Assert.Equal(50, Currencies.Premium);
            Assert.Equal(0, Currencies.Stone);
            Assert.Equal(150, InnerMetrics.GemsSpent);
        }

        [Fact]
        public void FillTopsUpToTheCapAndTheRefillCostIsPerMissingChalice()
        {
            Currencies.k_energyCostInPremium = 2;
            Currencies.Energy = 5;
            Assert.Equal(30, Currencies.CostToRefillEnergy);

            Currencies.Fill(CurrencyID.Energy);
            Assert.Equal(20, Currencies.Energy);
            Assert.Equal(0, Currencies.CostToRefillEnergy);
        }

        [Fact]
        public void CapChangesKeepTheBaseStorageAsTheFloorAndCanShrinkTheBalance()
        {
            Currencies.UpdateCurrencyCap(CurrencyID.Stone, 100, false);
            Assert.Equal(400, Currencies.CurrencyCaps[CurrencyID.Stone]);
            Currencies.Stone = 390;

            Currencies.UpdateCurrencyCap(CurrencyID.Stone, -200, true);
            Assert.Equal(300, Currencies.CurrencyCaps[CurrencyID.Stone]);
            Assert.Equal(300, Currencies.Stone);

            Currencies.SetCurrencyAmount(CurrencyID.Stone, -4, false);
            Assert.Equal(0, Currencies.Stone);
        }

        [Fact]
        public void ChalicesComeBackOneACycleSinceTheLastAppointmentUpToTheCap()
        {
            // the booted game, on its world map, is what the code reads (Game.Instance)
            {
                Currencies.k_energyEveryNSeconds = 60;
                Currencies.Energy = 5;
                Currencies.s_nextEnergyTime = new TimeStamp(-(3 * 60 + 1)); // due 3 cycles and a second ago

                Currencies.UpdateEnergyFromAppointment();
                Assert.Equal(9, Currencies.Energy); // the due one and 3 more
                Assert.True(Currencies.s_nextEnergyTime.Going); // the next appointment is ahead

                Currencies.s_nextEnergyTime = new TimeStamp(-3600);
                Currencies.UpdateEnergyFromAppointment();
                Assert.Equal(20, Currencies.Energy);

                Currencies.s_nextEnergyTime = null; // no appointment loaded: none credited, one made
                Currencies.UpdateEnergyFromAppointment();
                Assert.Equal(20, Currencies.Energy);
                Assert.NotNull(Currencies.s_nextEnergyTime);
            }
        }

        [Fact]
        public void PlayerRecordCarriesTheWalletToTheNextLaunch()
        {
            // the booted game, on its world map, is what the code reads (Game.Instance)
            {
                Currencies.Premium = 321;
                Currencies.UpdateCurrencyCap(CurrencyID.Stone, 50, false);
                Currencies.s_nextEnergyTime = new TimeStamp(120);
                SaveData_PlayerData saved = SaveData_PlayerData.GetSaveDataObject();

                Currencies.Premium = 0;
                Currencies.UpdateCurrencyCap(CurrencyID.Stone, -50, false);
                Currencies.s_nextEnergyTime = null;
                var loaded = new SaveData_PlayerData();
                loaded.Import(new GGSyncObject(saved.Export().WriteToJson()));
                loaded.InitGameWithLoadedPlayerData();

                Assert.Equal(321, Currencies.Premium);
                Assert.Equal(350, Currencies.CurrencyCaps[CurrencyID.Stone]);
                Assert.Equal(95, Currencies.Emblems);
                Assert.InRange(Currencies.s_nextEnergyTime.SecondsLeft, 110, 120);
            }
        }
    }
}

using System;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The HUD's daily gems pass button: a day's gems once a day while the pass runs, and its collect popup.
    public class DailyPassHudTests
    {
        [Fact]
        public void PassButtonGivesTodaysGemsOnceAndHidesUntilTomorrow()
        {
            TestGame.Boot();
            long yesterday = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc();
            DailyPass.InitFromSaveData(new SaveData_DailyPass { m_gemsPerDay = 100, m_totalDaysStartedWith = 30, m_daysCollected = 1, m_daysLeftToCollect = 29,
                m_creationTime = yesterday, m_lastCollectedTime = yesterday, m_lastUpdatedTime = yesterday });
            int premium = Currencies.Premium;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp); // the camp's HUD lays out its buttons as it comes up
                GameObject button = InLevel_UIEventHandler.Instance.DailyPassHudButton;
                Assert.True(button.activeSelf);
                Currencies.CurrencyCaps[CurrencyID.Premium] = 0;
                SettingsScreenTests.Click(button);

                Assert.Equal(premium + 100, Currencies.Premium);
                Assert.Equal(28, DailyPass.Instance.DaysLeftToCollect);
                Assert.False(button.activeSelf); // collected today

                SettingsScreenTests.Click(button);
                Assert.Equal(premium + 100, Currencies.Premium);
            }
            finally
            {
                DailyPass.InitFromSaveData(null);
                LevelPlayTests.Leave();
            }
        }
    }
}

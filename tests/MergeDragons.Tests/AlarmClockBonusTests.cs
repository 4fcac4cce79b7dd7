using System.Collections.Generic;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class AlarmClockBonusTests
    {
        [Fact]
        public void PurchasedAlarmsReduceSleepBy15EachAndAreKeptInThePlayerSave()
        {
            TestGame.Boot();
            using (new InertGame())
            using (new TempLocalSaves())
            {
                GGAlarmClockManager.OnLoad(new SaveData_PlayerData { spawnedStarGoals = new List<int>(), purchasedAlarmIds = new List<string>(), totalSleepReduction = 0 });
                Assert.Equal("alarm_bonus_1", GGAlarmClockManager.GetNextAlarmClock().id);

                GGAlarmClockManager.OnPurchaseAlarm("alarm_bonus_1");
                GGAlarmClockManager.OnPurchaseAlarm("alarm_bonus_2");

                Assert.Equal(30, GGAlarmClockManager.GetSleepReduction());
                Assert.Equal("alarm_bonus_3", GGAlarmClockManager.GetNextAlarmClock().id);

                var save = new SaveData_PlayerData();
                GGAlarmClockManager.OnSave(save);
                GGAlarmClockManager.OnLoad(new SaveData_PlayerData { spawnedStarGoals = new List<int>(), purchasedAlarmIds = new List<string>(), totalSleepReduction = 0 });
                Assert.Equal(0, GGAlarmClockManager.GetSleepReduction());

                GGAlarmClockManager.OnLoad(save);
                Assert.Equal(30, GGAlarmClockManager.GetSleepReduction());
                Assert.Equal("alarm_bonus_3", GGAlarmClockManager.GetNextAlarmClock().id);
            }
        }
    }
}

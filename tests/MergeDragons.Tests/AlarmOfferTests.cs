using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The alarm clock offer: the alarm clock that a star goal puts in the camp carries the next alarm clock for sale;
    // tapping it opens its timed offer popup (Modal_TimedBonus).
    public class AlarmOfferTests
    {
        [Fact]
        public void TappingTheAlarmClockInTheCampOpensItsTimedOffer()
        {
            var kept = new SaveData_PlayerData();
            GGAlarmClockManager.OnSave(kept);
            GGAlarmClockManager.OnLoad(new SaveData_PlayerData { spawnedStarGoals = new List<int>(), purchasedAlarmIds = new List<string>(), totalSleepReduction = 0 });
            DrawnObject alarm = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                // as GGAlarmClockManager.SpawnFor puts it in the camp
                alarm = DrawnObject.CreateInFreeCell("Alarm_Bonus_0", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), true, true, false, default(Vector3), -0.5f);
                FrameDriver.Run(2);
                Assert.Equal("alarm_bonus_1", alarm.GetComponent<Component_AlarmBonus>().alarmClock.id);

                alarm.Tapped();

                Modal_TimedBonus offer = InLevel_UIEventHandler.Instance.ModalTimedBonus;
                Assert.True(offer.m_transitioner.IsShowing);
                Assert.Equal("Alarm Clock", offer.m_label_header.text);
                Assert.Equal("Your dragons sleep 15% less with this alarm clock!", offer.m_label_body.text);
                Assert.Equal("-75%", offer.m_discountAmount.text);
                Assert.Equal(PremiumCurrencyPackDefinition.DefinitionMap["alarm_bonus_1"].LocalizedCost, offer.m_label_cost.text);

                LevelPlayTests.Click(offer, "CloseButton");
                Assert.False(offer.m_transitioner.IsShowing);
            }
            finally
            {
                if (alarm) alarm.DestroyDrawnObject();
                LevelPlayTests.Leave();
                GGAlarmClockManager.OnLoad(kept);
            }
        }
    }
}

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class LiveEventDoubleItemsScreenTests
    {
        [Fact]
        public void SpinChargesTheFirstCostSpinsEveryReachedTierAndRaisesTheRespinCost()
        {
            ScreenHost.Ensure();
            using (new InertGame())
            {
                MatchObjectDefinition.Definitions["T4_Event_Reward"] = new MatchObjectDefinition { PrefabName = "T4_Event_Reward", EnglishName = "Golden Egg" };
                var save = new SaveData_Event
                {
                    m_eventId = "t4_event_double", m_eventName = "Spring Festival", m_eventProgress = 600,
                    m_rewardIds = new[] { "T4_Event_Reward", "T4_Event_Reward", "T4_Event_Reward" },
                    m_rewardProgressThresholds = new[] { 100, 500, 900 },
                };
                PopupManager.Show(new EventRewardPopupDefinition("ModalDialog_LiveEvent_DoubleItems", save));
                Component_NGUI_ModalLiveEvent_DoubleItems slots = null;
                Assert.True(ServiceBoot.RunUntil(() => (slots = Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_DoubleItems>()) != null && slots.gameObject.activeInHierarchy));
                Assert.Equal("170", slots.ButtonDescription.text);
                Assert.True(save.m_hasUserSeenDoubleOffer);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 500;
                slots.OnPurchaseClicked();
                Assert.Equal(330, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Equal("20", slots.ButtonDescription.text);
                Assert.True(slots.CollectButton.activeSelf);

                // Two tiers were reached: their two slots spin, and a respin waits for them to stop.
                slots.OnPurchaseClicked();
                Assert.Equal(330, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                FrameDriver.Run(120);
                slots.OnPurchaseClicked();
                Assert.Equal(310, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Equal("40", slots.ButtonDescription.text);

                // Without the gems for the next respin nothing is charged (the not-enough-gems popup stacks over).
                FrameDriver.Run(120);
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 30;
                slots.OnPurchaseClicked();
                Assert.Equal(30, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                slots.transitioner.Hide();
            }
        }
    }
}

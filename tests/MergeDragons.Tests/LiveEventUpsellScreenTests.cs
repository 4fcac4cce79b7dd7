using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class LiveEventUpsellScreenTests
    {
        [Fact]
        public void UpsellNamesTheEventAndSellsTheNextTierFor15PercentOfTheMissingPoints()
        {
            ScreenHost.Ensure();
            using (new InertGame())
            {
                MatchObjectDefinition.Definitions["T4_Event_Reward"] = new MatchObjectDefinition { PrefabName = "T4_Event_Reward", EnglishName = "Golden Egg" };
                var save = new SaveData_Event
                {
                    m_eventId = "t4_event", m_eventName = "Spring Festival", m_eventProgress = 350,
                    m_rewardIds = new[] { "T4_Event_Reward", "T4_Event_Reward", "T4_Event_Reward" },
                    m_rewardProgressThresholds = new[] { 100, 500, 900 },
                };

                PopupManager.Show(new EventRewardPopupDefinition("ModalDialog_LiveEvent_Upsell", save));
                Component_NGUI_ModalLiveEvent_Upsell upsell = null;
                Assert.True(ServiceBoot.RunUntil(() => (upsell = Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_Upsell>()) != null));

                Assert.Equal("Spring Festival Is Ending", upsell.titleLabel.text);
                // Tier 2 runs from 100 to 500: 150 of 400 points missing, 15% of them is 22.5: 23 gems.
                Assert.Equal("23", upsell.ButtonDescription.text);
                Assert.Contains("Golden Egg", upsell.EventOverItemDescription.text);
                Assert.True(save.m_hasUserSeenEventUpSellPopup);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 10;
                upsell.OnPurchaseClicked();
                Assert.Equal(350, save.m_eventProgress);
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                upsell.transitioner.Hide();
            }
        }
    }
}

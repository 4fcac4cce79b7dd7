using System.Linq;
using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The world map HUD's CRM offer button, offers menu and offer popup, as the offer service drives them
    // (ShowOffer -> WorldMap_UIEventHandler.ShowCRMOfferButton / ShowCRMOfferPopup) and as the player presses them.
    public class CrmOfferHudTests
    {
        [Fact]
        public void ShownOfferPutsItsButtonOnTheHudWhichOpensTheMenuWhoseRowOpensThePopup()
        {
            TestGame.Boot();
            var pack = new PremiumCurrencyPackDefinition { UnityID = "md_offer_stones", Kind = "CRMOffer", Cost = 0.99f };
            PremiumCurrencyPackDefinition.Definitions.Add(pack);
            WorldMap_UIEventHandler hud = WorldMap_UIEventHandler.Instance;
            string type = "s5hud" + System.Guid.NewGuid().ToString("N");
            var crm = GGServices.GetCRMOfferService();
            crm.LoadOffers();
            // The offers that earlier tests' servers' answers left are gone: this offer is the HUD's only one.
            foreach (MDCRMOffer left in crm.GetOffers().ToArray()) crm.ExpireOffer(left.Id);
            try
            {
                crm.MakeNewOffer(new MDCRMOffer { Id = "s5_hud", OfferType = type, BundleId = "md_offer_stones", Name = "Stones!", Description = "", Currency = "USD", Savings = 0.3f,
                    Duration = System.TimeSpan.FromHours(2), OfferedItems = new List<OfferItem> { new OfferItem { ItemId = "Stones_1", Amount = 100 } }, IsShowed = false });

                Component_NGUI_CRMOfferButton button = hud.CRMOfferButton;
                Assert.True(button.gameObject.activeSelf);
                Assert.Equal(type + "_button", button.Background.spriteName);
                Assert.Contains(Object.FindObjectsOfType<Component_NGUI_CRMOfferMenu_Item>(), i => i.m_itemDesc.text == "Stones_1 x100"); // the popup's item row (beside an earlier test's popup)
                LevelPlayTests.Click(hud.ModalCRMOffer, "CloseButton");
                Assert.False(hud.ModalCRMOffer.IsShowingOffer());

                EventDispatcher.DispatchEvent("crm_offer_event_update", new Dictionary<string, object> { { "offer_id", "s5_hud" }, { "timer", 3725d } });
                Assert.Equal(Timer.GetDisplayString(3725f, false, 2), button.m_remainingTime.text);

                SettingsScreenTests.Click(button.gameObject);
                Component_NGUI_CRMShopMenuScrollItem row = System.Array.Find(Object.FindObjectsOfType<Component_NGUI_CRMShopMenuScrollItem>(), r => r.m_offer.Id == "s5_hud");
                Assert.True(hud.CRMOffer_Menu.activeSelf);
                Assert.Equal("$0.99", row.m_cost.text);
                Assert.Equal("-30%", row.m_discount.text);
                Assert.Equal(type + "_icon", row.m_icon.spriteName);

                SettingsScreenTests.Click(row.gameObject);
                FrameDriver.Run(2);
                Assert.Empty(Component_NGUI_CRMOfferMenu.NGUI_MenuItems);
                Assert.True(hud.ModalCRMOffer.IsShowingOffer());
                Assert.True(hud.ModalCRMOffer.GetComponent<Component_NGUI_UITransition>().IsShowing);

                crm.ExpireOffer("s5_hud");
                Assert.False(button.gameObject.activeSelf);
            }
            finally
            {
                if (crm.GetOfferWithID("s5_hud") != null) crm.ExpireOffer("s5_hud");
                PremiumCurrencyPackDefinition.Definitions.Remove(pack);
                TestGame.ResetScene();
            }
        }
    }
}

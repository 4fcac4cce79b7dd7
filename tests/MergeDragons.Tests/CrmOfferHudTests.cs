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
        // The world map scene's HUD object, with the parts these screens use.
        static readonly Dictionary<string, string[]> s_hudLines = Prefabs.Parse(new[]
        {
            "WorldMapHud = WorldMap_UIEventHandler",
            "WorldMapHud > !CRMOfferButton = UIWidget, Component_NGUI_CRMOfferButton",
            "WorldMapHud > !CRMOffer_Menu = UIWidget, Component_NGUI_CloseWithExternalTap, Component_NGUI_UITransition, Component_NGUI_CRMOfferMenu",
            "WorldMapHud > !CRMOffer_Menu > Grid = UIGrid",
            "WorldMapHud > ModalCRMOffer = Modal_CRMOffer",
            "WorldMapHud > ModalCRMOffer > transition = UIWidget, Component_NGUI_UITransition",
            "WorldMapHud > ModalCRMOffer > offerGrid = UIGrid",
        });

        [Fact]
        public void ShownOfferPutsItsButtonOnTheHudWhichOpensTheMenuWhoseRowOpensThePopup()
        {
            S5Ui.Scene();
            var pack = new PremiumCurrencyPackDefinition { UnityID = "md_offer_stones", Kind = "CRMOffer", Cost = 0.99f };
            PremiumCurrencyPackDefinition.Definitions.Add(pack);
            WorldMap_UIEventHandler hud = Object.Instantiate(Prefabs.Build("WorldMapHud", s_hudLines)).GetComponent<WorldMap_UIEventHandler>();
            GameStateID state = Game.GameState;
            Game.GameState = GameStateID.WorldMap;
            string type = "s5hud" + System.Guid.NewGuid().ToString("N");
            var crm = GGServices.GetCRMOfferService();
            crm.LoadOffers();
            try
            {
                crm.MakeNewOffer(new MDCRMOffer { Id = "s5_hud", OfferType = type, BundleId = "md_offer_stones", Name = "Stones!", Description = "", Currency = "USD", Savings = 0.3f,
                    Duration = System.TimeSpan.FromHours(2), OfferedItems = new List<OfferItem> { new OfferItem { ItemId = "Stones_1", Amount = 100 } }, IsShowed = false });

                Component_NGUI_CRMOfferButton button = hud.CRMOfferButton;
                Assert.True(button.gameObject.activeSelf);
                Assert.Equal(type + "_button", button.Background.spriteName);
                Assert.Equal("Stones_1 x100", Object.FindObjectOfType<Component_NGUI_CRMOfferMenu_Item>().m_itemDesc.text); // the popup's item row

                EventDispatcher.DispatchEvent("crm_offer_event_update", new Dictionary<string, object> { { "offer_id", "s5_hud" }, { "timer", 3725d } });
                Assert.Equal(Timer.GetDisplayString(3725f, false, 2), button.m_remainingTime.text);

                button.Event_Pressed();
                Component_NGUI_CRMShopMenuScrollItem row = System.Array.Find(Object.FindObjectsOfType<Component_NGUI_CRMShopMenuScrollItem>(), r => r.m_offer.Id == "s5_hud");
                Assert.True(hud.CRMOffer_Menu.activeSelf);
                Assert.Equal("$0.99", row.m_cost.text);
                Assert.Equal("-30%", row.m_discount.text);
                Assert.Equal(type + "_icon", row.m_icon.spriteName);

                row.Event_Pressed();
                FrameDriver.Run(2);
                Assert.Empty(Component_NGUI_CRMOfferMenu.NGUI_MenuItems);

                crm.ExpireOffer("s5_hud");
                Assert.False(button.gameObject.activeSelf);
            }
            finally
            {
                if (crm.GetOfferWithID("s5_hud") != null) crm.ExpireOffer("s5_hud");
                Game.GameState = state;
                PremiumCurrencyPackDefinition.Definitions.Remove(pack);
                TestGame.ResetScene();
            }
        }
    }
}

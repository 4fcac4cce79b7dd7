using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    /// The gem store (Component_NGUI_PremiumCurrencyMenu): the premium currency packs of the sheet listed on the world
    /// map's menu, and a pack pressed bought through Billing from the store stand-in, which answers unpaid.
    public class GemStoreTests
    {
        [Fact]
        public void ThePacksAreListedAndAnUnpaidPurchaseAddsNoGems()
        {
            TestGame.ResetScene();
            ScreenHost.Ensure();
            Assert.Equal(BillingStateID.Ready, Billing.State);
            int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
            int purchases = StandInStore.Purchases.Count;
            try
            {
                Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
                GameObject menu = WorldMap_UIEventHandler.Instance.PremiumMenu_Menu;
                Assert.True(TestGame.Until(() => menu.activeInHierarchy));
                var items = Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems;
                Assert.Equal(PremiumCurrencyPackDefinition.Definitions.Count(p => p.IsCurrencyPack && !p.IsSubscription), items.Count);

                items[0].Event_Pressed();
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                FrameDriver.Run(5);
                Assert.Equal("gems_small", StandInStore.Purchases.Last().ProductId);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.False(menu.GetComponent<Component_NGUI_UITransition>().IsShowing);
            }
            finally { CloseStore(); }
        }

        /// The store's items taken down with the popups, as leaving the scene takes them (the world map stays).
        internal static void CloseStore()
        {
            // Hidden as its close button hides it (a store left showing passed the next test's wait for it to show).
            if (Component_NGUI_PremiumCurrencyMenu.s_menuTransitionScript != null) Component_NGUI_PremiumCurrencyMenu.s_menuTransitionScript.Hide();
            foreach (Component_NGUI_PremiumMenuScrollItem item in Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems) Object.Destroy(item.gameObject);
            Component_NGUI_PremiumCurrencyMenu.SceneChangeCleanup();
            BrataRen.MergeDragons.UI.PopupManager.SceneExitCleanup();
            TestGame.ResetScene();
        }
    }
}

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
                Component_NGUI_PremiumMenuScrollItem[] items = menu.GetComponentsInChildren<Component_NGUI_PremiumMenuScrollItem>();
                Assert.Equal(PremiumCurrencyPackDefinition.Definitions.Count(p => p.IsCurrencyPack && !p.IsSubscription), items.Length);

                items[0].Event_Pressed();
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                FrameDriver.Run(5);
                Assert.Equal("gems_small", StandInStore.Purchases.Last().ProductId);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.False(menu.GetComponent<Component_NGUI_UITransition>().IsShowing);
            }
            finally
            {
                Component_NGUI_PremiumCurrencyMenu.SceneChangeCleanup();
                BrataRen.MergeDragons.UI.PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    /// The gem store (Component_NGUI_PremiumCurrencyMenu): the premium currency packs of the sheet listed on the world
    /// map's menu, and a pack pressed bought through Billing from the store stand-in, which answers unpaid unless
    /// approved: a paid pack credits its gems and shows the bought-gems popup, closed by its button. The daily
    /// gems pass is listed with them while the player has none, and asks to confirm before it is bought.
    public class GemStoreTests
    {
        [Fact]
        public void ThePacksAreListedAndOnlyAPaidPurchaseAddsGems()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            Assert.Equal(BillingStateID.Ready, Billing.State);
            int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
            int purchases = StandInStore.Purchases.Count;
            Wallet wallet = Wallet.Take();
            try
            {
                Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
                GameObject menu = WorldMap_UIEventHandler.Instance.PremiumMenu_Menu;
                Assert.True(TestGame.Until(() => menu.activeInHierarchy));
                var items = Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems;
                Assert.Equal(PremiumCurrencyPackDefinition.Definitions.Count(p => p.IsCurrencyPack), items.Count);
                Assert.All(items, i => Assert.True(i.m_mainIcon.HasDrawnObject));

                items.First(i => !i.m_premiumCurrencyAmount_small.gameObject.activeSelf).Event_Pressed();     // a gem pack
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                FrameDriver.Run(5);
                Assert.Equal("gems_small", StandInStore.Purchases.Last().ProductId);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.False(menu.GetComponent<Component_NGUI_UITransition>().IsShowing);

                StandInStore.ApproveNextPurchase();
                OpenStoreOnPass();
                SettingsScreenTests.Click(Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems.First(i => !i.m_premiumCurrencyAmount_small.gameObject.activeSelf).gameObject);
                Component_NGUI_ModalBoughtGems bought = SettingsScreenTests.Shown<Component_NGUI_ModalBoughtGems>();
                FrameDriver.Run(5);
                Assert.Equal(gems + 100, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Single(Object.FindObjectsOfType<Component_NGUI_ModalBoughtGems>());    // shown once, not again each frame
                Assert.Equal("You bought 100 gems!", bought.BodyText.text);
                Assert.True(bought.IconContainer.HasDrawnObject);
                SettingsScreenTests.Click(bought.transform.Find("OkayButton").gameObject);
                Assert.True(TestGame.Until(() => !bought || !bought.gameObject.activeInHierarchy));
            }
            finally
            {
                wallet.Put();
                CloseStore();
            }
        }

        [Fact]
        public void TheDailyPassIsConfirmedAndStartsOnlyOncePaid()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            SaveData_DailyPass kept = DailyPass.GetSaveDataObject();
            Wallet wallet = Wallet.Take();
            int purchases = StandInStore.Purchases.Count;
            try
            {
                DailyPass.InitFromSaveData(null);
                Component_NGUI_ModalDailyPassConfirm confirm = WorldMap_UIEventHandler.Instance.Modal_DailyPassConfirm;
                Component_NGUI_PremiumMenuScrollItem pass = OpenStoreOnPass();
                Assert.StartsWith("30 ", pass.m_premiumCurrencyAmount_small.text);
                pass.Event_Pressed();
                Assert.True(confirm.m_transitioner.IsShowing);
                Assert.Equal(purchases, StandInStore.Purchases.Count);

                confirm.Event_OkayClicked();
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                FrameDriver.Run(5);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Null(DailyPass.Instance);

                StandInStore.ApproveNextPurchase();
                int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                OpenStoreOnPass().Event_Pressed();
                confirm.Event_OkayClicked();
                Assert.True(TestGame.Until(() => DailyPass.Instance != null));
                Assert.Equal(gems + 100, Currencies.GetCurrencyAmount(CurrencyID.Premium));     // today's gems at once
                Assert.Equal(29, DailyPass.Instance.DaysLeftToCollect);
                // With a pass running, the store lists the gem packs alone.
                Assert.Null(OpenStoreOnPass());
            }
            finally
            {
                DailyPass.InitFromSaveData(kept);
                wallet.Put();
                CloseStore();
            }
        }

        /// The store opened on the world map, and its row of the daily pass, the one that shows days (null when it is
        /// not listed).
        static Component_NGUI_PremiumMenuScrollItem OpenStoreOnPass()
        {
            CloseStore();
            TestGame.Boot();
            Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
            Assert.True(TestGame.Until(() => WorldMap_UIEventHandler.Instance.PremiumMenu_Menu.activeInHierarchy));
            return Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems.FirstOrDefault(i => i.m_premiumCurrencyAmount_small.gameObject.activeSelf);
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

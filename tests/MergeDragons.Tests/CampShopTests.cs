using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The camp's shop menus (Component_NGUI_ShopMenu, opened by the HUD's shop and egg buttons): an item bought with
    /// coins is placed in the camp and charged; one the player lacks the gems for shows the not-enough-gems dialog,
    /// and with the gems it is bought once the purchase is confirmed.
    public class CampShopTests
    {
        /// The camp entered with a UI for popups; run, then the objects the test put in the camp taken away and
        /// the camp left as the player leaves it.
        internal static void InCamp(System.Action test)
        {
            Wallet wallet = Wallet.Take();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                PopupModalsTests.EnsureScreenUi();
                var before = new System.Collections.Generic.HashSet<DrawnObject>(LevelPlayTests.OnBoard());
                try { test(); }
                finally
                {
                    foreach (DrawnObject added in LevelPlayTests.OnBoard()) if (!before.Contains(added)) added.DestroyDrawnObject(DeathReasonID.PurposeFulfilled);
                }
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                wallet.Put();
            }
        }

        static int Count(string prefab)
        {
            return LevelPlayTests.OnBoard().Count(o => o.Definition.PrefabName == prefab);
        }

        [Fact]
        public void ItemsAreBoughtIntoTheCampAndLackingGemsShowsTheDialog()
        {
            InCamp(() =>
            {
                var buttons = InLevel_UIEventHandler.Instance.GetComponentInChildren<Component_UIButtonEventHandler>();
                Currencies.CurrencyAmounts[CurrencyID.Emblems] = 30;
                buttons.ShopButton_Pressed();
                Component_NGUI_ShopMenu_Scroll_Item chest = Component_NGUI_ShopMenu.NGUI_ChestButton_ShopItems.Single();
                int chests = Count("Chest_Coin_1");
                chest.Event_Pressed();
                Assert.Equal(chests + 1, Count("Chest_Coin_1"));
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Emblems));

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                buttons.EggShopButton_Pressed();
                Component_NGUI_ShopMenu_Scroll_Item egg = Component_NGUI_ShopMenu.NGUI_EggButton_ShopItems.Single();
                egg.Event_Pressed();
                var notEnough = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
                Assert.Equal("Not Enough Gems", notEnough.Header.text);
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 15;
                int eggs = Count("Egg_Fire");
                egg.Event_Pressed();
                var confirm = PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null);
                Assert.Equal(eggs, Count("Egg_Fire"));
                confirm.ConfirmButtonPressed();
                Assert.Equal(eggs + 1, Count("Egg_Fire"));
                Assert.Equal(5, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            });
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The camp's shop menus (Component_NGUI_ShopMenu, opened by the HUD's shop and egg buttons; ShopHubTests buys with
    /// coins): an item the player lacks the gems for shows the not-enough-gems dialog, and with the gems it is bought
    /// into the camp once the purchase is confirmed.
    public class CampShopTests
    {
        /// The camp entered; run, then the objects the test put in the camp taken away and
        /// the camp left as the player leaves it.
        internal static void InCamp(System.Action test)
        {
            Wallet wallet = Wallet.Take();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                var before = new System.Collections.Generic.HashSet<DrawnObject>(LevelPlayTests.OnBoard());
                try { test(); }
                finally
                {
                    foreach (DrawnObject added in LevelPlayTests.OnBoard()) if (!before.Contains(added)) added.DestroyDrawnObject(DeathReasonID.PurposeFulfilled);
                }
            }
            finally
            {
                System.Console.WriteLine("MARK cleanup");
                PopupManager.SceneExitCleanup();
                System.Console.WriteLine("MARK leave");
                LevelPlayTests.Leave();
                System.Console.WriteLine("MARK left");
                wallet.Put();
            }
        }

        static int Count(string prefab)
        {
            return LevelPlayTests.OnBoard().Count(o => o.Definition.PrefabName == prefab);
        }

        [Fact]
        public void AGemItemAsksForTheGemsAndIsBoughtOnceConfirmed()
        {
            InCamp(() =>
            {
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "EggShopButton");
                Component_NGUI_ShopMenu_Scroll_Item egg = Component_NGUI_ShopMenu.NGUI_EggButton_ShopItems.Single();
                UICamera.Notify(egg.gameObject, "OnClick", null);
                var notEnough = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
                Assert.Equal("Not Enough Gems", notEnough.Header.text);
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 15;
                int eggs = Count("Egg_Fire");
                UICamera.Notify(egg.gameObject, "OnClick", null);
                var confirm = PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null);
                Assert.Equal(eggs, Count("Egg_Fire"));
                LevelPlayTests.Click(confirm, "m_confirmButton");
                Assert.Equal(eggs + 1, Count("Egg_Fire"));
                Assert.Equal(5, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            });
        }

        [Fact]
        public void TheEggShopOpenedAgainAfterItsGridWasClearedShowsEachItemOnce()
        {
            InCamp(() =>
            {
                Transform grid = InLevel_UIEventHandler.Instance.EggMenu_Grid.transform;
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "EggShopButton");
                int shown = grid.childCount;
                Component_NGUI_ShopMenu.Hide();
                Component_NGUI_ShopMenu.ClearGrid();        // as the challenge level does once its shop tutorial is over

                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "EggShopButton");
                Assert.Equal(shown, grid.childCount);
            });
        }
    }
}

using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The wallet as the camp shows it: the shop hub's chest tab counts the items the coins can pay for as coins come
    /// and go, and coins at their cap put up the banner that asks the player to spend them.
    public class CurrencyInCampTests
    {
        [Fact]
        public void TheShopPipsFollowTheCoinsAndFullCoinsShowTheSpendBanner()
        {
            CampShopTests.InCamp(() =>
            {
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                Currencies.Charge(CurrencyID.Emblems, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
                hud.ShowUberShop();
                Component_NGUI_ShopButton chests = hud.UberShop.TabButtons[2].GetComponent<Component_NGUI_ShopButton>();
                Assert.False(chests.Button_Pip.activeSelf);

                Currencies.Credit(CurrencyID.Emblems, 25);
                Assert.True(chests.Button_Pip.activeSelf);
                Assert.Equal("1", chests.Button_PipCount.text);
                Currencies.Charge(CurrencyID.Emblems, 10);
                Assert.False(chests.Button_Pip.activeSelf);

                Assert.False(hud.Obj_EggButtonSpendBannerTransitioner.IsShowing);
                Currencies.Fill(CurrencyID.Emblems);
                Assert.True(hud.Obj_EggButtonSpendBannerTransitioner.IsShowing);
                hud.Obj_EggButtonSpendBannerTransitioner.HideImmediate();
                hud.UberShop.CloseShopClicked();
            });
        }
    }
}

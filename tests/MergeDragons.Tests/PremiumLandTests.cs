using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    /// The second premium land (Component_NGUI_PremiumLand, offered by the camp HUD's land offer button): bought
    /// through Billing, it stays locked while the store answers unpaid; paid, its land goal is complete and the
    /// offer closes and its fog clears.
    public class PremiumLandTests
    {
        [Fact]
        public void ThePremiumLandUnlocksOnlyOnceItIsPaidFor()
        {
            Goal land = GoalManager.GetPremiumLandGoal2();
            FogTests.Refog();
            CampShopTests.InCamp(() =>
            {
                try
                {
                    // the land locked as a camp without enough dragon power has it
                    land.Reset();
                    InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                    Component_NGUI_PremiumLand offer = hud.PremiumLandPopup;
                    LevelPlayTests.Click(hud, "Land2TimedOfferButton");
                    Assert.True(offer.gameObject.activeSelf);
                    Assert.Equal("$4.99", offer.PriceText.text);
                    // (the land can be bought once the camp's dragons have the power)
                    Assert.Equal(DrawnObject.TotalDragonPower > 4, offer.PurchaseButton.isEnabled);

                    int purchases = StandInStore.Purchases.Count;
                    hud.ShowPremiumLand2TimedOffer(true);
                    Assert.True(offer.PurchaseButton.isEnabled);
                    LevelPlayTests.Click(offer, "PurchaseButton");
                    Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                    FrameDriver.Run(5);
                    Assert.False(StandInStore.Purchases[purchases].Paid);
                    Assert.False(land.Complete || land.FogArea.IsUnfogged);
                    Assert.False(ShopSaveManager.DidPurchasePremiumLand2);

                    StandInStore.ApproveNextPurchase();
                    hud.ShowPremiumLand2TimedOffer(true);
                    LevelPlayTests.Click(offer, "PurchaseButton");
                    Assert.True(TestGame.Until(() => land.Complete));
                    Assert.True(ShopSaveManager.DidPurchasePremiumLand2);
                    Assert.False(offer.gameObject.activeSelf);
                    Assert.True(land.FogArea.IsUnfogged);
                }
                finally
                {
                    // the land locked again, as the camp's next entry lays it anew
                    land.Reset();
                    ShopSaveManager.DidPurchasePremiumLand2 = false;
                }
            });
            FogTests.Refog();
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    // The live event's timed offer: loaded with the event the EOS stand-in serves (Data/eos.json, its custom data
    // names the offer's dragon, resource and amounts), and opened by the HUD button in the event's level.
    public class EventTimedOfferTests
    {
        [Fact]
        public void TheEventLevelsOfferButtonOpensTheOfferLoadedWithTheEvent()
        {
            TestGame.Boot();
            Assert.True(TestGame.Until(() => GGEventManager.IsEventLoaded()));
            GGTimedEventOffer loaded = GGTimedEventOfferManager.GetCurrentOffer();
            Assert.Equal("Egg_Fire", loaded.DragonDefinition.PrefabName);
            string shownKey = "Offer shown for: " + GGEventManager.GetCurrentEvent().GetEventName();
            try
            {
                LevelPlayTests.Enter(GGEventManager.GetCurrentEvent().GetLevelId());
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;

                LevelPlayTests.Click(hud, "EventTimedOfferButton");

                Component_NGUI_ModalEventTimedOffer offer = hud.Modal_EventTimedOffer;
                Assert.True(TestGame.Until(() => offer.Transitioner.IsShowing));     // once the dragon's prefab is there
                Assert.Equal("+1100", offer.ResourceAmountLabel.text);
                Assert.Equal("Fire Dragon Egg", offer.DragonName.text);
                Assert.Equal("+3000", offer.GoldAmountLabel.text);
                Assert.Equal(PremiumCurrencyPackDefinition.GetTimedEventOffer().LocalizedCost, offer.PriceLabel.text);
                Assert.True(GGServices.GetDB().GetBool(shownKey));

                // Bought: the store stand-in answers unpaid, and the offer's items stay off the board.
                int purchases = StandInStore.Purchases.Count, onBoard = LevelPlayTests.OnBoard().Length;
                LevelPlayTests.Click(offer, "BuyButton");
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > purchases));
                FrameDriver.Run(5);
                Assert.Equal(PremiumCurrencyPackDefinition.GetTimedEventOffer().UnityID, StandInStore.Purchases.Last().ProductId);
                Assert.False(StandInStore.Purchases.Last().Paid);
                Assert.Equal(onBoard, LevelPlayTests.OnBoard().Length);
                Assert.False(offer.Transitioner.IsShowing);

                LevelPlayTests.Click(hud, "EventTimedOfferButton");
                Assert.True(TestGame.Until(() => offer.Transitioner.IsShowing));
                LevelPlayTests.Click(offer, "CloseButton");
                Assert.False(offer.Transitioner.IsShowing);
            }
            finally
            {
                GGServices.GetDB().Remove(shownKey);
                LevelPlayTests.Leave();
            }
        }
    }
}

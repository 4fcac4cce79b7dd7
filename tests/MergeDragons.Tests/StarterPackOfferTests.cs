using System;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    // The starter pack, on the camp's map: its gold chest gives the free gold chest bundle and starts the pack's
    // ten-minute offer; the offer chest opens the offer (Modal_TimedBundle, priced in the store) and, once bought,
    // gives the pack's items and gems.
    public class StarterPackOfferTests
    {
        const string k_Bundle = "starter_pack_bundle";

        [Fact]
        public void TheGoldChestStartsTheOfferAndTheBoughtPackGivesItsItemsAndGems()
        {
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                DrawnObject offerChest = LevelPlayTests.OnBoard().Single(o => o.Definition.PrefabName == "StarterPack_Chest");
                LevelPlayTests.OnBoard().Single(o => o.Definition.PrefabName == "StarterPack_GoldChest").Tapped();
                Assert.Equal(EnumTimerStatus.STARTED, GGServices.GetTimerService().GetTimer(k_Bundle).Status);

                offerChest.Tapped();
                Modal_TimedBundle offer = InLevel_UIEventHandler.Instance.ModalTimedBundle;
                Assert.True(offer.transitioner.IsShowing);
                Assert.Equal("$4.99", offer.buttonLabel.text);
                Assert.Equal(new[] { "Crimson Dragon Nest x2", "Gold Storage", "Pegasus Dragon Nest x3", "Gem Pile" }, offer.names.Select(n => n.text));
                StandInStore.ApproveNextPurchase();
                UICamera.Notify(offer.transform.Find("PurchaseButton").gameObject, "OnClick", null);
                Assert.True(TestGame.Until(() => ShopSaveManager.DidPurchaseStarterPack));

                int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                offerChest.Tapped();
                Assert.True(TestGame.Until(() => !offerChest));
                Assert.Equal(gems + 250, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                LootOrb orb = UnityEngine.Object.FindObjectsOfType<LootOrb>().Single(o => o.HasCustomLoot && o.CustomLootBundle.PrefabLoot.Contains("GoldStorage_5"));
                Assert.Equal(new[] { "Dragon_Crimson_Nest", "Dragon_Crimson_Nest", "Dragon_Pegasus_Nest", "Dragon_Pegasus_Nest", "Dragon_Pegasus_Nest", "GoldStorage_5" },
                    orb.CustomLootBundle.PrefabLoot.OrderBy(p => p, StringComparer.Ordinal));
            }
            finally
            {
                ShopSaveManager.DidPurchaseStarterPack = false;
                GGServices.GetBundleService().StopBundleTimer(k_Bundle);
                GGServices.GetTimerService().RemoveTimer(k_Bundle);
                GGServices.GetDB().Remove(k_Bundle);
                LevelPlayTests.Leave();
            }
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Progression dupes (GGProgressionDupeController.CreateCase): a merge may make a dupe of its new object, by the
    // object's Dupe Chance (or always, with the developer console's "always progression dupe" on), shown in a glass case
    // that holds it; tapping the case offers its dupe for gems (Modal_ProgressionDupeOffer).
    public class ProgressionDupeTests
    {
        [Fact]
        public void AMergeMakesADupeOfItsNewObjectInACase()
        {
            DrawnObject[] before = null;
            ConsoleCommands.ToggleAlwaysProgressionDupe();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();

                LevelPlayTests.MergeThreeOnFreeCells("Coin_1");

                DrawnObject glassCase = LevelPlayTests.OnBoard().Except(before).Single(o => o.Definition.PrefabName == "ProgressionDupe_Case_1x1");
                Assert.Equal(new[] { "Coin_2" }, glassCase.CustomLootBundle.PrefabLoot);
            }
            finally
            {
                ConsoleCommands.ToggleAlwaysProgressionDupe();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }
    
        [Fact]
        public void TappingTheCaseOffersItsDupeWhichOnlyGemsBuy()
        {
            DrawnObject[] before = null;
            int gems = Currencies.CurrencyAmounts[CurrencyID.Premium];
            ConsoleCommands.ToggleAlwaysProgressionDupe();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                LevelPlayTests.MergeThreeOnFreeCells("Coin_1");
                FrameDriver.Run(2);
                DrawnObject glassCase = LevelPlayTests.OnBoard().Except(before).Single(o => o.Definition.PrefabName == "ProgressionDupe_Case_1x1");
                Modal_ProgressionDupeOffer offer = InLevel_UIEventHandler.Instance.ModalProgressionDupeOffer;

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 4;
                glassCase.Tapped();
                Assert.True(offer.transitioner.IsShowing);
                Assert.Equal("Coin Stack (Level 2)", offer.itemName.text);
                Assert.Equal("5", offer.purchaseButtonLabel.text);
                offer.OnPurchase();
                Assert.True(glassCase);
                Assert.Equal(4, Currencies.CurrencyAmounts[CurrencyID.Premium]);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                FrameDriver.Run(30);
                glassCase.Tapped();
                offer.OnPurchase();
                DrawnObject bought = LevelPlayTests.OnBoard().Except(before).Single(o => o.Definition.PrefabName == "ProgressionDupe_Case_Purchased_1x1");
                Assert.Equal(new[] { "Coin_2" }, bought.CustomLootBundle.PrefabLoot);
                Assert.Equal(0, Currencies.CurrencyAmounts[CurrencyID.Premium]);
            }
            finally
            {
                ConsoleCommands.ToggleAlwaysProgressionDupe();
                Currencies.CurrencyAmounts[CurrencyID.Premium] = gems;
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }
}
}

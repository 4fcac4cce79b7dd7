using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Rewards as the game's own data brings them to the player: the camp's daily chest plinth and the jeweled eggs it
    // may drop into the egg bank (each leaving a magic coin bag), the camp's zen temple upgraded directly, a merge's dupe, a coin's floating text.
    public class RewardsInPlayTests
    {
        /// In the camp; what the test put on the board is taken down as it leaves.
        static void InCamp(System.Action<DrawnObject[]> body)
        {
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                body(before);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }

        static DrawnObject On(string prefab) { return LevelPlayTests.OnBoard().First(o => o.Definition.PrefabName == prefab); }

        [Fact]
        public void TheCampsPlinthGivesTheDailyChestAndItsJeweledEggsFillTheBank()
        {
            var saved = new SaveData_PlayerData();
            GGDailyChestsManager.OnSave(saved);
            GGEggBankManager.CollectedEggs.Clear();
            try
            {
                InCamp(before =>
                {
                    Assert.True(GGEggBankManager.IsFeatureActive());        // the A/B test's variant
                    DrawnObject plinth = On("DailyChest_Plinth");
                    // Each day's chest comes with a jeweled egg at the sheet's chance (Daily Chest, 0.5).
                    for (int day = 0; day < 30 && LevelPlayTests.Count("JeweledEggNormal") == 0; day++)
                    {
                        GGDailyChestsManager.FastForwardToNextChest();
                        System.Threading.Thread.Sleep(2);
                        plinth.Tapped();
                        FrameDriver.Run(2);
                    }
                    Assert.Contains(LevelPlayTests.OnBoard().Except(before), o => DailyChestDefinition.Definitions.Any(d => d.ChestId == o.Definition.PrefabName));   // the ladder's chest
                    plinth.Tapped();            // none until the next day
                    Assert.Null(GGDailyChestsManager.TryClaimChest());
                    FrameDriver.Run(1);         // the plinth shows no chest, its small flames and the countdown
                    Assert.False(plinth.transform.Find("Chest").gameObject.activeSelf);
                    Assert.True(plinth.transform.Find("LeftFlameSmall").gameObject.activeSelf);
                    Assert.NotNull(plinth.GetComponentInChildren<Component_ProgressMeter>(true));

                    var errors = new LoggedErrors();
                    using (errors)
                    {
                        On("JeweledEggNormal").Tapped();
                        FrameDriver.Run(120);   // it flies to the bank's button and leaves a magic coin bag
                    }
                    Assert.Empty(errors.Messages);
                    Assert.Contains(LevelPlayTests.OnBoard(), o => o.Definition.PrefabName.StartsWith("Magic_Coin_"));
                    Assert.Equal(1, GGEggBankManager.GetCollectedEggsCount());
                    Assert.Equal("Egg_Fire", GGDecisionEggManager.GetEgg(EggContentSlot.Decision1));     // the decision egg's choice
                });
            }
            finally
            {
                GGDailyChestsManager.OnLoad(saved);
                GGEggBankManager.CollectedEggs.Clear();
            }
        }

        [Fact]
        public void AJeweledEggTappedWithTheBankFullBouncesOffItsButton()
        {
            GGEggBankManager.CollectedEggs.Clear();
            try
            {
                InCamp(before =>
                {
                    for (int i = 0; i < 6; i++) GGEggBankManager.AddEgg(true);
                    DrawnObject egg = DrawnObject.CreateInFreeCell("JeweledEggNormal");
                    FrameDriver.Run(2);
                    var errors = new LoggedErrors();
                    using (errors)
                    {
                        egg.Tapped();
                        FrameDriver.Run(120);
                    }
                    Assert.Empty(errors.Messages);
                    Assert.Equal(6, GGEggBankManager.GetCollectedEggsCount());
                });
            }
            finally { GGEggBankManager.CollectedEggs.Clear(); }
        }

        [Fact]
        public void TheCampsTempleIsUpgradedForItsGems()
        {
            int gems = Currencies.CurrencyAmounts[CurrencyID.Premium];
            try
            {
                InCamp(before =>
                {
                    Currencies.CurrencyAmounts[CurrencyID.Premium] = 12;
                    DrawnObject temple = On("ZenTemple_1");
                    temple.Tapped();
                    Component_NGUI_DirectUpgrade button = temple.GetComponent<DirectUpgradeObject>().GetDirectUpgradeUI();
                    Assert.Equal("10", button.UpgradeCost.text);

                    UICamera.Notify(button.transform.Find("UpgradeButton").gameObject, "OnClick", null);
                    Component_NGUI_ModalUpgradeConfirm confirm = PopupModalsTests.Open<Component_NGUI_ModalUpgradeConfirm>(null);
                    confirm.OnClick();
                    Assert.True(TestGame.Until(() => LevelPlayTests.Count("ZenTemple_2") == 1, 0.25f));

                    Assert.Equal(2, Currencies.CurrencyAmounts[CurrencyID.Premium]);
                    Assert.Equal(0, LevelPlayTests.Count("ZenTemple_1"));
                    On("ZenTemple_2").DestroyAndReplaceWith(MatchObjectDefinition.Definitions["ZenTemple_1"]);      // the camp as it was
                });
            }
            finally { Currencies.CurrencyAmounts[CurrencyID.Premium] = gems; }
        }

        [Fact]
        public void AMergeDupesAtItsDataChanceAndTheDupeCostsItsGems()
        {
            InCamp(before =>
            {
                DrawnObject glassCase = null;
                for (int i = 0; i < 60 && glassCase == null; i++)        // LifeFlower_2's Dupe Chance, 0.2
                {
                    DrawnObject[] now = LevelPlayTests.OnBoard();
                    LevelPlayTests.MergeThreeOnFreeCells("LifeFlower_1");
                    glassCase = LevelPlayTests.OnBoard().Except(now).FirstOrDefault(o => o.Definition.PrefabName == "ProgressionDupe_Case_1x1");
                    if (glassCase == null) LevelPlayTests.TakeDownNew(now);
                }
                Assert.NotNull(glassCase);
                Assert.Equal(new[] { "LifeFlower_2" }, glassCase.CustomLootBundle.PrefabLoot);
                FrameDriver.Run(2);
                glassCase.Tapped();
                Assert.Equal("5", InLevel_UIEventHandler.Instance.ModalProgressionDupeOffer.purchaseButtonLabel.text);
                InLevel_UIEventHandler.Instance.ModalProgressionDupeOffer.transitioner.HideImmediate();
            });
        }

        [Fact]
        public void ATappedCoinShowsItsFloatingText()
        {
            int coins = Currencies.CurrencyAmounts[CurrencyID.Emblems];
            try
            {
                InCamp(before =>
                {
                    Currencies.CurrencyAmounts[CurrencyID.Emblems] = 0;
                    DrawnObject coin = DrawnObject.CreateInFreeCell("Coin_1");
                    FrameDriver.Run(2);

                    coin.Tapped();

                    Assert.Contains(Object.FindObjectsOfType<FloatingText>(), t => t.GetComponent<TMPro.TextMeshPro>()?.text == "+$1");
                    Assert.Equal(1, Currencies.CurrencyAmounts[CurrencyID.Emblems]);
                });
            }
            finally { Currencies.CurrencyAmounts[CurrencyID.Emblems] = coins; }
        }
    }
}

using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The decision egg (GGDecisionEggManager): choosing a slot tells the view once per change, and nothing is
    /// opened before a slot is chosen. (The candidate eggs come from the "_Data_EggBankEggContent" sheet, which only
    /// the data load reads.)</summary>
    public class DecisionEggTests
    {
        /// In the camp, a jeweled egg from the daily chest plinth is tapped into the bank; the HUD's bank button opens
        /// the bank, whose egg, tapped, splits open into a decision egg; tapped again it opens the choice, where a
        /// choice is made and submitted: the chosen egg takes its place in the bank, which, bought, brings it to the camp.
        [Fact]
        public void AJeweledEggSplitOpenInTheBankIsADecisionEggWhoseChoiceTheBankBrings()
        {
            Wallet wallet = Wallet.Take();
            var saved = new SaveData_PlayerData();
            GGDailyChestsManager.OnSave(saved);
            GGEggBankManager.CollectedEggs.Clear();
            DrawnObject[] before = null;
            var errors = new LoggedErrors();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject plinth = before.First(o => o.Definition.PrefabName == "DailyChest_Plinth");
                for (int day = 0; day < 30 && LevelPlayTests.Count("JeweledEggNormal") == 0; day++)
                {
                    GGDailyChestsManager.FastForwardToNextChest();
                    System.Threading.Thread.Sleep(2);
                    plinth.Tapped();
                    FrameDriver.Run(2);
                }
                LevelPlayTests.OnBoard().First(o => o.Definition.PrefabName == "JeweledEggNormal").Tapped();
                FrameDriver.Run(120);
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "Egg_Bank");
                FrameDriver.Run(2);
                Modal_EggBank bank = InLevel_UIEventHandler.Instance.ModalEggBank;
                UI_EggBankItem egg = bank.EggList.GetComponentsInChildren<UI_EggBankItem>().First();
                Assert.False(bank.openBankButton.isEnabled);

                UICamera.Notify(egg.gameObject, "OnClick", null);
                Assert.Equal("JeweledEggDecision", GGEggBankManager.GetEggAt(0).Name);
                Assert.Equal("JeweledEggDecision", egg.Icon.PrefabNameOfDrawnObject);
                Assert.False(bank.openBankButton.isEnabled);

                Modal_DecisionEgg choice = InLevel_UIEventHandler.Instance.ModalDecisionEgg;
                UICamera.Notify(egg.gameObject, "OnClick", null);
                FrameDriver.Run(2);
                Assert.True(choice.Transition.IsShowing);
                LevelPlayTests.Click(choice, "CloseButton");        // closed, and opened again from the bank
                FrameDriver.Run(30);
                Assert.False(choice.Transition.IsShowing);
                UICamera.Notify(egg.gameObject, "OnClick", null);
                FrameDriver.Run(2);
                Assert.Equal("Chest_Egg_Fire", choice.transform.Find("Choice2").GetComponent<UI_DecisionEggItem>().Icon.PrefabNameOfDrawnObject);
                Assert.False(choice.OkayButton.activeSelf);
                LevelPlayTests.Click(choice, "Choice2");
                Assert.True(choice.OkayButton.activeSelf);
                LevelPlayTests.Click(choice, "OkayButton");
                FrameDriver.Run(30);
                Assert.False(choice.Transition.IsShowing);
                Assert.Equal("Chest_Egg_Fire", GGEggBankManager.GetEggAt(0).Name);
                Assert.Equal("Chest_Egg_Fire", egg.Icon.PrefabNameOfDrawnObject);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 100;
                int cost = GGEggBankManager.GetCost();
                Assert.True(bank.openBankButton.isEnabled);
                LevelPlayTests.Click(bank, "openBankButton");
                LevelPlayTests.Click(PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null), "m_confirmButton");
                Assert.True(TestGame.Until(() => LevelPlayTests.Count("EggBank") == 1));
                FrameDriver.Run(120);       // it lands
                Assert.Equal(100 - cost, Currencies.CurrencyAmounts[CurrencyID.Premium]);
                Assert.Equal(0, GGEggBankManager.GetCollectedEggsCount());
                int chests = LevelPlayTests.Count("Chest_Egg_Fire");
                LevelPlayTests.OnBoard().First(o => o.Definition.PrefabName == "EggBank").Tapped();
                Assert.True(TestGame.Until(() => LevelPlayTests.Count("Chest_Egg_Fire") == chests + 1));
                Assert.Empty(errors.Messages);
            }
            finally
            {
                errors.Dispose();
                PopupManager.SceneExitCleanup();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
                GGDailyChestsManager.OnLoad(saved);
                GGEggBankManager.CollectedEggs.Clear();
                wallet.Put();
            }
        }

        [Fact]
        public void ChoosingASlotNotifiesOncePerChangeAndSubmittingNothingOpensNothing()
        {
            int updates = 0;
            System.Action onUpdated = () => updates++;
            GGDecisionEggManager.Updated += onUpdated;
            try
            {
                GGDecisionEggManager.Select(EggContentSlot.Decision2);
                GGDecisionEggManager.Select(EggContentSlot.Decision2);
                Assert.Equal(1, updates);

                GGDecisionEggManager.Select(EggContentSlot.None);
                Assert.Equal(2, updates);
                Assert.False(GGDecisionEggManager.Submit());
            }
            finally
            {
                GGDecisionEggManager.Updated -= onUpdated;
                GGDecisionEggManager.Select(EggContentSlot.None);
            }
        }
    }
}

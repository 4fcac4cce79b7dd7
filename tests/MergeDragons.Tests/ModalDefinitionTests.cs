using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class ModalDefinitionTests
    {
        [Fact]
        public void GemPurchaseConfirmationTurnsIntoANoticeInNoPurchaseMode()
        {
            bool was = Game.NoPurchaseModeOn;
            try
            {
                Game.NoPurchaseModeOn = false;
                var confirm = Assert.IsType<ModalConfirmPurchaseDefinition>(ModalDialogDefinition.Presets.PurchaseConfirmation("Buy", "Sure?", CurrencyID.Premium, 25, true, null));
                Assert.Equal(25, confirm.Cost);
                Assert.Equal("Buy", confirm.HeaderText);

                Game.NoPurchaseModeOn = true;
                var notice = Assert.IsAssignableFrom<ModalGeneric1ButtonDefinition>(ModalDialogDefinition.Presets.PurchaseConfirmation("Buy", "Sure?", CurrencyID.Premium, 25, true, null));
                Assert.IsNotType<ModalConfirmPurchaseDefinition>(notice);
                Assert.IsType<ModalConfirmPurchaseDefinition>(ModalDialogDefinition.Presets.PurchaseConfirmation("Buy", "Sure?", CurrencyID.Emblems, 25, true, null));
                Assert.IsNotType<ModalConfirmStarterPackDefinition>(ModalDialogDefinition.Presets.StarterPackPurchaseConfirmation("Pack", "Sure?", "$4.99", true, null, false, null, null));
            }
            finally { Game.NoPurchaseModeOn = was; }
        }

        [Fact]
        public void TwoButtonPresetCarriesItsLabelsAndCallbacks()
        {
            bool confirmed = false, declined = false;
            ModalGeneric2ButtonDefinition def = ModalGeneric2ButtonDefinition.Presets.Simple2Button("Title", "Body", "Yes", "No", () => confirmed = true, () => declined = true, null, false, false);
            Assert.Equal("ModalDialogGeneric2Button", def.PrefabName);
            Assert.Equal("Yes", def.ConfirmButtonLabel);
            Assert.Equal("No", def.DeclineButtonLabel);
            Assert.False(def.CloseWithExternalTap || def.ObscureScreen);
            def.ConfirmCallback();
            def.DeclineCallback();
            Assert.True(confirmed && declined);
        }
    }
}

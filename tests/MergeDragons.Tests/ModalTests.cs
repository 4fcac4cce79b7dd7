using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class ModalTests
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

        [Fact]
        public void VideoFailedOkayRunsTheCallbackOnceAndCloses()
        {
            TestGame.Boot();
            var modal = WorldMap_UIEventHandler.Instance.transform.Find("VideoFailed").GetComponent<Component_NGUI_VideoFailed>();
            modal.transition.Show(false);
            int calls = 0;
            modal.Show(() => calls++);

            GameObject okay = modal.transform.Find("OkayButton").gameObject;
            UICamera.Notify(okay, "OnClick", null);
            UICamera.Notify(okay, "OnClick", null);
            FrameDriver.Run(10);

            Assert.Equal(1, calls);
            Assert.False(modal.transition.IsShowing);
        }

        [Fact]
        public void ATapOutsideAModalThatClosesOnExternalTapHidesIt()
        {
            TestGame.Boot();
            try
            {
                PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("Title", "Body", "Okay", false, null).SetExternalTapClose(true));
                var closer = SettingsScreenTests.Shown<Component_NGUI_CloseWithExternalTap>();
                Component_NGUI_UITransition transition = closer.GetComponent<Component_NGUI_UITransition>();
                Assert.True(transition.IsShowing);

                // The player touches the screen where no NGUI widget is.
                Input.SetMouseButton(0, true);
                Assert.True(TestGame.Until(() => !transition.IsShowing));
            }
            finally
            {
                Input.SetMouseButton(0, false);
                PopupModalsTests.CloseAll();
                TestGame.ResetScene();
            }
        }
    }
}

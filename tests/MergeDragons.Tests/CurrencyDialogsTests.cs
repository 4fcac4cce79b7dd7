using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The not-enough-gems dialog (Currencies.ShowNotEnoughPremiumCurrency): its button takes the player to the gem
    /// store; with purchases turned off the player is told gems cannot be spent instead.
    public class CurrencyDialogsTests : System.IDisposable
    {
        public CurrencyDialogsTests()
        {
            TestGame.ResetScene();
            ScreenHost.Ensure();
            PopupManager.SceneExitCleanup();
            FrameDriver.Run(2);         // the popup an earlier test left is destroyed at the frame's end
        }

        public void Dispose()
        {
            Game.NoPurchaseModeOn = false;
            GemStoreTests.CloseStore();
        }

        [Fact]
        public void NotEnoughGemsDialogsButtonOpensTheGemStore()
        {
            Currencies.ShowNotEnoughPremiumCurrency();
            var dialog = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
            Assert.Equal("Not Enough Gems", dialog.Header.text);

            dialog.MainButtonPressed();
            GameObject store = WorldMap_UIEventHandler.Instance.PremiumMenu_Menu;
            Assert.True(TestGame.Until(() => store.GetComponent<Component_NGUI_UITransition>().IsShowing));
            Assert.NotEmpty(Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems);
        }

        [Fact]
        public void WithPurchasesOffTheDialogSaysGemsCannotBeSpent()
        {
            Game.NoPurchaseModeOn = true;
            Currencies.ShowNotEnoughPremiumCurrency();
            var dialog = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
            Assert.Equal("Can't Spend Gems", dialog.Header.text);

            dialog.MainButtonPressed();
            FrameDriver.Run(20);
            Assert.False(WorldMap_UIEventHandler.Instance.PremiumMenu_Menu.activeInHierarchy);
        }
    }
}

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// More time for gems (ModalBuyTime, opened from the level timer while it runs low): confirmed, the gems are
    /// charged and the time added; without the gems the not-enough-gems dialog comes instead.
    public class BuyTimeTests
    {
        [Fact]
        public void TheLowTimerSellsMoreTimeForGems()
        {
            Wallet wallet = Wallet.Take();
            var player = new SaveData_PlayerData();
            GGChallengeLevelController.OnSave(player);
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = true });
                GGChallengeLevelController challenge = Singleton<GGChallengeLevelController>.Instance;
                challenge.SetSavedData(10f, 0);
                Component_NGUI_LevelTimer timer = InLevel_UIEventHandler.Instance.LevelTimer;
                timer.SetTimerValue(10f, 100f, false);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                timer.OnTimerClicked();
                var modal = PopupModalsTests.Open<Component_NGUI_ModalBuyTime>(null);
                Assert.Equal("50", modal.GemCostLabel.text);
                modal.OnConfirm();
                var notEnough = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
                Assert.Equal("Not Enough Gems", notEnough.Header.text);
                Assert.Equal(10f, challenge.TimeLeftInSeconds);
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 60;
                timer.OnTimerClicked();
                modal = PopupModalsTests.Open<Component_NGUI_ModalBuyTime>(null);
                modal.OnConfirm();
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.True(challenge.TimeLeftInSeconds > 10f + challenge.GetTimeAwarded() - 1f);
                Assert.Equal(100, challenge.GetTimeBoostCost());
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                GGChallengeLevelController.OnLoad(player);
                wallet.Put();
            }
        }
    }
}

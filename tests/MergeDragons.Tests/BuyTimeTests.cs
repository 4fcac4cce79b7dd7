using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// More time for gems (ModalBuyTime, opened by a tap on the challenge level's timer while it runs low): confirmed,
    /// the gems are charged, the time added and the offer goes away; without the gems the not-enough-gems dialog
    /// comes instead, and the timer tapped again offers the time again.
    public class BuyTimeTests
    {
        [Fact]
        public void TheLowTimerSellsMoreTimeForGems()
        {
            Wallet wallet = Wallet.Take();
            var player = new SaveData_PlayerData();
            GGChallengeLevelController.OnSave(player);
            bool tipSeen = TomeTip.TipsShownBefore.Contains("Tip_Challenge_Levels_Shop");
            if (!tipSeen) TomeTip.TipsShownBefore.Add("Tip_Challenge_Levels_Shop");    // (its shop tutorial done before)
            try
            {
                LevelPlayTests.Enter(ChallengeTimerTests.k_Level);
                GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = true });
                GGChallengeLevelController challenge = Singleton<GGChallengeLevelController>.Instance;
                challenge.SetSavedData(10f, 0);
                FrameDriver.Run(1);
                Component_NGUI_LevelTimer timer = InLevel_UIEventHandler.Instance.LevelTimer;

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                SettingsScreenTests.Click(timer.gameObject);
                var modal = PopupModalsTests.Open<Component_NGUI_ModalBuyTime>(null);
                Assert.Equal("50", modal.GemCostLabel.text);
                LevelPlayTests.Click(modal, "ConfirmButton");
                var notEnough = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
                Assert.Equal("Not Enough Gems", notEnough.Header.text);
                Assert.InRange(challenge.TimeLeftInSeconds, 9f, 10f);
                // Closed, it opens the gem store, and the offer comes back under it: the player closes both.
                LevelPlayTests.Click(notEnough, "CloseBox");
                Assert.True(TestGame.Until(() => InLevel_UIEventHandler.Instance.PremiumMenu_Menu.activeInHierarchy && (modal = Object.FindObjectOfType<Component_NGUI_ModalBuyTime>()) != null));
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance.PremiumMenu_Menu.transform, "CloseButton");
                LevelPlayTests.Click(modal, "CancelButton");
                Assert.True(TestGame.Until(() => Object.FindObjectOfType<Component_NGUI_ModalBuyTime>() == null));
                Assert.Equal(LevelStateID.Playing, Game.Instance.CurrentLevel.State);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 60;
                float left = challenge.TimeLeftInSeconds;
                SettingsScreenTests.Click(timer.gameObject);
                modal = PopupModalsTests.Open<Component_NGUI_ModalBuyTime>(null);
                LevelPlayTests.Click(modal, "ConfirmButton");
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.True(challenge.TimeLeftInSeconds > left + challenge.GetTimeAwarded() - 1f);
                Assert.Equal(100, challenge.GetTimeBoostCost());
                Assert.True(TestGame.Until(() => Object.FindObjectOfType<Component_NGUI_ModalBuyTime>() == null));
                FrameDriver.Run(30);
                Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalBuyTime>());
            }
            finally
            {
                if (!tipSeen) TomeTip.TipsShownBefore.Remove("Tip_Challenge_Levels_Shop");
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                Level.DeleteSaveFileAndBackup(ChallengeTimerTests.k_Level);
                GGChallengeLevelController.OnLoad(player);
                wallet.Put();
            }
        }
    }
}

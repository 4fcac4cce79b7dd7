using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The level's start tip (its Level Start Tip column): shown in the tome tip window once the level has loaded
    // (Level.ShowLevelStartTipAndStartMusic), and put away, remembered as shown, when the player is done with it.
    // A tip with a cinematic (its Cinematics ID, a _Data_Cinematics row timed Before) plays it first, with the HUD's
    // black bars on, and shows the tip once the cinematic has ended.
    public class TomeTipTests
    {
        [Fact]
        public void ALevelsStartTipShowsWhenItHasLoaded()
        {
            LevelData data = LevelDataManager.LevelData[LevelPlayTests.k_Level];
            bool shown = TomeTip.TipsShownBefore.Remove("Tip_Welcome");
            data.LevelStartTipID = "Tip_Welcome";
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                TomeTipWindowComponent window = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
                Assert.True(window.IsShowing);
                Assert.Equal(TomeTip.Tips["Tip_Welcome"].CurrentStep.Text, window.m_bodyLabel.text);

                SettingsScreenTests.Click(window.m_doneButton);

                Assert.False(window.IsShowing);
                Assert.Contains("Tip_Welcome", TomeTip.TipsShownBefore);
            }
            finally
            {
                data.LevelStartTipID = string.Empty;
                if (!shown) TomeTip.TipsShownBefore.Remove("Tip_Welcome");
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void ATipsCinematicPlaysBeforeTheTip()
        {
            TomeTip tip = TomeTip.Tips["Tip_Welcome"];
            bool shown = TomeTip.TipsShownBefore.Contains("Tip_Welcome");
            LevelPlayTests.Enter(LevelPlayTests.k_Level);
            tip.m_cinematicsID = "Cinematic_Welcome";
            try
            {
                GGCinematicController cinematic = InLevel_UIEventHandler.Instance.GGCinematicController;
                TomeTipWindowComponent window = InLevel_UIEventHandler.Instance.TomeTipWindowComponent;
                Assert.True(tip.Show());
                Assert.True(cinematic.IsInCinematic());
                Assert.False(cinematic.HUD.activeSelf);
                Assert.False(window.IsShowing);

                Assert.True(TestGame.Until(() => window.IsShowing));
                Assert.False(cinematic.IsInCinematic());
                Assert.True(cinematic.HUD.activeSelf);
                SettingsScreenTests.Click(window.m_doneButton);
            }
            finally
            {
                tip.m_cinematicsID = string.Empty;
                if (!shown) TomeTip.TipsShownBefore.Remove("Tip_Welcome");
                LevelPlayTests.Leave();
            }
        }
    }
}

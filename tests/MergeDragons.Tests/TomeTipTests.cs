using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The level's start tip (its Level Start Tip column): shown in the tome tip window once the level has loaded
    // (Level.ShowLevelStartTipAndStartMusic), and put away, remembered as shown, when the player is done with it.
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

                window.Event_NextPressed();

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
    }
}

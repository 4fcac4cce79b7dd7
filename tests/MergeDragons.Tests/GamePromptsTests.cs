using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The rating and feedback prompts of the boot object (Game): the pre-rate dialog, its answers
    /// (UniRate prompt, or the feedback dialog and the declined mark) and the negative feedback email.</summary>
    public class GamePromptsTests : System.IDisposable
    {
        public GamePromptsTests()
        {
            TestGame.Boot();
            PopupModalsTests.CloseAll();
            // The metrics that the analytics read, loaded as the game data load does.
            if (InnerMetrics.GetSaveDataObject() == null) InnerMetrics.Init(GGSaveLoad.LoadMetrics());
            // (a dialog left open closes as declined)
            foreach (var dialog in Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>()) Object.DestroyImmediate(dialog.gameObject);
            UniRate.Instance.Reset();
        }

        public void Dispose()
        {
            PopupModalsTests.CloseAll();
        }

        static Component_NGUI_ModalDialog2ButtonPlain ShowPreRate()
        {
            Game.Instance.ShowPreRateDialog();
            FrameDriver.Run(2);
            var dialog = Object.FindObjectsOfType<Component_NGUI_ModalDialog2ButtonPlain>().Single();
            Assert.Equal(I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Title, dialog.Header.text);
            return dialog;
        }

        [Fact]
        public void LovingTheGameOpensTheStoreRatingPrompt()
        {
            int shown = UniRate.Instance.PromptsShown;

            ShowPreRate().MainButtonPressed();

            Assert.Equal(shown + 1, UniRate.Instance.PromptsShown);
        }

        [Fact]
        public void LovingTheGameWithoutANetworkReportsTheRatingFailure()
        {
            int shown = UniRate.Instance.PromptsShown;
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                ShowPreRate().MainButtonPressed();
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }

            Assert.Equal(shown, UniRate.Instance.PromptsShown);
            Assert.Contains(Fabric.Crashlytics.Crashlytics.Exceptions, e => e.Reason.Contains("UniRate Error: NetworkError"));
        }

        [Fact]
        public void AMehAnswerDeclinesRatingAndAsksForFeedback()
        {
            UniRate.Instance.usesUntilPrompt = 0;
            UniRate.Instance.daysUntilPrompt = 0;
            Assert.True(UniRate.Instance.ShouldPromptForRating());

            ShowPreRate().RedButtonPressed();
            FrameDriver.Run(2);

            Assert.False(UniRate.Instance.ShouldPromptForRating());
            Assert.Contains(Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>(), d => d.Header.text == I2.Loc.ScriptLocalization.Script.Dialog_SendFeedback_Title);
        }

        [Fact]
        public void NoRatingDialogBeforeEnoughLevelsAreWon()
        {
            UniRate.Instance.usesUntilPrompt = 0;
            UniRate.Instance.daysUntilPrompt = 0;

            Assert.False(Game.Instance.TryShowRatingDialog());
        }

        [Fact]
        public void NegativeFeedbackOpensAMailToTheFeedbackAddress()
        {
            Game.Instance.Event_EmailNegativeFeedbackRequested();

            Assert.Equal("mailto:feedback@support.example?subject=Feedback%20for%20Merge%20Dragons&body=Merge%20Dragons%20could%20be%20better.%20I%20wish%20that...%20%20%20%20", Application.OpenedURLs.Last());
        }

        [Fact]
        public void QuittingOnAndroidAsksFirstAndCancellingKeepsTheGameRunning()
        {
            RuntimePlatform platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            try
            {
                Game.Instance.Quit();
                FrameDriver.Run(2);
                var dialog = Object.FindObjectsOfType<Component_NGUI_ModalDialog2ButtonPlain>().Single();
                Assert.Equal(I2.Loc.ScriptLocalization.Script.Android_BackExitConfirm_Header, dialog.Header.text);

                dialog.RedButtonPressed();
                FrameDriver.Run(2);

                Assert.False(Game.IsShuttingDown);
                Assert.False(Application.IsQuitting);
            }
            finally
            {
                Application.platform = platform;
            }
        }
    }
}

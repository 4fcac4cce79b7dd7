using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // A screen of the game's UI as the scene holds it: the UI root with its modal panel and PopupManager, and the
    // AudioManager the popups play their sounds through. Popups open through PopupManager.Show, as the game does.
    internal static class S5Ui
    {
        public static void Scene()
        {
            TestGame.Boot();
            if (!AssetMap.IsLoaded()) AssetMap.Load(); // a load step of the game; PrefabDB asks it which assets are bundled
            S5Services.RunUntil(AssetMap.IsLoaded);
            TestGame.LeaveWorldMap(); // a screen of its own in the world map's place, with the booted game's audio manager
            PopupManager.SceneExitCleanup();
            var root = new GameObject("UI Root");
            root.AddComponent<UIPanelManager>();
            root.AddComponent<PopupManager>();
        }

        public static T Shown<T>() where T : Component
        {
            FrameDriver.Run(3);
            return Object.FindObjectOfType<T>();
        }
    }

    // Reporting a player: the report popup that the block-or-report popup opens, the report sent to the moderation
    // stand-in, the report-sent popup, and the warning a reported player gets.
    public class ReportPlayerScreensTests
    {
        [Fact]
        public void ReportWithADetailIsSentAndTheSentPopupFollows()
        {
            TestGame.Boot();
            S5Ui.Scene();
            string reported = "s5_reported_" + System.Guid.NewGuid().ToString("N");
            PopupManager.Show(new ModalReportDefinition(new GGUserModel { Name = "Troll", ServogramId = reported }));

            Component_NGUI_ModalReport report = S5Ui.Shown<Component_NGUI_ModalReport>();
            Assert.NotNull(report);
            Assert.Contains("Troll", report.reportLabel.text);
            Assert.False(report.reportButton.isEnabled);
            report.OnReasonDetailChanged("   ");
            Assert.False(report.reportButton.isEnabled); // blanks are no detail

            report.OnReasonDetailChanged("rude camp name");
            Assert.True(report.reportButton.isEnabled);
            report.OnReportUserClicked();

            Assert.False(GGServices.GetInstogramService().CanReport(reported)); // once per player
            Component_NGUI_ModalReportOkay sent = S5Ui.Shown<Component_NGUI_ModalReportOkay>();
            Assert.NotNull(sent);
            sent.OnExitClicked();
            FrameDriver.Run(60);
            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportOkay>()); // closed and let go by PopupManager
            TestGame.ResetScene();
        }

        [Fact]
        public void ReportedPlayerSeesTheReasonOfTheWarning()
        {
            TestGame.Boot();
            S5Ui.Scene();
            PopupManager.Show(new ModalReportReceivedDefinition(new UserStateData { state = "REPORTED", reason = "spam", incidentTag = "s5" }));

            Component_NGUI_ModalReportReceived warning = S5Ui.Shown<Component_NGUI_ModalReportReceived>();

            Assert.NotNull(warning);
            Assert.False(string.IsNullOrEmpty(warning.reportReasonLabel.text));
            warning.OnExitClicked();
            FrameDriver.Run(60);
            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportReceived>());
            TestGame.ResetScene();
        }

        [Fact]
        public void AndroidBackButtonClosesThePopupOnTop()
        {
            S5Ui.Scene();
            int handlers = Game.NumAndroidBackButtonHandlersShowing;
            PopupManager.Show("Modal_ReportOkay");
            Assert.NotNull(S5Ui.Shown<Component_NGUI_ModalReportOkay>());
            Assert.Equal(handlers + 1, Game.NumAndroidBackButtonHandlersShowing);

            ConsoleCommands.SimulateAndroidBackButtonPress(); // the developer console's back button
            FrameDriver.Run(60);

            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportOkay>());
            Assert.False(ConsoleCommands.TEST_SimulateAndroidBackButtonPress); // one press closes one popup
            Assert.Equal(handlers, Game.NumAndroidBackButtonHandlersShowing);
            TestGame.ResetScene();
        }
    }
}

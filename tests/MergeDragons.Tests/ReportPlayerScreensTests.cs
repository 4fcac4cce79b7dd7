using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Reporting a player: the report popup that the block-or-report popup opens, the report sent to the moderation
    // stand-in, the report-sent popup, and the warning a reported player gets.
    public class ReportPlayerScreensTests
    {
        [Fact]
        public void ReportWithADetailIsSentAndTheSentPopupFollows()
        {
            TestGame.Boot();
            PopupModalsTests.CloseAll();
            string reported = "s5_reported_" + System.Guid.NewGuid().ToString("N");
            PopupManager.Show(new ModalReportDefinition(new GGUserModel { Name = "Troll", ServogramId = reported }));

            Component_NGUI_ModalReport report = SettingsScreenTests.Shown<Component_NGUI_ModalReport>();
            Assert.NotNull(report);
            Assert.Contains("Troll", report.reportLabel.text);
            Assert.False(report.reportButton.isEnabled);
            report.detailInput.value = "   "; // typed
            Assert.False(report.reportButton.isEnabled); // blanks are no detail

            report.detailInput.value = "rude camp name"; // typed
            Assert.True(report.reportButton.isEnabled);
            LevelPlayTests.Click(report, "reportButton");

            Assert.False(GGServices.GetInstogramService().CanReport(reported)); // once per player
            Component_NGUI_ModalReportOkay sent = SettingsScreenTests.Shown<Component_NGUI_ModalReportOkay>();
            Assert.NotNull(sent);
            LevelPlayTests.Click(sent, "OkayButton");
            FrameDriver.Run(60);
            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportOkay>()); // closed and let go by PopupManager
            PopupModalsTests.CloseAll();
            TestGame.ResetScene();
        }

        [Fact]
        public void ReportedPlayerSeesTheReasonOfTheWarning()
        {
            TestGame.Boot();
            PopupModalsTests.CloseAll();
            PopupManager.Show(new ModalReportReceivedDefinition(new UserStateData { state = "REPORTED", reason = "spam", incidentTag = "s5" }));

            Component_NGUI_ModalReportReceived warning = SettingsScreenTests.Shown<Component_NGUI_ModalReportReceived>();

            Assert.NotNull(warning);
            Assert.False(string.IsNullOrEmpty(warning.reportReasonLabel.text));
            LevelPlayTests.Click(warning, "CloseButton");
            FrameDriver.Run(60);
            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportReceived>());
            PopupModalsTests.CloseAll();
            TestGame.ResetScene();
        }

        [Fact]
        public void AndroidBackButtonClosesThePopupOnTop()
        {
            TestGame.Boot();
            PopupModalsTests.CloseAll();
            int handlers = Game.NumAndroidBackButtonHandlersShowing;
            PopupManager.Show("Modal_ReportOkay");
            Assert.NotNull(SettingsScreenTests.Shown<Component_NGUI_ModalReportOkay>());
            Assert.Equal(handlers + 1, Game.NumAndroidBackButtonHandlersShowing);

            ConsoleCommands.SimulateAndroidBackButtonPress(); // the developer console's back button
            FrameDriver.Run(60);

            Assert.Null(Object.FindObjectOfType<Component_NGUI_ModalReportOkay>());
            Assert.False(ConsoleCommands.TEST_SimulateAndroidBackButtonPress); // one press closes one popup
            Assert.Equal(handlers, Game.NumAndroidBackButtonHandlersShowing);
            PopupModalsTests.CloseAll();
            TestGame.ResetScene();
        }
    }
}

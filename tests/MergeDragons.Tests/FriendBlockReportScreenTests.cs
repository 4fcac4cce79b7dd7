using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class FriendBlockReportScreenTests
    {
        /// <summary>Runs frames until PopupManager has opened a popup of type T that shows the given player.</summary>
        static T Open<T>(System.Func<T, UILabel> nameLabel, string playerName) where T : Component
        {
            T found = null;
            ServiceBoot.RunUntil(() =>
            {
                foreach (T popup in Object.FindObjectsOfType<T>())
                    if (popup.gameObject.activeInHierarchy && nameLabel(popup).text == playerName) { found = popup; return true; }
                return false;
            });
            return found;
        }

        [Fact]
        public void BlockingAFriendFromTheBlockOrReportPopupAsksAgainThenBlocks()
        {
            TestGame.Boot();
            var friend = new GGUserModel.Friend { Id = "t4-friend-1", Name = "Ember", ServogramId = "t4-servogram-1", ProfileType = GGUserModel.Friend.Type.Player };

            Assert.True(GGFriendUtils.ShowBlockOrReportUserPopup(friend, GGFriendUtils.GetDefaultBlockAction(friend)));
            var blockOrReport = Open<Component_NGUI_ModalBlockOrReport>(p => p.profileNameLabel, "Ember");
            Assert.NotNull(blockOrReport);
            Assert.Equal(I2.Loc.ScriptLocalization.Dialogs.Block_Report_Question, blockOrReport.actionLabel.text);

            LevelPlayTests.Click(blockOrReport, "BlockButton");
            var confirm = Open<Component_NGUI_ModalBlockUnBlock>(p => p.profileNameLabel, "Ember");
            Assert.Equal(I2.Loc.ScriptLocalization.Dialogs.Block_Question, confirm.question.text);
            LevelPlayTests.Click(confirm, "ActionButton");

            Assert.True(friend.IsBlocked);
            // A blocked friend is not offered the popup again.
            Assert.False(GGFriendUtils.ShowBlockOrReportUserPopup(friend, GGFriendUtils.GetDefaultBlockAction(friend)));
        }

        [Fact]
        public void AnAlreadyReportedPlayerCannotBeReportedAgain()
        {
            TestGame.Boot();
            var friend = new GGUserModel.Friend { Id = "t4-friend-2", Name = "Cinder", ServogramId = "t4-servogram-2-" + System.Guid.NewGuid().ToString("N"), ProfileType = GGUserModel.Friend.Type.Player };
            var instogram = GGServices.GetInstogramService();
            instogram.SubmitReport(friend.ServogramId, instogram.GetReportReasons()[0], "en");

            GGFriendUtils.ShowBlockOrReportUserPopup(friend, GGFriendUtils.GetDefaultBlockAction(friend));
            var popup = Open<Component_NGUI_ModalBlockOrReport>(p => p.profileNameLabel, "Cinder");

            Assert.Equal(I2.Loc.ScriptLocalization.Dialogs.Block_Reporting_User_Already_Reported, popup.actionLabel.text);
            Assert.False(popup.reportButton.GetComponent<Collider>().enabled);
            LevelPlayTests.Click(popup, "CloseButton");
        }

        [Fact]
        public void ReportingAPlayerNeedsADetailThenReportsThemAndThanks()
        {
            TestGame.Boot();
            var friend = new GGUserModel.Friend { Id = "t4-friend-3", Name = "Ash", ServogramId = "t4-servogram-3-" + System.Guid.NewGuid().ToString("N"), ProfileType = GGUserModel.Friend.Type.Player };
            GGFriendUtils.ShowBlockOrReportUserPopup(friend, GGFriendUtils.GetDefaultBlockAction(friend));
            LevelPlayTests.Click(Open<Component_NGUI_ModalBlockOrReport>(p => p.profileNameLabel, "Ash"), "reportButton");

            Component_NGUI_ModalReport report = null;
            Assert.True(ServiceBoot.RunUntil(() => (report = Object.FindObjectOfType<Component_NGUI_ModalReport>()) != null && report.reportLabel.text.Contains("Ash")));
            var reasons = report.reportListParent.GetComponentsInChildren<Component_NGUI_FriendReportReason>(true);
            Assert.Equal(GGServices.GetInstogramService().GetReportReasons().Length, reasons.Length);
            Assert.True(reasons[0].GetComponent<UIToggle>().value);
            Assert.False(report.reportButton.isEnabled);

            report.detailInput.value = "   "; // typed
            Assert.False(report.reportButton.isEnabled);
            report.detailInput.value = "rude camp name"; // typed
            Assert.True(report.reportButton.isEnabled);
            SettingsScreenTests.Click(reasons[1].gameObject);
            LevelPlayTests.Click(report, "reportButton");

            Assert.False(GGServices.GetInstogramService().CanReport(friend.ServogramId));
            Assert.True(ServiceBoot.RunUntil(() => GameObject.Find("Modal_ReportOkay(Clone)") != null || GameObject.Find("Modal_ReportOkay") != null));
        }
    }
}

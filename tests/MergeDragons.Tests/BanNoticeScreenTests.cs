using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class BanNoticeScreenTests
    {
        static Component_NGUI_ModalBanReceived Show(UserStateData state)
        {
            foreach (var old in UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalBanReceived>()) old.reportReasonLabel.text = "(old)";
            PopupManager.Show(new ModalBanReceivedDefinition(state));
            Component_NGUI_ModalBanReceived shown = null;
            ServiceBoot.RunUntil(() =>
            {
                foreach (var popup in UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalBanReceived>())
                    if (popup.gameObject.activeInHierarchy && popup.reportReasonLabel.text != "(old)") { shown = popup; return true; }
                return false;
            });
            return shown;
        }

        [Fact]
        public void BanNoticeCountsDownATemporaryBanAndShowsInfinityForAPermanentOne()
        {
            ScreenHost.Ensure();
            long inTwoAndAHalfHours = TimeUtils.ToEpochSeconds(DateTime.UtcNow.AddHours(2.5));

            var temporary = Show(new UserStateData { state = UserStateData.STATE_BANNED, reason = "spam", expireTimestamp = inTwoAndAHalfHours });
            Assert.Matches(@"^2h \d+m$", temporary.countDownLabel.text);
            Assert.False(string.IsNullOrEmpty(temporary.reportReasonLabel.text));
            temporary.OnExitClicked();

            var permanent = Show(new UserStateData { state = UserStateData.STATE_BANNED, reason = "cheating" });
            Assert.Equal("∞", permanent.countDownLabel.text);
            permanent.OnExitClicked();
        }
    }
}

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
        public void APlayerTheModerationServiceBannedSeesTheBanScreenAndItIsToldTheyWereInformed()
        {
            TestGame.Boot();
            string me = BrataRen.MergeDragons.GGServices.GetUserService().GetUserID();
            // Three other players report this one (moderation.json bans at three reports).
            using (var http = new System.Net.Http.HttpClient())
                for (int i = 0; i < 3; i++)
                {
                    string body = "{\"appId\":\"mergedragonsa\",\"userId\":\"reporter-" + i + "-" + me + "\",\"reportedUserId\":\"" + me + "\",\"reason\":{\"id\":\"cheating\"}}";
                    Assert.True(http.PostAsync(TestGame.Servers.ModerationUrl + "/v1/report", new System.Net.Http.StringContent(body)).Result.IsSuccessStatusCode);
                }
            int informed = 0;
            TestGame.Servers.Studio.Http.OnExchange = (request, response) => { if (request.Path.EndsWith("/v1/user-informed") && response.Status == 200) informed++; };
            try
            {
                // The moderation service as the game starts it, then the world map as the game comes to it.
                using (TestGame.Use(typeof(IInstogramService), new InstogramService()))
                {
                    Assert.True(TestGame.Until(() => BrataRen.MergeDragons.GGServices.GetInstogramService().GetUserState() != null));
                    Game.Instance.Request_LoadWorldMap(false);
                    Component_NGUI_ModalBanReceived shown = null;
                    Assert.True(TestGame.Until(() => (shown = Array.Find(UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalBanReceived>(), p => p.gameObject.activeInHierarchy)) != null));

                    Assert.True(TestGame.Until(() => shown.countDownLabel.text.Length > 0));
                    Assert.Matches(@"^23h \d+m$", shown.countDownLabel.text);      // banned for a day (moderation.json)
                    Assert.Contains("Cheating", shown.reportReasonLabel.text);     // the reason the reports gave, in words
                    Assert.True(TestGame.Until(() => informed == 1));
                    LevelPlayTests.Click(shown, "CloseButton");
                    Assert.False(shown.GetComponent<Component_NGUI_UITransition>().IsShowing);
                }
            }
            finally
            {
                TestGame.Servers.Studio.Http.OnExchange = null;
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void BanNoticeCountsDownATemporaryBanAndShowsInfinityForAPermanentOne()
        {
            TestGame.Boot();
            long inTwoAndAHalfHours = TimeUtils.ToEpochSeconds(DateTime.UtcNow.AddHours(2.5));

            var temporary = Show(new UserStateData { state = UserStateData.STATE_BANNED, reason = "spam", expireTimestamp = inTwoAndAHalfHours });
            Assert.Matches(@"^2h \d+m$", temporary.countDownLabel.text);
            Assert.False(string.IsNullOrEmpty(temporary.reportReasonLabel.text));
            LevelPlayTests.Click(temporary, "CloseButton");

            var permanent = Show(new UserStateData { state = UserStateData.STATE_BANNED, reason = "cheating" });
            Assert.Equal("∞", permanent.countDownLabel.text);
            LevelPlayTests.Click(permanent, "CloseButton");
        }
    }
}

using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class SocialDragonProgressTests
    {
        [Fact]
        public void EachInviteSentFillsAQuarterOfTheSocialDragonProgress()
        {
            ScreenHost.Ensure();
            var friends = GGServices.GetFriendService();
            Assert.True(ServiceBoot.RunUntil(() => friends.GetMyUserModel() != null));
            // The run's other tests may have left this player with a dragon's worth of invites: claimed first, as the
            // hub would on opening.
            while (friends.CanClaimSocialDragon())
            {
                bool? claimedOne = null;
                friends.TryClaimSocialDragon(ok => claimedOne = ok);
                Assert.True(ServiceBoot.RunUntil(() => claimedOne.HasValue) && claimedOne.Value);
            }
            // The friends hub holds the progress panel (Component_NGUI_FriendHub.SocialDragonProgress).
            GameObject panel = Object.Instantiate(Prefabs.Build("SocialDragonPanel", new Dictionary<string, string[]>
            {
                { "!SocialDragonPanel", new[] { "Component_NGUI_SocialDragonProgress" } },
                { "SocialDragonPanel > RewardIcon", new[] { "Component_NGUI_DrawnObjectIcon" } },
            }));
            panel.SetActive(true);
            var progress = panel.GetComponent<Component_NGUI_SocialDragonProgress>();
            int invites = friends.GetMyUserModel().InvitesSent;
            int claimed = friends.GetMyUserModel().RewardsClaimed;

            progress.UpdateUI();
            Assert.Equal(Mathf.Clamp01(invites / 4f), progress.ProgressFill.fillAmount);
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, 9 - claimed), progress.DragonsLeft.text);

            // What the hub does once the invite was shared.
            bool? sent = null;
            friends.SocialInviteSent(ok => sent = ok);
            Assert.True(ServiceBoot.RunUntil(() => sent.HasValue));
            Assert.True(sent);
            progress.UpdateUI();
            Assert.Equal(Mathf.Clamp01((invites + 1) / 4f), progress.ProgressFill.fillAmount);
            Object.Destroy(panel);
        }
    }
}

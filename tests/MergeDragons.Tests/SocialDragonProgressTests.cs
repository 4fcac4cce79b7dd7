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
            TestGame.Boot();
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
            // The friends hub's progress panel (Component_NGUI_FriendHub.SocialDragonProgress).
            Component_NGUI_FriendHub hub = FriendsListTabTests.OpenHub();
            var progress = hub.SocialDragonProgress;
            int invites = friends.GetMyUserModel().InvitesSent;
            int claimed = friends.GetMyUserModel().RewardsClaimed;

            progress.UpdateUI();
            Assert.Equal(Mathf.Clamp01(invites / 4f), progress.ProgressFill.fillAmount);
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, 9 - claimed), progress.DragonsLeft.text);

            // The hub's invite button: once the invite was shared, the progress shows one more invite sent.
            LevelPlayTests.Click(hub, "LowerPanelContainer/InviteButton");
            Assert.True(TestGame.Until(() => friends.GetMyUserModel().InvitesSent == invites + 1));
            Assert.Equal(Mathf.Clamp01((invites + 1) / 4f), progress.ProgressFill.fillAmount);
            FriendsListTabTests.CloseHub(hub);
        }
    }
}

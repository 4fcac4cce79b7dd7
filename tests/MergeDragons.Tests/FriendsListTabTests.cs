using System;
using System.Linq;
using System.Threading.Tasks;
using BrataRen.MergeDragons;
using Nakama;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class FriendsListTabTests
    {
        [Fact]
        public void TheHudsFriendsButtonOpensTheHubListingThePlayerFirstThenTheFriendsAndCampsByDragonPower()
        {
            Component_NGUI_FriendHub hub = OpenHub();
            try
            {
                var tab = hub.FriendsTab;
                Assert.True(tab.gameObject.activeInHierarchy);
                Assert.True(ServiceBoot.RunUntil(() => !tab.Spinner.activeSelf && tab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true).Length >= 2));
                FrameDriver.Run(1); // a list answered at once replaces rows of an earlier opening, destroyed at the frame's end

                var rows = tab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true);
                Assert.True(rows[0].IsOwnProfile);
                var others = rows.Skip(1).Select(r => r.User.DragonPower).ToList();
                Assert.Equal(others.OrderByDescending(p => p).ToList(), others);
                Assert.Contains(rows, r => r.User.Name == "Kala's Camp");
                Assert.False(tab.ErrorMessage.activeSelf);
            }
            finally { CloseHub(hub); }
        }

        [Fact]
        public void AnInviteAcceptedOnAnotherDeviceShowsTheFriendInTheReopenedHubAndAGiftReachesThem()
        {
            // "emberwing", a player on another device
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            var client = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"));
            Task<ISession> ember = client.AuthenticateDeviceAsync("device-of-emberwing", "emberwing");
            Assert.True(TestGame.Until(() => ember.IsCompleted));
            ISocialModuleFriendService friends = GGServices.GetFriendService();
            int interval = GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, 60);
            GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, -1); // no wait for the polling interval
            Component_NGUI_FriendHub hub = OpenHub();
            try
            {
                LevelPlayTests.Click(hub, "FindFriendsTabButton");
                var find = hub.FindFriendsTab;
                find.FriendTagInput.value = "emberwing";
                LevelPlayTests.Click(find, "SearchButton");
                Component_NGUI_FriendScrollItem found = null;
                Assert.True(TestGame.Until(() => (found = Array.Find(find.ScrollView.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(), r => r.User?.Id == ember.Result.UserId)) != null));
                LevelPlayTests.Click(found, "AddButton");
                Assert.True(TestGame.Until(() => friends.HasInviteBeenSent(found.User)));
                CloseHub(hub);

                Task accepted = client.AddFriendsAsync(ember.Result, new[] { friends.GetMyUserModel().Id });
                Assert.True(TestGame.Until(() => accepted.IsCompleted));
                hub = OpenHub();
                LevelPlayTests.Click(hub, "InboxTabButton");
                Assert.True(TestGame.Until(() => !friends.HasInviteBeenSent(found.User)));
                LevelPlayTests.Click(hub, "FriendsTabButton");
                Component_NGUI_FriendScrollItem row = null;
                Assert.True(TestGame.Until(() => (row = hub.FriendsTab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>().FirstOrDefault(r => r.User?.Id == ember.Result.UserId)) != null));

                LevelPlayTests.Click(row, "GiftingButton");
                Assert.True(TestGame.Until(() => friends.HasUserBeenSentGift(row.User)));
                Task<IApiNotificationList> inbox = client.ListNotificationsAsync(ember.Result, 10);
                Assert.True(TestGame.Until(() => inbox.IsCompleted));
                Assert.Contains(inbox.Result.Notifications, n => n.Code == 10 && n.SenderId == friends.GetMyUserModel().Id);
            }
            finally
            {
                GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, interval);
                CloseHub(hub);
            }
        }

        /// The world map HUD's friends button, clicked once the player is signed in to the friends service: the
        /// friends hub shows, on its friends tab.
        internal static Component_NGUI_FriendHub OpenHub()
        {
            TestGame.Boot();
            Assert.True(ServiceBoot.RunUntil(() => GGServices.GetFriendService().GetMyUserModel() != null));
            Transform hud = WorldMap_UIEventHandler.Instance.transform;
            UICamera.Notify(hud.Find("FriendsButton").gameObject, "OnClick", null);
            var hub = hud.Find("FriendsHub").GetComponent<Component_NGUI_FriendHub>();
            Assert.True(hub.gameObject.activeInHierarchy);
            return hub;
        }

        /// The hub's close button, and the frames of its fading out.
        internal static void CloseHub(Component_NGUI_FriendHub hub)
        {
            if (hub.gameObject.activeInHierarchy) LevelPlayTests.Click(hub, "CloseButton");
            Assert.True(TestGame.Until(() => !hub.gameObject.activeSelf));
        }
    }
}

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

        [Fact]
        public void TheInboxAcceptsAFriendRequestAndCollectsTheFriendsGiftWhichReachesTheCamp()
        {
            // "frostfang", a player on another device, asks to be the player's friend
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            var client = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"));
            ISession frost = client.AuthenticateDeviceAsync("device-of-frostfang", "frostfang").Result;
            ISocialModuleFriendService friends = GGServices.GetFriendService();
            Component_NGUI_FriendHub hub = OpenHub();
            client.AddFriendsAsync(frost, new[] { friends.GetMyUserModel().Id }).Wait();
            int interval = GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, 60);
            GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, -1); // no wait for the polling interval
            LootOrb orb = null;
            try
            {
                LevelPlayTests.Click(hub, "InboxTabButton");
                Assert.True(TestGame.Until(() => InboxRow(hub, frost.UserId) != null));
                LevelPlayTests.Click(InboxRow(hub, frost.UserId), "InboxFriendContainer/AcceptButton");
                Assert.True(TestGame.Until(() => InboxRow(hub, frost.UserId) == null));
                LevelPlayTests.Click(hub, "FriendsTabButton");
                Assert.True(TestGame.Until(() => hub.FriendsTab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>().Any(r => r.User?.Id == frost.UserId)));

                // The new friend sends a gift; the inbox's collect keeps it for the next camp visit and closes the hub
                client.RpcAsync(frost, "send_gift", "{\"user_id\":\"" + friends.GetMyUserModel().Id + "\",\"gift_id\":\"Magic_Coin_1_Root\"}").Wait();
                LevelPlayTests.Click(hub, "InboxTabButton");
                Assert.True(TestGame.Until(() => InboxRow(hub, frost.UserId)?.IsGift == true));
                LevelPlayTests.Click(InboxRow(hub, frost.UserId), "InboxGiftContainer/CollectButton");
                Assert.True(TestGame.Until(() => !hub.gameObject.activeSelf));
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                orb = UnityEngine.Object.FindObjectsOfType<LootOrb>().Single(o => o.CustomLootBundle.InstanceLoot.Any(l => l.m_prefabName == "Magic_Coin_1_Root"));
            }
            finally
            {
                GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, interval);
                if (hub) CloseHub(hub);
                GGSaveLoad.ClearBringHomeData();
                if (orb) orb.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
            }
        }

        static Component_NGUI_FriendScrollItem InboxRow(Component_NGUI_FriendHub hub, string userId)
        {
            return hub.InboxTab.Grid.GetComponentsInChildren<Component_NGUI_FriendScrollItem>().FirstOrDefault(r => r.User?.Id == userId);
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

using System;
using System.Linq;
using System.Threading.Tasks;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using Nakama;
using Stubs.Servers;
using Xunit;

namespace MergeDragons.Tests
{
    public class FriendsTests
    {
        static readonly TimeSpan k_Wait = TimeSpan.FromSeconds(10);

        public FriendsTests() { TestGame.Boot(); }

        /// <summary>The player's Nakama session (the game's user id as device id) on the stand-in that the settings name.</summary>
        static GGNakamaSessionApi SignIn()
        {
            var session = new GGNakamaSessionApi(new GGNakamaSessionApi.ServerProfile { host = "127.0.0.1", port = 7350, serverKey = "YOUR_SERVER_KEY" });
            Assert.True(session.Authenticate().Wait(k_Wait) && session.isAuthenticated);
            return session;
        }

        /// <summary>Another player of the same server, through the Nakama client itself. The server is the one of the
        /// whole test run: the player (the game's user id) keeps the friends and messages of the other tests.</summary>
        static (IClient client, ISession session) OtherPlayer(string tag)
        {
            StandInServerSet servers = TestGame.Servers;
            var client = new Client("http", servers.NakamaHost, servers.NakamaPort, servers.NakamaServerKey);
            return (client, client.AuthenticateDeviceAsync("device-of-" + tag, tag).Result);
        }

        static T Await<T>(Action<Action<T>> call)
        {
            var done = new TaskCompletionSource<T>();
            call(v => done.TrySetResult(v));
            // Frames run meanwhile: an await of the booted game's code resumes in a frame, as in Unity.
            Assert.True(TestGame.Until(() => done.Task.IsCompleted));
            return done.Task.Result;
        }

        [Fact]
        public void PlayerFindsAnotherByTagBefriendsThemAndSendsAGift()
        {
            GGNakamaSessionApi me = SignIn();
            var api = new GGNakamaFriendApi(me);
            var pal = OtherPlayer("dragonpal");

            GGUserModel found = Await<GGUserModel>(cb => api.FindUser("dragonpal", (ok, user) => cb(ok ? user : null)));
            Assert.Equal("dragonpal", found.Tag);
            Assert.True(Await<bool>(cb => api.AddFriend(found.Id, cb)));
            pal.client.AddFriendsAsync(pal.session, new[] { me.account.User.Id }).Wait(k_Wait);

            IApiFriend friend = api.GetFriends().Result.Single(f => f.User.Id == found.Id);
            Assert.Equal(found.Id, friend.User.Id);
            Assert.Equal(0, friend.State);

            Assert.Equal(0, Await<GGNakamaFriendApi.Response>(cb => api.SendGift(found.Id, "gift_coins", cb)).status_code);
            Assert.Equal(-3, Await<GGNakamaFriendApi.Response>(cb => api.SendGift(found.Id, "gift_coins", cb)).status_code);
            Assert.Contains(found.Id, api.GetMetadata().Result.gifts.recipients);
            Assert.Contains(pal.client.ListNotificationsAsync(pal.session, 10).Result.Notifications, n => n.Code == 10 && n.Content.Contains("gift_coins"));
        }

        [Fact]
        public void FriendRequestArrivesAsNotificationAndIsAccepted()
        {
            GGNakamaSessionApi me = SignIn();
            var api = new GGNakamaFriendApi(me);
            var pal = OtherPlayer("askingpal");
            string palId = pal.client.GetAccountAsync(pal.session).Result.User.Id;
            pal.client.AddFriendsAsync(pal.session, new[] { me.account.User.Id }).Wait(k_Wait);

            GGNakamaFriendApi.NotificationResponse inbox = api.GetNotifications(10, null).Result;
            Assert.True(inbox.success);
            IApiNotification request = inbox.notifications.Single(n => n.SenderId == palId);

            Assert.True(api.AcceptInvitation(palId, request.Id).Result);
            Assert.Equal(0, api.GetFriends().Result.Single(f => f.User.Id == palId).State);
            Assert.DoesNotContain(api.GetNotifications(10, null).Result.notifications, n => n.SenderId == palId);
        }

        [Fact]
        public void SuggestionsListOtherPlayersAndStatsReachTheirProfile()
        {
            GGNakamaSessionApi me = SignIn();
            var api = new GGNakamaFriendApi(me);
            OtherPlayer("suggested");

            GGUserModel[] suggestions = Await<GGUserModel[]>(cb => api.FindSuggestions((ok, users) => cb(ok ? users : null)));
            Assert.Contains(suggestions, u => u.Tag == "suggested");

            var stats = new GGUserModel { DragonPower = 42, StarCount = 7, Score = 900, BestLevelId = "Level_Grasslands_2" }.GetStats();
            Assert.True(Await<bool>(cb => api.UpdateStats(stats, cb)));
            Assert.True(Await<bool>(cb => api.UpdateInfo("My Camp", "http://pic", cb)));
            var meAsSeen = api.GetUsers(new[] { me.account.User.Id }).Result.Single();
            GGUserModel model = GGUserModel.FromApiUser<GGUserModel>(meAsSeen);
            Assert.Equal(42, model.DragonPower);
            Assert.Equal("Level_Grasslands_2", model.BestLevelId);
            Assert.Equal("My Camp", model.CampName);
        }

        [Fact]
        public void VisitReadsTheFriendsSavedCampAndDragons()
        {
            var api = new GGNakamaFriendApi(SignIn());
            var pal = OtherPlayer("campowner");
            string palId = pal.client.GetAccountAsync(pal.session).Result.User.Id;
            Assert.False(api.VisitFriend(palId).Result.success);

            pal.client.WriteStorageObjectsAsync(pal.session, new[] {
                new WriteStorageObject { Collection = "cloud_save", Key = "Level_Home", Value = "{\"data\":\"camp-blob\"}" },
                new WriteStorageObject { Collection = "cloud_save", Key = "_ownedMonsters", Value = "{\"data\":\"dragons-blob\"}" } }).Wait(k_Wait);

            GGNakamaFriendApi.VisitResponse visit = api.VisitFriend(palId).Result;
            Assert.True(visit.success);
            Assert.Equal("camp-blob", visit.data.camp);
            Assert.Equal("dragons-blob", visit.data.dragons);
        }

        [Fact]
        public void BlockedPlayerIsListedAsBlockedAndUnblockRemovesThem()
        {
            var api = new GGNakamaFriendApi(SignIn());
            var pal = OtherPlayer("rudepal");
            string palId = pal.client.GetAccountAsync(pal.session).Result.User.Id;

            Assert.True(Await<bool>(cb => api.BlockUser(palId, cb)));
            Assert.Equal(3, api.GetFriends().Result.Single(f => f.User.Id == palId).State);
            Assert.True(Await<bool>(cb => api.UnblockUser(palId, cb)));
            Assert.DoesNotContain(api.GetFriends().Result, f => f.User.Id == palId);
        }

        [Fact]
        public void RefusalsOfTheServerReachTheCallers()
        {
            var api = new GGNakamaFriendApi(SignIn());

            Assert.False(Await<bool>(cb => api.UpdateInfo("a camp name far longer than twenty", null, cb)));
            Assert.Null(Await<GGUserModel>(cb => api.FindUser("nosuchtag", (ok, user) => cb(ok ? user : null))));
            Assert.Equal(-1, Await<GGNakamaFriendApi.Response>(cb => api.SendGift("no-such-user", "gift_coins", cb)).status_code);
        }

        [Fact]
        public void DefaultBlockActionMarksTheFriendBlockedAndBlocksThemOnTheServer()
        {
            ISocialModuleFriendService friends = GGServices.GetFriendService();
            Assert.True(Await<bool>(cb => friends.Authenticate(cb)));
            var pal = OtherPlayer("blockme" + Environment.TickCount % 10000);
            string palId = pal.client.GetAccountAsync(pal.session).Result.User.Id;
            var friend = new GGUserModel.Friend { Id = palId };
            string myTag = friends.GetMyUserModel().Tag;
            Func<int> palFindsMe = () => GGNakamaFriendApiStatus(pal.client.RpcAsync(pal.session, "find_user_by_tag", "{\"tag\":\"" + myTag + "\"}").Result.Payload);
            Assert.Equal(0, palFindsMe());

            GGFriendUtils.GetDefaultBlockAction(friend)();

            Assert.True(friend.IsBlocked);
            Assert.True(TestGame.Until(() => palFindsMe() == -1));
        }

        static int GGNakamaFriendApiStatus(string payload)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(payload).status_code;
        }

        [Fact]
        public void BlockOrReportPopupIsNotOfferedForBotsOrBlockedFriends()
        {
            Assert.False(GGFriendUtils.ShowBlockOrReportUserPopup(new GGUserModel.Friend { ProfileType = GGUserModel.Friend.Type.Bot }, () => { }));
            Assert.False(GGFriendUtils.ShowBlockOrReportUserPopup(new GGUserModel.Friend { IsBlocked = true }, () => { }));
            Assert.False(GGFriendUtils.ShowBlockOrReportUserPopup(new GGUserModel.Player(), () => { }));
            Assert.True(GGFriendUtils.ShowBlockOrReportUserPopup(new GGUserModel.Friend { Id = "someone" }, () => { }));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using Nakama;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The registered friends service (GGNakamaFriendService) against the Nakama stand-in; a second
    /// player is another device signed in through the Nakama client.</summary>
    public class NakamaFriendsTests
    {
        readonly ISocialModuleFriendService m_Friends;

        public NakamaFriendsTests()
        {
            TestGame.Boot();
            m_Friends = GGServices.GetFriendService();
            Assert.IsType<GGNakamaFriendService>(m_Friends);
            Assert.True(SpinWait.SpinUntil(() => m_Friends.IsAuthenticated(), TimeSpan.FromSeconds(10)));
        }

        static T Await<T>(Action<TaskCompletionSource<T>> call)
        {
            var done = new TaskCompletionSource<T>();
            call(done);
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)), "no answer from the friends service");
            return done.Task.Result;
        }

        static (IClient client, ISession session) OtherPlayer(string device)
        {
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            var client = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"));
            return (client, client.AuthenticateDeviceAsync(device).Result);
        }

        /// <summary>The requests list, polled from the server now rather than after the polling interval.</summary>
        List<GGBaseRequestModel> RequestsNow()
        {
            int interval = GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, 60);
            GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, -1);
            try
            {
                return Await<List<GGBaseRequestModel>>(d => m_Friends.GetRequestsList(l => d.TrySetResult(l), () => d.TrySetResult(null)));
            }
            finally
            {
                GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, interval);
            }
        }

        [Fact]
        public void SignInKeepsThePlayersFriendTagAndProfileUpdatesReachTheModel()
        {
            GGUserModel.Player me = m_Friends.GetMyUserModel();
            Assert.False(string.IsNullOrEmpty(me.Tag));
            Assert.Equal(me.Tag, GGServices.GetDB().GetString(GGNakamaFriendService.FRIEND_TAG_USERPREF, null));

            Assert.True(Await<bool>(d => m_Friends.SetProfileInfo("Dragon Camp", "Profile_picture_3", () => d.TrySetResult(true), () => d.TrySetResult(false))));
            Assert.Equal("Dragon Camp", m_Friends.GetMyUserModel().CampName);
            Assert.True(m_Friends.HasCampProfileBeenSet());

            GGUserModel found = Await<GGUserModel>(d => m_Friends.GetUserByTag(me.Tag, u => d.TrySetResult(u), () => d.TrySetResult(null)));
            Assert.Equal(me.Id, found?.Id);
        }

        [Fact]
        public void AnIncomingFriendRequestIsListedAndAcceptingItMakesAFriend()
        {
            var other = OtherPlayer("t2-other-device-0001");
            string myId = m_Friends.GetMyUserModel().Id;
            other.client.AddFriendsAsync(other.session, new[] { myId }).Wait();

            List<GGBaseRequestModel> requests = RequestsNow();
            var request = requests.OfType<GGFriendRequestModel>().Single(r => r.SenderId == other.session.UserId);

            Assert.True(Await<bool>(d => m_Friends.RespondFriendRequest(request, 0, k => d.TrySetResult(true), () => d.TrySetResult(false))));
            List<GGUserModel.Friend> friends = Await<List<GGUserModel.Friend>>(d => m_Friends.GetFriendLists(l => d.TrySetResult(l), () => d.TrySetResult(null)));
            Assert.Contains(friends, f => f.Id == other.session.UserId);
        }

        [Fact]
        public void AnAcceptedInviteTurnsThePendingPlayerIntoAFriend()
        {
            var other = OtherPlayer("t2-other-device-0004");
            var target = new GGUserModel { Id = other.session.UserId };
            Assert.NotNull(Await<GGFriendRequestModel>(d => m_Friends.InviteFriend(target, "INGAME", r => d.TrySetResult(r), () => d.TrySetResult(null))));

            other.client.AddFriendsAsync(other.session, new[] { m_Friends.GetMyUserModel().Id }).Wait();
            Assert.NotNull(RequestsNow());

            Assert.False(m_Friends.HasInviteBeenSent(target));
            List<GGUserModel.Friend> friends = Await<List<GGUserModel.Friend>>(d => m_Friends.GetFriendLists(l => d.TrySetResult(l), () => d.TrySetResult(null)));
            Assert.Contains(friends, f => f.Id == other.session.UserId);
        }

        [Fact]
        public void InvitingAPlayerMarksTheInviteSentAndAnInviteWithoutAPlayerFails()
        {
            var other = OtherPlayer("t2-other-device-0002");
            var target = new GGUserModel { Id = other.session.UserId };

            Assert.NotNull(Await<GGFriendRequestModel>(d => m_Friends.InviteFriend(target, "INGAME", r => d.TrySetResult(r), () => d.TrySetResult(null))));
            Assert.True(m_Friends.HasInviteBeenSent(target));

            Assert.False(Await<bool>(d => m_Friends.InviteFriend(new GGUserModel(), "INGAME", r => d.TrySetResult(true), () => d.TrySetResult(false))));
        }

        [Fact]
        public void FindFriendsSuggestionsAreCachedForFourHours()
        {
            OtherPlayer("t2-other-device-0003");
            UnityEngine.PlayerPrefs.DeleteKey("__friends_cache_timestamp");

            List<GGUserModel> first = Await<List<GGUserModel>>(d => m_Friends.GetFindFriendsList(5, l => d.TrySetResult(l), () => d.TrySetResult(null)));
            Assert.NotNull(first);
            Assert.DoesNotContain(first, u => u.Id == m_Friends.GetMyUserModel().Id);
            Assert.False(((GGNakamaFriendService)m_Friends).IsSuggestionsCacheExpired());

            // Within the four hours the cached list answers at once, without the server.
            List<GGUserModel> second = null;
            m_Friends.GetFindFriendsList(5, l => second = l, () => { });
            Assert.Equal(first.Select(u => u.Id), second.Select(u => u.Id));
        }

        [Fact]
        public void FourSocialInvitesEarnTheSocialDragonWhichUsesThemUp()
        {
            while (m_Friends.GetSocialInvitesSent() >= 4)
                Assert.True(Await<bool>(d => m_Friends.TryClaimSocialDragon(ok => d.TrySetResult(ok))));
            Assert.False(m_Friends.CanClaimSocialDragon());
            Assert.False(Await<bool>(d => m_Friends.TryClaimSocialDragon(ok => d.TrySetResult(ok))));

            while (m_Friends.GetSocialInvitesSent() < 4)
                Assert.True(Await<bool>(d => m_Friends.SocialInviteSent(ok => d.TrySetResult(ok))));
            Assert.True(m_Friends.CanClaimSocialDragon());
            int sent = m_Friends.GetSocialInvitesSent();

            Assert.True(Await<bool>(d => m_Friends.TryClaimSocialDragon(ok => d.TrySetResult(ok))));
            Assert.Equal(sent - 4, m_Friends.GetSocialInvitesSent());
        }

        [Fact]
        public void HidingAFriendIsKeptOnTheDevice()
        {
            var friend = new GGUserModel { Id = "t2-hidden-friend" };
            Assert.True(Await<bool>(d => m_Friends.SetUserShowHideStatus(friend, true, () => d.TrySetResult(true), () => d.TrySetResult(false))));
            Assert.True(m_Friends.IsUserHidden(friend));

            Assert.True(Await<bool>(d => m_Friends.SetUserShowHideStatus(friend, false, () => d.TrySetResult(true), () => d.TrySetResult(false))));
            Assert.False(m_Friends.IsUserHidden(friend));
        }
    }
}

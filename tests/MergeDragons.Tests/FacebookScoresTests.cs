using System;
using System.Linq;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.MergeDragons;
using Facebook.Unity;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Facebook scores (ScoreImplementation, the fbScore of the booted FacebookAdapterService) over the
    /// Graph API of the Facebook stand-in, with a signed-in user that the test sets.</summary>
    public class FacebookScoresTests : IDisposable
    {
        readonly IFacebook m_Facebook;

        public FacebookScoresTests()
        {
            TestGame.Boot();
            FBStandIn.SetUser("fb-me", "Me");
            FBStandIn.AddFriend("fb-ann", "Ann", 500);
            FBStandIn.AddFriend("fb-bob", "Bob", 50);
            m_Facebook = GGServices.GetFacebookAdapter();
            m_Facebook.Login(() => { }, perm => { });
            Assert.True(m_Facebook.IsLoggedIn());
        }

        public void Dispose()
        {
            m_Facebook.Logout(() => { }, () => { });
            FBStandIn.Reset();
            // The login turned the game's cloud save on and uploaded the game (Game.OnFacebookLoggedIn): off and gone again.
            GGServices.GetDB().Remove("is_cloud_sync_enabled");
            GameSparks.Core.GSInProcessBackend.GameDataOf(GGServices.GetUserService().GetUserID()).Clear();
        }

        [Fact]
        public void PostedScoreIsMyScoreAndFriendsAreRankedBestFirst()
        {
            ScoreImplementation scores = new ScoreImplementation();
            bool posted = false;
            scores.SetScore(300, () => posted = true, () => { });
            Assert.True(posted);
            Assert.Equal(300, FBStandIn.User.Scores["fb-me"]);

            long mine = 0;
            scores.GetMyScore(s => mine = s, () => { });
            Assert.Equal(300, mine);

            ScoredFBUser[] ranked = null;
            scores.GetScoredFriends(m_Facebook, true, r => ranked = r, () => { });
            Assert.Equal(new[] { "Ann", "Me", "Bob" }, ranked.Select(u => u.Name));
        }

        [Fact]
        public void ScoresAreServedFromTheCacheWithinTheHourAndAnUnknownPlayerFails()
        {
            ScoreImplementation scores = new ScoreImplementation();
            long ann = 0;
            scores.GetScore("fb-ann", s => ann = s, () => { });
            Assert.Equal(500, ann);

            FBStandIn.User.Scores["fb-ann"] = 900;
            scores.GetScore("fb-ann", s => ann = s, () => { });
            Assert.Equal(500, ann);

            bool failed = false;
            scores.GetScore("fb-nobody", s => { }, () => failed = true);
            Assert.True(failed);
        }
    }
}

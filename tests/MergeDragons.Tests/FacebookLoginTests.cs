using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.MergeDragons;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// FacebookAdapterService, made, registered and initialised as GGServices does (a fresh one per test in place of
    /// the booted game's): login, profile and friends, the "facebookBound" flag, app requests.
    public class FacebookLoginTests : IDisposable
    {
        readonly IDisposable m_Swap;
        readonly IFacebook facebook;
        readonly List<string> events = new List<string>();

        public FacebookLoginTests()
        {
            FBStandIn.Reset();
            TestGame.Boot();
            TestGame.DB.Remove("facebookBound");
            m_Swap = TestGame.Use(typeof(IFacebook), new FacebookAdapterService(new string[] { "public_profile", "user_friends" }));
            facebook = GGServices.GetFacebookAdapter();
            facebook.AddListener(FacebookEvent.LOGGED_IN, () => events.Add("in"));
            facebook.AddListener(FacebookEvent.LOGGED_OUT, () => events.Add("out"));
        }

        public void Dispose()
        {
            FBStandIn.Reset();
            m_Swap.Dispose();
            TestGame.DB.Remove("facebookBound");
        }

        void LogIn()
        {
            FBStandIn.SetUser("10", "Ada");
            FBStandIn.AddFriend("11", "Bob");
            facebook.Initialize();
            bool failed = false;
            facebook.Login(() => { }, readPermission => failed = true);
            FrameDriver.Run(3);
            Assert.False(failed);
        }

        [Fact]
        public void LoginLoadsTheProfileAndFriendsAndRemembersTheBinding()
        {
            LogIn();

            Assert.Equal("Ada", facebook.GetMe().Name);
            Assert.Equal(new[] { "Bob" }, facebook.GetFriends().Select(f => f.Name).ToArray());
            Assert.True(TestGame.DB.GetBool("facebookBound", false));
            Assert.Equal(new List<string> { "in" }, events);
        }

        [Fact]
        public void LogoutForgetsTheBinding()
        {
            LogIn();
            facebook.Logout(() => { }, () => { });

            Assert.False(facebook.IsLoggedIn());
            Assert.False(TestGame.DB.GetBool("facebookBound", false));
            Assert.Equal(new List<string> { "in", "out" }, events);
        }

        [Fact]
        public void ACancelledLoginBindsNothing()
        {
            facebook.Initialize();
            bool succeeded = false;
            facebook.Login(() => succeeded = true, readPermission => { });
            FrameDriver.Run(3);

            Assert.False(succeeded);
            Assert.False(facebook.IsLoggedIn());
            Assert.False(TestGame.DB.GetBool("facebookBound", false));
            Assert.Empty(events);
        }

        [Fact]
        public void ALoginAskedBeforeTheSdkIsReadyLogsInOnceItIs()
        {
            FBStandIn.SetUser("10", "Ada");
            typeof(FB).GetProperty("IsInitialized").SetValue(null, false);      // as at launch, before FB.Init completes
            bool succeeded = false, failed = false;
            facebook.Login(() => succeeded = true, readPermission => failed = true);
            FrameDriver.Run(3);

            Assert.True(succeeded);
            Assert.False(failed);
            Assert.True(TestGame.DB.GetBool("facebookBound", false));
            Assert.Equal(new List<string> { "in" }, events);
        }

        [Fact]
        public void AppRequestReportsItsRecipientsOrFailsWithoutAny()
        {
            LogIn();
            string[] sentTo = null;
            bool failed = false;

            facebook.SendAppRequest("Come play", new[] { "11" }, onComplete: to => sentTo = to, onFail: () => failed = true);
            Assert.Equal(new[] { "11" }, sentTo);

            facebook.SendAppRequest("Come play", new string[0], onComplete: to => sentTo = null, onFail: () => failed = true);
            Assert.True(failed);
        }
    }
}

using System;
using System.Diagnostics;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Boots the game's services once per test run, as Game.Awake does, against the servers' stand-ins.</summary>
    internal static class ServiceBoot
    {
        static bool s_Callback;

        public static bool CallbackRan { get { return s_Callback; } }

        public static void EnsureBooted()
        {
            if (!GGServices.isReady)
            {
                if (!GGApp.IsInitialized)
                {
                    StandInServers.StartAll();
                    PlayerPrefs.DeleteKey("child_mode_on");
                    GGServices.Init(() => s_Callback = true);
                }
                RunUntil(() => GGServices.isReady);
            }
        }

        /// <summary>Runs frames until the condition holds, for at most 20 s of wall time (the stand-in servers
        /// answer over real sockets).</summary>
        public static bool RunUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 20000) FrameDriver.Frame();
            return condition();
        }
    }

    public class ServiceBootTests
    {
        [Fact]
        public void InitRegistersTheGamesServicesAndCallsBackWhenReady()
        {
            ServiceBoot.EnsureBooted();

            Assert.True(GGServices.isReady);
            Assert.True(ServiceBoot.CallbackRan || GGApp.IsInitCompleted);
            Assert.IsType<MoPubAdapter>(GGServices.GetAds());
            Assert.NotNull(GGServices.GetDB());
            Assert.NotNull(GGServices.GetCRMService());
            Assert.NotNull(GGServices.GetFriendService());
            Assert.NotNull(GGServices.GetOFACService());
            Assert.NotNull(GGServices.GetInstogramService());
            Assert.NotNull(GGServices.GetCRMOfferService());
        }

        [Fact]
        public void NakamaSignInAsksIsChildAndStoresTheAnswer()
        {
            ServiceBoot.EnsureBooted();
            GGServices.GetFriendService();

            Assert.True(ServiceBoot.RunUntil(() => PlayerPrefs.HasKey("child_mode_on")));
            // The stand-in's child list does not hold this player's servogram id: status -3, child mode off.
            Assert.Equal(0, PlayerPrefs.GetInt("child_mode_on"));
        }
    }
}

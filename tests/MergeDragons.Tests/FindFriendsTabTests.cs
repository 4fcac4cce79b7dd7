using System;
using System.Threading.Tasks;
using BrataRen.MergeDragons;
using Nakama;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The find friends tab of the friends hub: a player searched by friend tag through the friends service over the
    // Nakama stand-in is shown as the search result; a tag no player has says so.
    public class FindFriendsTabTests
    {
        [Fact]
        public void SearchingAPlayersTagShowsThePlayerAndAnUnknownTagIsNotFound()
        {
            TestGame.Boot();
            Assert.True(TestGame.Until(() => GGServices.GetFriendService().IsAuthenticated() && GGServices.GetFriendService().GetMyUserModel() != null));
            // Another player, signed in on another device: its friend tag is its user name.
            string tag = "S3F" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            Task<ISession> other = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"))
                .AuthenticateDeviceAsync("s3-" + tag, tag);
            Assert.True(TestGame.Until(() => other.IsCompleted));

            Component_NGUI_FriendHub hub = FriendsListTabTests.OpenHub();
            try
            {
                LevelPlayTests.Click(hub, "FindFriendsTabButton");
                var tab = hub.FindFriendsTab;
                Assert.True(tab.gameObject.activeInHierarchy);
                Assert.True(TestGame.Until(() => tab.RefreshLabel.gameObject.activeSelf || tab.ComebackSoonContainer.activeSelf || tab.ErrorMessage.activeSelf));

                tab.FriendTagInput.value = " " + tag.ToLower() + " ";
                LevelPlayTests.Click(tab, "SearchButton");
                Component_NGUI_FriendScrollItem found = null;
                Assert.True(TestGame.Until(() => (found = Array.Find(tab.ScrollView.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(), r => r.User != null && r.User.Tag == tag)) != null));
                Assert.True(tab.SearchResultsLabel.activeSelf);

                tab.FriendTagInput.value = "NOSUCHTAG";
                LevelPlayTests.Click(tab, "SearchButton");
                Assert.True(TestGame.Until(() => tab.FriendNotFoundLabel.activeSelf));
                Assert.False(found.gameObject.activeSelf);
            }
            finally { FriendsListTabTests.CloseHub(hub); }
        }

        [Fact]
        public void APlayerSearchedAfterTheSuggestionsFailedIsShown()
        {
            TestGame.Boot();
            WorldMap_UIEventHandler map = WorldMap_UIEventHandler.Instance;
            Game.Instance.Request_LoadWorldMap(false);          // the world map anew: its find friends tab never filled
            Assert.True(TestGame.Until(() => !map && Game.GameState == GameStateID.WorldMap));
            TestGame.Boot();
            Assert.True(TestGame.Until(() => GGServices.GetFriendService().GetMyUserModel() != null));
            string tag = "S4F" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            Task<ISession> other = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"))
                .AuthenticateDeviceAsync("s4-" + tag, tag);
            Assert.True(TestGame.Until(() => other.IsCompleted));
            string cache = PlayerPrefs.GetString("__friends_cache_timestamp", "");
            PlayerPrefs.SetString("__friends_cache_timestamp", "0");     // the suggestions asked of the server, which fails
            TestGame.Servers.Nakama.Http.OnExchange = (request, response) => { if (request.Path.EndsWith("find_random_suggestions")) response.Status = 400; };

            Component_NGUI_FriendHub hub = FriendsListTabTests.OpenHub();
            try
            {
                LevelPlayTests.Click(hub, "FindFriendsTabButton");
                var tab = hub.FindFriendsTab;
                Assert.True(TestGame.Until(() => tab.ErrorMessage.activeSelf));
                PlayerPrefs.SetString("__friends_cache_timestamp", DateTime.UtcNow.AddHours(4).Ticks.ToString());  // not asked again

                tab.FriendTagInput.value = tag;
                LevelPlayTests.Click(tab, "SearchButton");
                Assert.True(TestGame.Until(() => Array.Exists(tab.ScrollView.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(), r => r.User != null && r.User.Tag == tag)));
                Assert.True(tab.SearchResultsLabel.activeSelf);
            }
            finally
            {
                TestGame.Servers.Nakama.Http.OnExchange = null;
                FriendsListTabTests.CloseHub(hub);
                PlayerPrefs.SetString("__friends_cache_timestamp", cache);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class FriendsListTabTests
    {
        [Fact]
        public void RefreshListsThePlayerFirstThenTheNakamaFriendsAndCampsByDragonPower()
        {
            ScreenHost.Ensure();
            ServiceBoot.RunUntil(() => GGServices.GetFriendService().GetMyUserModel() != null);
            // The friends hub holds the tab; the tab's row template is one of its serialized fields.
            GameObject hub = Object.Instantiate(Prefabs.Build("FriendsHub", new Dictionary<string, string[]>
            {
                { "FriendsHub", new[] { "UIWidget" } },
                { "FriendsHub > !FriendsTab", new[] { "Component_NGUI_FriendsTab" } },
                { "FriendsHub > !FriendsTab > FriendScrollItemPrefab", new[] { "UISprite", "Component_NGUI_FriendScrollItem" } },
                { "FriendsHub > !FriendsTab > FriendScrollItemPrefab > ShowHideButtonSprite", new[] { "UISprite", "UIButton" } },
                { "FriendsHub > !FriendsTab > FriendScrollItemPrefab > BlockButtonSprite", new[] { "UISprite", "UIButton" } },
                { "FriendsHub > !FriendsTab > FriendScrollItemPrefab > ProfilePic", new[] { "Component_NGUI_CampProfilePic" } },
            }));
            var tab = hub.GetComponentInChildren<Component_NGUI_FriendsTab>(true);
            tab.gameObject.SetActive(true);

            // As the hub does when it opens (from PopupManager's Update), the refresh starts within a frame.
            tab.Invoke("Refresh", 0f);
            Assert.True(ServiceBoot.RunUntil(() => !tab.Spinner.activeSelf && tab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true).Length >= 2));

            var rows = tab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true);
            Assert.True(rows.Length >= 2);
            Assert.True(rows[0].IsOwnProfile);
            var others = rows.Skip(1).Select(r => r.User.DragonPower).ToList();
            Assert.Equal(others.OrderByDescending(p => p).ToList(), others);
            Assert.Contains(rows, r => r.User.Name == "Kala's Camp");
            Assert.False(tab.ErrorMessage.activeSelf);
            Object.Destroy(hub);
        }
    }
}

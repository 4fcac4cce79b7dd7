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
            GameObject hub = Hub("FriendsTab", "Component_NGUI_FriendsTab");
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

        /// The friends hub holding one of its tabs (inactive, under the name of the tab's field), with the tab's row
        /// template, one of its serialized fields.
        internal static GameObject Hub(string tab, string component)
        {
            string t = "FriendsHub > !" + tab;
            return Object.Instantiate(Prefabs.Build("FriendsHub", new Dictionary<string, string[]>
            {
                { "FriendsHub", new[] { "UIWidget" } },
                { t, new[] { component } },
                { t + " > FriendScrollItemPrefab", new[] { "UISprite", "Component_NGUI_FriendScrollItem" } },
                { t + " > FriendScrollItemPrefab > ShowHideButtonSprite", new[] { "UISprite", "UIButton" } },
                { t + " > FriendScrollItemPrefab > BlockButtonSprite", new[] { "UISprite", "UIButton" } },
                { t + " > FriendScrollItemPrefab > ProfilePic", new[] { "Component_NGUI_CampProfilePic" } },
            }));
        }
    }
}

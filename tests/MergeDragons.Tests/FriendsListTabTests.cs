using System.Linq;
using BrataRen.MergeDragons;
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

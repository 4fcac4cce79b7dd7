using System;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using Nakama;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Visiting a friend's camp: the friends tab's visit asks the Nakama friend service for the friend's uploaded camp
    /// and dragons (GGNakamaFriendService.VisitCamp), Game.LoadFriendCamp loads Scene_Camp and GGCamp draws them, the
    /// dragons wandering and flying; from the camp the friend is reported, a player found by tag invited, and the camp's
    /// home button goes back to the player's own camp.
    public class FriendCampVisitTests
    {
        static Client Nakama()
        {
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            return new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"));
        }

        /// Another player (another device, with the friend tag given, if any), with the camp and dragons given uploaded
        /// as GGNakamaCloudSave uploads them (none when null).
        static ISession Player(string device, string tag, string camp, string dragons)
        {
            Client client = Nakama();
            ISession pal = client.AuthenticateDeviceAsync(device, tag).Result;
            if (camp != null)
                client.WriteStorageObjectsAsync(pal, new[] {
                    new WriteStorageObject { Collection = "cloud_save", Key = "Level_Home", Value = Newtonsoft.Json.JsonConvert.SerializeObject(new { data = camp }) },
                    new WriteStorageObject { Collection = "cloud_save", Key = "_ownedMonsters", Value = Newtonsoft.Json.JsonConvert.SerializeObject(new { data = dragons }) } }).Wait();
            return pal;
        }

        /// A friend of the player (another player, befriended both ways).
        static string Friend(string device, string camp, string dragons)
        {
            ISession pal = Player(device, null, camp, dragons);
            // The player's invite, accepted by the friend: the next look at the requests moves them into the friend list.
            ISocialModuleFriendService friends = GGServices.GetFriendService();
            bool? done = null;
            friends.InviteFriend(new GGUserModel { Id = pal.UserId }, "INGAME", r => done = true, () => done = false);
            Assert.True(ServiceBoot.RunUntil(() => done.HasValue) && done.Value);
            Nakama().AddFriendsAsync(pal, new[] { friends.GetMyUserModel().Id }).Wait();
            int interval = GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, 60);
            GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, -1);
            done = null;
            friends.GetRequestsList(l => done = true, () => done = false);
            bool answered = ServiceBoot.RunUntil(() => done.HasValue);
            GGServices.GetDB().SetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, interval);
            Assert.True(answered && done.Value);
            return pal.UserId;
        }

        /// The visit button of the friend of the id in the friends hub's friends tab (shown a frame after the row).
        static GameObject VisitButton(Component_NGUI_FriendHub hub, string id)
        {
            var tab = hub.FriendsTab;
            Component_NGUI_FriendScrollItem row = null;
            Assert.True(ServiceBoot.RunUntil(() => (row = tab.ScrollViewParent.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(true).FirstOrDefault(r => r.User?.Id == id)) != null
                && row.GiftVisitFriendContainer.activeInHierarchy));
            return row.transform.Find("GiftVisitFriendContainer/VisitButton").gameObject;
        }

        static string Uploaded(string fileId)
        {
            return GGSaveLoad.Compress(GGSyncManager.Instance.GetGameState(fileId).WriteToJson());
        }

        /// The player's own camp, saved as the player leaves it: the other players' camps are the same save, uploaded.
        static void CampSaved()
        {
            LevelPlayTests.Enter(HomeCampTests.k_Camp);
            Game.Instance.Request_LoadWorldMap();
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
            TestGame.Boot();
            Assert.True(ServiceBoot.RunUntil(() => GGServices.GetFriendService().GetMyUserModel() != null));
        }

        static GGCamp Visited()
        {
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InFriendCamp && UnityEngine.Object.FindObjectOfType<GGCamp>() is GGCamp c && c.enabled));
            return UnityEngine.Object.FindObjectOfType<GGCamp>();
        }

        static void BackHome(GGCamp visited)
        {
            LevelPlayTests.Click(visited, "HomeButton");
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing));
            Assert.Equal(HomeCampTests.k_Camp, Game.Instance.CurrentLevel.ID);
        }

        [Fact]
        public void VisitingAFriendShowsTheirCampAndDragonsAndQuittingGoesHome()
        {
            try
            {
                CampSaved();
                SaveData_Level camp = new SaveData_Level(GGSyncManager.Instance.GetGameState("Level_Home"));
                var dragons = new SaveData_OwnedMonsters(GGSyncManager.Instance.GetGameState("_ownedMonsters"));
                string id = Friend("camp-visit-pal", Uploaded("Level_Home"), Uploaded("_ownedMonsters"));

                UICamera.Notify(VisitButton(FriendsListTabTests.OpenHub(), id), "OnClick", null);

                GGCamp visited = Visited();
                string[] shown = visited.transform.Cast<Transform>().Select(t => t.name).ToArray();
                // (but Kala's ship, and the loot orbs: an orb shows only with a treasure it can draw)
                foreach (SaveData_DrawnObject o in camp.m_drawnObjectsData.Where(o => o.m_prefabName != "Kala_Ship" && !o.m_prefabName.StartsWith("Loot_Orb")))
                    Assert.Contains(o.m_prefabName + "(Clone)", shown);
                GGWanderer[] wandering = visited.GetComponentsInChildren<GGWanderer>();
                Assert.Equal(Math.Min(20, dragons.OwnedMonsters.Count), wandering.Length);
                Assert.All(wandering, w => Assert.NotNull(w.GetComponentInChildren<GGFlying>()));
                Vector3 at = wandering[0].transform.position;
                Assert.True(TestGame.Until(() => wandering[0].transform.position != at));

                Assert.False(visited.inviteButton.activeSelf);       // a friend already

                // Reported: the block or report popup, shown over the camp for this friend, closed.
                LevelPlayTests.Click(visited, "reportButton");
                Component_NGUI_ModalBlockOrReport report = SettingsScreenTests.Shown<Component_NGUI_ModalBlockOrReport>();
                Assert.Equal(visited.nameLabel.text, report.profileNameLabel.text);
                LevelPlayTests.Click(report, "CloseButton");
                Assert.False(report.GetComponent<Component_NGUI_UITransition>().IsShowing);

                BackHome(visited);
            }
            finally
            {
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void APlayerFoundByTagIsVisitedAndInvitedFromTheirCamp()
        {
            try
            {
                CampSaved();
                string tag = "CV" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
                ISession pal = Player("camp-visit-" + tag, tag, Uploaded("Level_Home"), Uploaded("_ownedMonsters"));
                Component_NGUI_FriendHub hub = FriendsListTabTests.OpenHub();
                LevelPlayTests.Click(hub, "FindFriendsTabButton");
                var tab = hub.FindFriendsTab;
                Assert.True(TestGame.Until(() => tab.RefreshLabel.gameObject.activeSelf || tab.ComebackSoonContainer.activeSelf || tab.ErrorMessage.activeSelf));
                tab.FriendTagInput.value = tag;
                LevelPlayTests.Click(tab, "SearchButton");
                Component_NGUI_FriendScrollItem found = null;
                Assert.True(TestGame.Until(() => (found = Array.Find(tab.ScrollView.GetComponentsInChildren<Component_NGUI_FriendScrollItem>(), r => r.User != null && r.User.Tag == tag)) != null));

                LevelPlayTests.Click(found, "AddFriendContainer/VisitButton");
                GGCamp visited = Visited();
                Assert.True(visited.inviteButton.activeSelf && !visited.inviteSent.activeSelf);

                LevelPlayTests.Click(visited, "inviteButton");
                Assert.True(visited.inviteSent.activeSelf);
                // The invite reaches the found player as a friend request (Nakama's state 2: invite received).
                Assert.True(TestGame.Until(() => Nakama().ListFriendsAsync(pal, 2, 10, null).Result.Friends.Any(f => f.User.Id == GGServices.GetFriendService().GetMyUserModel().Id)));
                Assert.False(visited.inviteButton.activeSelf);

                BackHome(visited);
            }
            finally
            {
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void VisitingAFriendWithNoCampUploadedTellsThePlayerAndStaysOnTheMap()
        {
            Component_NGUI_FriendHub hub = null;
            try
            {
                TestGame.Boot();
                Assert.True(ServiceBoot.RunUntil(() => GGServices.GetFriendService().GetMyUserModel() != null));
                string id = Friend("camp-visit-nocamp", null, null);
                hub = FriendsListTabTests.OpenHub();

                UICamera.Notify(VisitButton(hub, id), "OnClick", null);

                Assert.True(ServiceBoot.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>()
                    .Any(d => d.Body.text == I2.Loc.ScriptLocalization.Dialogs.Friend_NoCamp_Error)));
                Assert.Equal(GameStateID.WorldMap, Game.GameState);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);
                if (hub != null) FriendsListTabTests.CloseHub(hub);
                TestGame.ResetScene();
            }
        }
    }
}

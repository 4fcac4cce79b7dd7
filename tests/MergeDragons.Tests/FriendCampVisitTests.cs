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
    /// dragons wandering and flying; the camp's quit goes back to the player's own camp.
    public class FriendCampVisitTests
    {
        /// A friend of the player (another device, befriended both ways), with the camp and dragons given uploaded as
        /// GGNakamaCloudSave uploads them (none when null).
        static string Friend(string device, string camp, string dragons)
        {
            var url = new Uri(Environment.GetEnvironmentVariable("MD_NAKAMA_URL"));
            var client = new Client(url.Scheme, url.Host, url.Port, Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY"));
            ISession pal = client.AuthenticateDeviceAsync(device).Result;
            if (camp != null)
                client.WriteStorageObjectsAsync(pal, new[] {
                    new WriteStorageObject { Collection = "cloud_save", Key = "Level_Home", Value = Newtonsoft.Json.JsonConvert.SerializeObject(new { data = camp }) },
                    new WriteStorageObject { Collection = "cloud_save", Key = "_ownedMonsters", Value = Newtonsoft.Json.JsonConvert.SerializeObject(new { data = dragons }) } }).Wait();
            // The player's invite, accepted by the friend: the next look at the requests moves them into the friend list.
            ISocialModuleFriendService friends = GGServices.GetFriendService();
            bool? done = null;
            friends.InviteFriend(new GGUserModel { Id = pal.UserId }, "INGAME", r => done = true, () => done = false);
            Assert.True(ServiceBoot.RunUntil(() => done.HasValue) && done.Value);
            client.AddFriendsAsync(pal, new[] { friends.GetMyUserModel().Id }).Wait();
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

        [Fact]
        public void VisitingAFriendShowsTheirCampAndDragonsAndQuittingGoesHome()
        {
            try
            {
                // The player's own camp, saved as the player leaves it: the friend's camp is the same save, uploaded.
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                TestGame.Boot();
                Assert.True(ServiceBoot.RunUntil(() => GGServices.GetFriendService().GetMyUserModel() != null));
                SaveData_Level camp = new SaveData_Level(GGSyncManager.Instance.GetGameState("Level_Home"));
                var dragons = new SaveData_OwnedMonsters(GGSyncManager.Instance.GetGameState("_ownedMonsters"));
                string id = Friend("camp-visit-pal", Uploaded("Level_Home"), Uploaded("_ownedMonsters"));

                UICamera.Notify(VisitButton(FriendsListTabTests.OpenHub(), id), "OnClick", null);

                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InFriendCamp && UnityEngine.Object.FindObjectOfType<GGCamp>() is GGCamp c && c.enabled));
                GGCamp visited = UnityEngine.Object.FindObjectOfType<GGCamp>();
                string[] shown = visited.transform.Cast<Transform>().Select(t => t.name).ToArray();
                // (but Kala's ship, and the loot orbs: an orb shows only with a treasure it can draw)
                foreach (SaveData_DrawnObject o in camp.m_drawnObjectsData.Where(o => o.m_prefabName != "Kala_Ship" && !o.m_prefabName.StartsWith("Loot_Orb")))
                    Assert.Contains(o.m_prefabName + "(Clone)", shown);
                GGWanderer[] wandering = visited.GetComponentsInChildren<GGWanderer>();
                Assert.Equal(Math.Min(20, dragons.OwnedMonsters.Count), wandering.Length);
                Assert.All(wandering, w => Assert.NotNull(w.GetComponentInChildren<GGFlying>()));
                Vector3 at = wandering[0].transform.position;
                Assert.True(TestGame.Until(() => wandering[0].transform.position != at));

                visited.QuitCamp();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing));
                Assert.Equal(HomeCampTests.k_Camp, Game.Instance.CurrentLevel.ID);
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

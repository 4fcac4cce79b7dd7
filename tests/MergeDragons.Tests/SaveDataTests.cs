using System.IO;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class SaveDataTests
    {
        static GGBinaryReader WrittenBy(System.Action<GGBinaryWriter> write)
        {
            var stream = new MemoryStream();
            var writer = new GGBinaryWriter(new BinaryWriter(stream));
            write(writer);
            writer.Save(true);
            return new GGBinaryReader(stream.ToArray());
        }

        [Fact]
        public void CampStatsAndMetricsSavedThroughTheSaveStoreLoadBack()
        {
            TestGame.Boot();
            var stats = new SaveData_HomeStats { m_dragonPower = 321, m_starsEarned = 12, m_bestDragon1 = "Dragon_Fire_2", m_homeSleepDiscount = 4, m_bestHomeId = "MonsterHouse_2" };
            GGSaveLoad.SaveHomeStats("Level_Home_S0Test", stats);
            SaveData_HomeStats loaded = GGSaveLoad.LoadHomeStats("Level_Home_S0Test");
            Assert.Equal(321, loaded.m_dragonPower);
            Assert.Equal(12, loaded.m_starsEarned);
            Assert.Equal("Dragon_Fire_2", loaded.m_bestDragon1);
            Assert.Equal(4, loaded.m_homeSleepDiscount);
            Assert.Equal("MonsterHouse_2", loaded.m_bestHomeId);

            SaveData_InnerMetrics saved = GGSaveLoad.LoadMetrics() ?? new SaveData_InnerMetrics();
            try
            {
                var metrics = new SaveData_InnerMetrics { GemsSpent = 77, NumPurchasesMade = 3, MetricsOn = false, eventSentDay7 = true };
                GGSaveLoad.SaveMetrics(metrics);
                SaveData_InnerMetrics back = GGSaveLoad.LoadMetrics();
                Assert.Equal(77, back.GemsSpent);
                Assert.Equal(3, back.NumPurchasesMade);
                Assert.False(back.MetricsOn);
                Assert.True(back.eventSentDay7);
            }
            finally { GGSaveLoad.SaveMetrics(saved); }
        }

        [Fact]
        public void EventRecordSurvivesBothTheSyncAndTheBinaryForm()
        {
            var ev = new SaveData_Event
            {
                m_eventId = "SkyBlueEvent_1", m_eventName = "Gem Marathon", m_eventProgress = 40, m_hasUserStartedEvent = true,
                m_timeOfEventEnd = 1893456000L, m_rewardIds = new[] { "DialogProfile157", "DialogProfile158" },
                m_rewardProgressThresholds = new[] { 10, 30 }, m_hasUserSeenDoubleOffer = true, m_eventIconName = "icon",
            };
            var fromSync = new SaveData_Event();
            fromSync.Import(ev.Export());
            var fromBinary = new SaveData_Event(WrittenBy(ev.Write));

            foreach (SaveData_Event copy in new[] { fromSync, fromBinary })
            {
                Assert.Equal("SkyBlueEvent_1", copy.m_eventId);
                Assert.Equal("Gem Marathon", copy.m_eventName);
                Assert.Equal(40, copy.m_eventProgress);
                Assert.True(copy.m_hasUserStartedEvent);
                Assert.Equal(1893456000L, copy.m_timeOfEventEnd);
                Assert.Equal(new[] { "DialogProfile157", "DialogProfile158" }, copy.m_rewardIds);
                Assert.Equal(new[] { 10, 30 }, copy.m_rewardProgressThresholds);
                Assert.True(copy.m_hasUserSeenDoubleOffer);
                Assert.Equal("icon", copy.m_eventIconName);
            }
        }

        [Fact]
        public void AnEnemyDirectorRecordWithoutItsTimersSurvivesTheBinaryForm()
        {
            var director = new SaveData_EnemyDirector { m_totalSpawned_Normal = 2 };     // as a director not yet set up saves
            var fromBinary = new SaveData_EnemyDirector(WrittenBy(director.Write));
            Assert.Equal(2, fromBinary.m_totalSpawned_Normal);
        }

        [Fact]
        public void ChallengeGoalAndFogMapRecordsSurviveTheSyncForm()
        {
            var challenge = new SaveData_Event_Challenge { m_leaderboardKey = "brawl_1", m_hasPlayerEnteredEvent = true, m_timeOfEventEnd = 1893456000L, m_rawJson = "{}", m_cumulativeScore = 950 };
            var challengeBack = new SaveData_Event_Challenge();
            challengeBack.Import(challenge.Export());
            Assert.Equal("brawl_1", challengeBack.m_leaderboardKey);
            Assert.Equal(1893456000L, challengeBack.m_timeOfEventEnd);
            Assert.Equal(950, challengeBack.m_cumulativeScore);

            var goal = new SaveData_Goal { m_localID = "Goal_3", m_timesDoneSoFar = 2, m_completed = true, m_everViewed = true };
            var goalBack = new SaveData_Goal();
            goalBack.Import(goal.Export());
            Assert.Equal("Goal_3", goalBack.m_localID);
            Assert.Equal(2, goalBack.m_timesDoneSoFar);
            Assert.True(goalBack.m_completed && goalBack.m_everViewed);

            var fog = new SaveData_FogMap { m_fogGroupIDMap = new[] { new[] { FogGroupID.A, FogGroupID.NONE }, new[] { FogGroupID.B } } };
            var fogBack = new SaveData_FogMap();
            fogBack.Import(fog.Export());
            Assert.Equal(fog.m_fogGroupIDMap, fogBack.m_fogGroupIDMap);
        }

        [Fact]
        public void OlderBinaryFormatsReadWithTheNewFieldsAtTheirDefaults()
        {
            var goal = new SaveData_Goal(WrittenBy(w => { w.Write(1); w.Write("Goal_1"); w.Write(5); w.Write(true); }));
            Assert.Equal("Goal_1", goal.m_localID);
            Assert.Equal(5, goal.m_timesDoneSoFar);
            Assert.False(goal.m_everViewed);

            var stats = new SaveData_HomeStats(WrittenBy(w =>
            {
                w.Write(1);
                for (int i = 0; i < 5; i++) w.Write(i + 1);
                w.Write("a"); w.Write("b"); w.Write("c");
                w.Write(9);
            }));
            Assert.Equal(1, stats.m_dragonPower);
            Assert.Equal(9, stats.m_starsEarned);
            Assert.Equal(1, stats.m_homeSleepDiscount);
            Assert.Equal("MonsterHouse_1", stats.m_bestHomeId);
        }

        [Fact]
        public void UnknownFogGroupInASaveBecomesNone()
        {
            var fogMap = new GGSyncObject();
            var row = new GGSyncObject();
            row.SetValue(0, "B");
            row.SetValue(1, "NotAFogGroup");
            var rows = new GGSyncObject();
            rows.SetValue(0, row);
            fogMap.SetValue((int)SyncData_FogMap.Index.FogMapIDs, rows);

            var fog = new SaveData_FogMap();
            fog.Import(fogMap);
            Assert.Equal(new[] { FogGroupID.B, FogGroupID.NONE }, fog.m_fogGroupIDMap[0]);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The friend gift draw (GGGiftManager), the speech shouts (Shouts), the audio manager's players
    /// (AudioManager) and the error reporter (GuiManager).</summary>
    public class CampSpeechAudioGiftTests
    {
        [Fact]
        public void FriendGiftsAreDrawnByTheirChancesAndNeverTheZeroChanceOnes()
        {
            Random.InitState(1234);
            var counts = new Dictionary<string, int>();
            for (int i = 0; i < 4000; i++)
            {
                string id = GGGiftManager.GetRandomGift().rewardId;
                counts[id] = counts.TryGetValue(id, out int n) ? n + 1 : 1;
            }
            Assert.False(counts.ContainsKey("Grass_1"));
            Assert.False(counts.ContainsKey("Unearthed Skeleton"));
            // Coins and life orbs make up 57% of 0.7816 of the chances.
            double common = (counts["Magic_Coin_1_Root"] + counts["Life_Orb_1_Root"]) / 4000.0;
            Assert.InRange(common, 0.68, 0.78);
            Assert.True(counts["Dragon_Friend_0_Fragment"] > counts["Dragon_Friend_0"]);
        }

        [Fact]
        public void ShoutIsALocalizedLineOfItsCategoryInQuotesAndNothingForAnUnknownCategory()
        {
            bool had = Shouts.ShoutSets.TryGetValue(ShoutCategoryID.BattleCry, out List<string> loaded);
            Shouts.ShoutSets.Remove(ShoutCategoryID.BattleCry);
            Assert.Equal(string.Empty, Shouts.GetShout(ShoutCategoryID.BattleCry));

            Shouts.ShoutSets[ShoutCategoryID.BattleCry] = new List<string> { "Script/CurrentGame" };
            Assert.Equal("\"Current Game\"", Shouts.GetShout(ShoutCategoryID.BattleCry));
            Shouts.ShoutSets.Remove(ShoutCategoryID.BattleCry);
            if (had) Shouts.ShoutSets[ShoutCategoryID.BattleCry] = loaded;
        }

        [Fact]
        public void AudioManagerPlaysEachSoundOnItsOwnPlayerAndStopsALoopById()
        {
            TestGame.Boot();
            AudioManager audio = AudioManager.Instance;
            int before = Object.FindObjectsOfType<Component_PlayingAudio>().Length;

            audio.Play(audio.GetClipByVariableName("SFX_ButtonClick1"));
            int loop = audio.LoopAt(audio.SFX_SelectObject1, Vector3.one, false);
            Component_PlayingAudio[] players = Object.FindObjectsOfType<Component_PlayingAudio>();
            Assert.Equal(before + 2, players.Length);
            Component_PlayingAudio looped = players.Single(p => p.m_clipLoopID == loop);
            Assert.True(looped.IsLooped);
            Assert.Same(audio.SFX_SelectObject1, looped.m_clip);

            audio.StopLoop(loop);
            FrameDriver.Run(3);
            Assert.True(looped == null);

            Assert.Null(audio.GetClipByVariableName("NoSuchClip"));
            audio.IsSoundOn = false;
            Assert.Equal(-1, audio.LoopAt(audio.SFX_SelectObject1, Vector3.zero, false));
            audio.IsSoundOn = true;
        }

        [Fact]
        public void ErrorMessagesAreRecordedAsCrashReports()
        {
            int before = Crashlytics.Exceptions.Count;
            GuiManager.ErrorMessage("t1 broken thing");
            GuiManager.ErrorMessage(new System.InvalidOperationException("t1 boom"), "context");
            Assert.Equal(before + 2, Crashlytics.Exceptions.Count);
            Assert.Contains(Crashlytics.Exceptions.Skip(before), e => e.Name == "Error" && e.Reason == "t1 broken thing");
            Assert.Contains(Crashlytics.Exceptions.Skip(before), e => e.Name == "InvalidOperationException" && e.Reason == "t1 boom");
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Small HUD widgets as their screens fill them: the daily quest (Kala) progress bar and a competition reward tile.
    public class HudWidgetsTests
    {
        static readonly Dictionary<string, string[]> s_lines = Prefabs.Parse(new[]
        {
            "DailyQuestProgress = UIWidget, Component_NGUI_DailyQuest_Progress",
            "DailyQuestProgress > itemIcon = Component_NGUI_DrawnObjectIcon",
            "RewardTile = UIWidget, Component_NGUI_CompetitionWelcomeRewardItem",
            "RewardTile > rewardIcon = Component_NGUI_DrawnObjectIcon",
        });

        static T Build<T>(string name) where T : Component
        {
            return Object.Instantiate(Prefabs.Build(name, s_lines)).GetComponent<T>();
        }

        [Fact]
        public void DailyQuestBarFillsInProportionAndACompleteQuestShowsTheCheckmark()
        {
            S5Ui.Scene();
            var quest = Build<Component_NGUI_DailyQuest_Progress>("DailyQuestProgress");
            quest.initialProgressFillWidth = 200;

            quest.SetProgress(3, 8);
            Assert.Equal("3/8", quest.progressLabel.text);
            Assert.Equal(75, quest.progressSprite.width);

            quest.SetProgress(8, 8);
            Assert.Equal(200, quest.progressSprite.width);
            Assert.True(quest.doneCheckmark.activeSelf);
            Assert.False(quest.itemIcon.gameObject.activeSelf);
            TestGame.ResetScene();
        }

        [Fact]
        public void RewardTileShowsNameCountAndTheBadgeOfTheTierKeptInRange()
        {
            S5Ui.Scene(); // icons come through PrefabDB, which asks the loaded asset map
            MatchObjectDefinition.Definitions["S5_Gem_Blue_50"] = new MatchObjectDefinition { PrefabName = "S5_Gem_Blue_50", EnglishName = "Blue Gems" };
            try
            {
                var tile = Build<Component_NGUI_CompetitionWelcomeRewardItem>("RewardTile");
                tile.Init("S5_Gem_Blue_50", 50, false);
                Assert.Equal("Blue Gems", tile.rewardDescription.text);
                Assert.Equal("X50", tile.itemCountText.text);

                tile.InitForEventOver("S5_Gem_Blue_50", 2, 40, 9);
                Assert.Equal("LeaderboardTierLabelBronze", tile.HeaderSprite.spriteName);
                Assert.Equal("LeaderboardTierLabelBronzePoint", tile.HeaderArrow.spriteName);
                tile.InitForEventOver("S5_Gem_Blue_50", 2, 1, 0);
                Assert.Equal("LeaderboardTierLabelDiamond", tile.HeaderSprite.spriteName);
                Assert.Equal("X2", tile.itemCountText.text);
            }
            finally
            {
                MatchObjectDefinition.Definitions.Remove("S5_Gem_Blue_50");
                TestGame.ResetScene();
            }
        }
    }
}

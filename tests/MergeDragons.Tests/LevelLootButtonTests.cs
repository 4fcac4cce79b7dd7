using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The world map's level loot button: shows the count of the loot sent home, opens the loot info; and the loading spinner.
    public class LevelLootButtonTests
    {
        [Fact]
        public void TheWorldMapsLootButtonShowsTheLootSentHomeAndOpensItsInfo()
        {
            TestGame.Boot();
            GameObject button = WorldMap_UIEventHandler.Instance.transform.Find("LevelLootWorldButton").gameObject;
            bool wasShown = button.activeSelf;
            int kept = Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount;
            try
            {
                // Loot arrives (as a victory chest's does): the button shows with its count.
                Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = 3;
                Component_NGUI_LevelLootWorldButton.ShowIfHidden();
                Assert.True(button.activeSelf);
                Assert.Equal("3", button.GetComponent<Component_NGUI_LevelLootWorldButton>().m_labelCount.text);

                UICamera.Notify(button, "OnClick", null);
                var info = button.GetComponentInChildren<Component_NGUI_Modal_LevelLootInfo>();
                Assert.True(info.m_transitioner.IsShowing);
                Assert.Equal("This level can drop 3.", info.m_labelBody.text);

                UICamera.Notify(info.transform.Find("CloseButton").gameObject, "OnClick", null);
                Assert.False(info.m_transitioner.IsShowing);
            }
            finally
            {
                Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = kept;
                button.SetActive(wasShown);
            }
        }

        [Fact]
        public void LoadingSpinnerTurns200DegreesASecond()
        {
            TestGame.ResetScene();
            var spinner = new GameObject("spinner").AddComponent<LoadingIndicator>();
            FrameDriver.Run(10, 0.05f);
            Assert.Equal(100f, spinner.transform.eulerAngles.z, 1);
            TestGame.ResetScene();
        }
    }
}

using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The HUD's level loot button: hidden with no loot, shows the loot count, opens the loot modal; and the loading spinner.
    public class LevelLootButtonTests : System.IDisposable
    {
        public LevelLootButtonTests()
        {
            TestGame.ResetScene();
            new GameObject("AudioManager").AddComponent<AudioManager>(); // the scene's sound player: opening a page plays its sound
        }

        public void Dispose()
        {
            Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = -1;
            TestGame.ResetScene();
        }

        static Component_NGUI_LevelLootWorldButton MakeButton(out Component_NGUI_UITransition modal)
        {
            var go = new GameObject("LootWorldButton");
            go.SetActive(false);
            var button = go.AddComponent<Component_NGUI_LevelLootWorldButton>();
            button.m_labelCount = new GameObject("count").AddComponent<UILabel>();
            var modalObject = new GameObject("ModalLevelLoot");
            modalObject.AddComponent<UIWidget>();
            modal = modalObject.AddComponent<Component_NGUI_UITransition>();
            button.m_transitionerForModal = modal;
            go.SetActive(true);
            return button;
        }

        [Fact]
        public void ButtonShowsTheBroughtHomeLootCountAndOpensTheLootModal()
        {
            Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = 4;
            var button = MakeButton(out var modal);
            FrameDriver.Frame();

            Assert.True(button.gameObject.activeSelf);
            Assert.Equal("4", button.m_labelCount.text);

            button.Event_Pressed();
            Assert.True(modal.IsShowing);
        }

        [Fact]
        public void WithoutLootTheButtonHidesUntilLootArrives()
        {
            Component_NGUI_LevelLootWorldButton.ClearLevelLootCount();
            var button = MakeButton(out _);
            Assert.False(button.gameObject.activeSelf);

            Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = 2;
            Component_NGUI_LevelLootWorldButton.ShowIfHidden();

            Assert.True(button.gameObject.activeSelf);
            Assert.Equal("2", button.m_labelCount.text);
        }

        [Fact]
        public void LoadingSpinnerTurns200DegreesASecond()
        {
            var spinner = new GameObject("spinner").AddComponent<LoadingIndicator>();
            FrameDriver.Run(10, 0.05f);
            Assert.Equal(100f, spinner.transform.eulerAngles.z, 1);
        }
    }
}

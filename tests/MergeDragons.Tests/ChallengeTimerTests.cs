using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// A challenge level's countdown (GGChallengeLevelController) shown on the HUD's level timer, and the cost of more time.
    public class ChallengeTimerTests : System.IDisposable
    {
        readonly Component_NGUI_LevelTimer timer;
        readonly GGChallengeLevelController controller;

        public ChallengeTimerTests()
        {
            TestGame.ResetScene();
            var hud = new GameObject("InLevel HUD").AddComponent<InLevel_UIEventHandler>();
            timer = new GameObject("LevelTimer").AddComponent<Component_NGUI_LevelTimer>();
            timer.PlusButtonTransform = new GameObject("plus").transform;
            timer.ClockTransform = new GameObject("clock").transform;
            timer.TimerLabel = new GameObject("label").AddComponent<UILabel>();
            timer.Slider = new GameObject("slider").AddComponent<UISlider>();
            timer.sliderFill = new GameObject("fill").AddComponent<UISprite>();
            hud.LevelTimer = timer;
            controller = new GameObject("challenge").AddComponent<GGChallengeLevelController>();
        }

        public void Dispose() { TestGame.ResetScene(); }

        [Fact]
        public void CountdownRunsOnTheTimerAndStopsWhilePaused()
        {
            controller.Init(100f);
            FrameDriver.Run(40, 0.5f);

            Assert.Equal(80f, controller.TimeLeftInSeconds, 1);
            Assert.Equal("1m 20s", timer.TimerLabel.text);
            Assert.Equal(0.8f, timer.Slider.value, 2);
            Assert.Equal(Color.green, timer.sliderFill.color);

            controller.SetPaused(true);
            FrameDriver.Run(40, 0.5f);
            Assert.Equal(80f, controller.TimeLeftInSeconds, 1);
        }

        [Fact]
        public void TimerTurnsRedAndOffersMoreTimeUnderAQuarter()
        {
            timer.SetTimerValue(20f, 100f, false);
            Assert.Equal(Color.red, timer.sliderFill.color);
            Assert.True(timer.PlusButtonTransform.gameObject.activeSelf);
            Assert.Equal("20s", timer.TimerLabel.text);

            timer.SetTimerValue(40f, 100f, false);
            Assert.Equal(Color.yellow, timer.sliderFill.color);
            Assert.False(timer.PlusButtonTransform.gameObject.activeSelf);
        }

        [Fact]
        public void FirstTimeBoostIsFreeThenFiftyGemsDoublingUpToTwoHundred()
        {
            GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = false });
            Assert.Equal(0, controller.GetTimeBoostCost());

            GGChallengeLevelController.OnLoad(new SaveData_PlayerData { HasReceivedFreeTimeBoost = true });
            int[] costs = new int[4];
            for (int purchases = 0; purchases < 4; purchases++)
            {
                controller.SetSavedData(10f, purchases);
                costs[purchases] = controller.GetTimeBoostCost();
            }
            Assert.Equal(new[] { 50, 100, 200, 200 }, costs);

            var saved = new SaveData_PlayerData();
            GGChallengeLevelController.OnSave(saved);
            Assert.True(saved.HasReceivedFreeTimeBoost);
            GGChallengeLevelController.OnLoad(new SaveData_PlayerData());
        }
    }
}

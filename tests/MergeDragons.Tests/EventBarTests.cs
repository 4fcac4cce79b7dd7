using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The live event's progress bar (Component_NGUI_EventBar), with the widgets that the HUD scene gives
    /// it: tier pips (the last one a star), the points of the current tier, and the animated increase.</summary>
    public class EventBarTests : System.IDisposable
    {
        readonly Component_NGUI_EventBar m_Bar;

        public EventBarTests()
        {
            TestGame.Boot();
            var go = new GameObject("EventBar");
            go.SetActive(false);
            m_Bar = go.AddComponent<Component_NGUI_EventBar>();
            m_Bar.progressLabel = Child<UILabel>(go, "Label");
            m_Bar.uiSlider = Child<UISlider>(go, "Slider");
            m_Bar.progressIndicators = Enumerable.Range(0, 3).Select(i => Child<UISprite>(go, "Pip" + i)).ToArray();
            m_Bar.resourceIcon = Child<UISprite>(go, "Resource");
            m_Bar.nextReward = Child<Component_NGUI_DrawnObjectIcon>(go, "NextReward");
            m_Bar.indicator_circle_filled_name = "circle_on";
            m_Bar.indicator_circle_unfilled_name = "circle_off";
            m_Bar.indicator_star_filled_name = "star_on";
            m_Bar.indicator_star_unfilled_name = "star_off";
            go.SetActive(true);
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        public void Dispose()
        {
            Object.DestroyImmediate(m_Bar.gameObject);
        }

        [Fact]
        public void PipsFillUpToTheReachedTierAndTheLastIsAStar()
        {
            m_Bar.SetOverallRewardProgress(1);
            Assert.Equal(new[] { "circle_on", "circle_off", "star_off" }, m_Bar.progressIndicators.Select(p => p.spriteName));

            m_Bar.SetOverallRewardProgress(3);
            Assert.Equal(new[] { "circle_on", "circle_on", "star_on" }, m_Bar.progressIndicators.Select(p => p.spriteName));
        }

        [Fact]
        public void AnIncreaseWithinATierAnimatesToTheNewPoints()
        {
            var tiers = new List<GGEventRewardTier> { new GGEventRewardTier(0, 100, "Gems_1", 100), new GGEventRewardTier(1, 500, "Gems_2", 400) };

            m_Bar.AnimateIncrease(new GGEventProgress(1, 400, 100, "Gems_2"), new GGEventProgress(1, 400, 250, "Gems_2"), tiers);
            FrameDriver.Run(60);

            Assert.Equal("250/400", m_Bar.progressLabel.text);
            Assert.Equal(0.625f, m_Bar.uiSlider.value, 3);
        }
    }
}

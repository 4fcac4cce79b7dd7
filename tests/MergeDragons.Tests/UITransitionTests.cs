using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class UITransitionTests
    {
        static Component_NGUI_UITransition Modal(float delayIn = 0f, float delayOut = 0f)
        {
            TestGame.Boot();
            // the battery settings' popup, as the popup layer makes it
            var go = NGUITools.AddChild(UIPanelManager.Instance.ModalPanel.gameObject, PrefabDB.GetPrefab("ModalBattery"));
            var transition = go.GetComponent<Component_NGUI_UITransition>();
            transition.m_transInSeconds = 0.2f;
            transition.m_transOutSeconds = 0.2f;
            transition.m_delayTransInBySeconds = delayIn;
            transition.m_delayTransOutBySeconds = delayOut;
            return transition;
        }

        [Fact]
        public void ShowFadesTheModalInAndHideFadesItOutAndClosesIt()
        {
            Component_NGUI_UITransition transition = Modal();
            var widget = transition.GetComponent<UIWidget>();

            transition.Show();
            Assert.True(transition.IsShowing);
            FrameDriver.Run(6, 0.02f);
            Assert.InRange(widget.alpha, 0.3f, 0.9f);
            FrameDriver.Run(10, 0.02f);
            Assert.Equal(1f, widget.alpha);

            transition.Hide();
            Assert.False(transition.IsShowing);
            FrameDriver.Run(15, 0.02f);
            Assert.Equal(0f, widget.alpha);
            Assert.False(transition.gameObject.activeSelf);
            Object.Destroy(transition.gameObject);
        }

        [Fact]
        public void DelayHoldsTheFadeAndHideImmediateSkipsTheDelayOut()
        {
            Component_NGUI_UITransition transition = Modal(0.2f, 1f);
            var widget = transition.GetComponent<UIWidget>();

            transition.Show();
            FrameDriver.Run(8, 0.02f);
            Assert.Equal(0f, widget.alpha);
            FrameDriver.Run(20, 0.02f);
            Assert.Equal(1f, widget.alpha);

            transition.HideImmediate();
            FrameDriver.Run(15, 0.02f);
            Assert.False(transition.gameObject.activeSelf);
            Object.Destroy(transition.gameObject);
        }
    }
}

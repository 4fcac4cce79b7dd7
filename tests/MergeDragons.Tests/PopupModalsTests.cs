using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The NGUI modals of survey 1 as PopupManager opens them from their definitions, and their buttons.</summary>
    public class PopupModalsTests : IDisposable
    {
        /// <summary>The screen UI that a scene holds: the panel manager, the popup manager and the audio manager.</summary>
        internal static void EnsureScreenUi()
        {
            if (!UIPanelManager.Exists) new GameObject("UI Root").AddComponent<UIPanelManager>();
            if (!PopupManager.Exists) new GameObject("PopupManager").AddComponent<PopupManager>();
            if (!AudioManager.Exists) Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
        }

        internal static T Open<T>(ModalDialogDefinition def) where T : Component
        {
            PopupManager.Show(def);
            FrameDriver.RunUntil(() => Object.FindObjectOfType<T>() != null, 10);
            return Object.FindObjectOfType<T>();
        }

        public PopupModalsTests()
        {
            EnsureScreenUi();
        }

        public void Dispose()
        {
            PopupManager.SceneExitCleanup();
            FrameDriver.Run(2);
        }

        [Fact]
        public void TwoButtonDialogShowsItsTextsAndEachButtonCallsItsOwnCallback()
        {
            int confirmed = 0, declined = 0, closed = 0;
            var dialog = Open<Component_NGUI_ModalDialog2ButtonPlain>(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                "Leave?", "Progress is saved.", "Leave", "Stay", () => confirmed++, () => declined++, () => closed++));
            Assert.Equal("Leave?", dialog.Header.text);
            Assert.Equal("Progress is saved.", dialog.Body.text);
            Assert.Equal("Leave", dialog.ButtonActionLabel.text);
            Assert.Equal("Stay", dialog.Button.text);

            dialog.RedButtonPressed();
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.True(dialog == null);
            Assert.Equal(new[] { 0, 1, 1 }, new[] { confirmed, declined, closed });

            dialog = Open<Component_NGUI_ModalDialog2ButtonPlain>(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                "Leave?", "Progress is saved.", "Leave", "Stay", () => confirmed++, () => declined++, () => closed++));
            dialog.MainButtonPressed();
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.Equal(new[] { 1, 1, 2 }, new[] { confirmed, declined, closed });
        }

        [Fact]
        public void OneButtonDialogCallsItsConfirmCallbackOnce()
        {
            int confirmed = 0;
            var dialog = Open<Component_NGUI_ModalDialog1ButtonPlain>(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                "Title", "Body", "OK", true, null, true, null, () => confirmed++));
            Assert.Equal("OK", dialog.Button.text);
            dialog.MainButtonPressed();
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.True(dialog == null);
            Assert.Equal(1, confirmed);
        }
    }
}

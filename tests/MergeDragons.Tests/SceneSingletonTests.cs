using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Singleton<T>: the scene's one object of a kind, found on demand (81 callers: PopupManager, AudioManager, HUDs...).
    public class SceneSingletonTests
    {
        [Fact]
        public void InstanceIsTheSceneObjectAndIsLookedUpAgainOnceItIsGone()
        {
            TestGame.ResetScene();
            Assert.False(Singleton<UIPanelManager>.Exists);

            UIPanelManager first = new GameObject("UI").AddComponent<UIPanelManager>();
            Assert.True(Singleton<UIPanelManager>.Exists);
            Assert.Same(first, Singleton<UIPanelManager>.Instance);

            Object.DestroyImmediate(first.gameObject);
            UIPanelManager second = new GameObject("UI 2").AddComponent<UIPanelManager>();
            Assert.Same(second, Singleton<UIPanelManager>.Instance);
            TestGame.ResetScene();
            Assert.Null(Singleton<UIPanelManager>.Instance);
        }
    }
}

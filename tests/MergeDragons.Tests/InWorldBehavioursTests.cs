using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Small in-world behaviours: an object marked to survive scene loads does, a renderer gets its own
    /// material in the render queue asked for, and the shake watcher reports each frame's movement.</summary>
    public class InWorldBehavioursTests
    {
        [Fact]
        public void AnObjectThatSurvivesBetweenScenesOutlivesASceneLoadAndAnotherDoesNot()
        {
            var survivor = new GameObject("Survivor");
            survivor.AddComponent<Component_SurvivesBetweenScenes>();
            var plain = new GameObject("Plain");
            FrameDriver.Run(1);

            SceneManager.LoadScene("Scene__GameLoader");

            Assert.True(survivor != null);
            Assert.True(plain == null);
            Object.DestroyImmediate(survivor);
        }

        [Fact]
        public void TheRendererGetsItsOwnMaterialInTheAskedRenderQueue()
        {
            var go = new GameObject("Glow");
            var renderer = go.AddComponent<SpriteRenderer>();
            var shared = new Material(Shader.Find("Sprites/Default"));
            renderer.sharedMaterial = shared;
            go.AddComponent<Component_SetRenderQueue>().Init(3100);

            FrameDriver.Run(1);

            Assert.Equal(3100, renderer.material.renderQueue);
            Assert.NotSame(shared, renderer.sharedMaterial);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void TheShakeWatcherReportsThisFramesMovement()
        {
            var go = new GameObject("Gem");
            var watcher = go.AddComponent<Component_ShakeWatcher>();
            FrameDriver.Run(1);

            go.transform.localPosition = new Vector3(0.5f, -0.25f, 0f);
            FrameDriver.Run(1);
            Assert.Equal(new Vector2(0.5f, -0.25f), watcher.ShakeAmountThisFrame);

            FrameDriver.Run(1);
            Assert.Equal(Vector2.zero, watcher.ShakeAmountThisFrame);
            Object.DestroyImmediate(go);
        }
    }
}

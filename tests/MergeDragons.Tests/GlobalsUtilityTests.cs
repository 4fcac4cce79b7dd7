using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The utility library of Globals: delayed actions, weighted and bounded random picks, and the string
    /// helpers the game formats file names and numbers with.</summary>
    public class GlobalsUtilityTests
    {
        [Fact]
        public void WaitThenDoRunsTheActionAfterTheDelayUnlessTheSceneChanged()
        {
            TestGame.Boot();
            var globals = new GameObject("Globals").AddComponent<Globals>();
            try
            {
                int done = 0, aborted = 0;
                globals.WaitThenDo(1f, () => done++);
                FrameDriver.Run(10);
                Assert.Equal(0, done);

                SceneID scene = Game.Instance.m_currentScene;
                FrameDriver.Run(70);
                Assert.Equal(1, done);

                globals.WaitThenDo(1f, () => aborted++);
                Game.Instance.SetScene(scene == SceneID.Scene_WorldMap ? SceneID.Scene_Level : SceneID.Scene_WorldMap);
                FrameDriver.Run(70);
                Game.Instance.SetScene(scene);
                Assert.Equal(0, aborted);
            }
            finally
            {
                Object.DestroyImmediate(globals.gameObject);
            }
        }

        [Fact]
        public void RandomPicksStayInTheirBoundsAndSkipZeroWeights()
        {
            var weights = new Dictionary<string, float> { { "never", 0f }, { "a", 1f }, { "b", 3f } };
            var picks = Enumerable.Range(0, 400).Select(i => Globals.RandomElementWeighted(weights)).ToList();
            Assert.DoesNotContain("never", picks);
            Assert.InRange(picks.Count(p => p == "b"), 200, 400);

            var ints = Enumerable.Range(0, 400).Select(i => Globals.RandomInt(2, 4)).ToList();
            Assert.Equal(new[] { 2, 3, 4 }, ints.Distinct().OrderBy(i => i));
            Assert.Null(Globals.RandomElement(new List<string>()));
        }

        [Fact]
        public void StringHelpersStripPathsTruncateDecimalsAndParseEnums()
        {
            Assert.Equal("Spiky", Globals.StripPathAndFileExtension("Sero/Spiky.png"));
            Assert.Equal("3.14", Globals.TruncateFloatString("3.14159", 2));
            Assert.Equal("3.00", Globals.TruncateFloatString("3", 2));
            Assert.Equal("1,234,567", Globals.FormatWithCommas(1234567));
            Assert.Equal("a%20b%26c", Globals.BetterEscapeURL("a b&c"));
            Assert.Equal(SceneID.Scene_WorldMap, Globals.GetEnumValue<SceneID>("Scene_WorldMap"));
            Assert.Equal(default(SceneID), Globals.GetEnumValue<SceneID>("NoSuchScene"));
        }
    }
}

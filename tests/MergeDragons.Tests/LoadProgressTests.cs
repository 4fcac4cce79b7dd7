using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The loading bar: each load step (LoadScript) fills its weighted share of GameLoader's bar.
    public class LoadProgressTests : System.IDisposable
    {
        public LoadProgressTests() { Reset(); }
        public void Dispose() { Reset(); TestGame.ResetScene(); }

        static void Reset()
        {
            LoadScript.Scripts = new List<LoadScript>();
            LoadScript.m_initialized = false;
            LoadScript.TotalLoadWeight = 0;
        }

        [Fact]
        public void StepsFillTheBarByTheirWeightAndTheEndFillsItAll()
        {
            LoadScript.IncLoadProgress(LoadScriptID.LevelData);
            LoadScript.IncLoadProgress(LoadScriptID.MatchObjectDefinitions, 0.5f);

            float expected = (3f + 6f * 0.5f) / LoadScript.TotalLoadWeight;
            Assert.Equal(expected, GameLoader.Instance.LoadProgress, 4);

            LoadScript.IncLoadProgress(LoadScriptID.LevelData);
            Assert.Equal(expected, GameLoader.Instance.LoadProgress, 4);

            LoadScript.CleanUpAfterLoad();
            Assert.Equal(1f, GameLoader.Instance.LoadProgress);
            Assert.Null(LoadScript.Scripts);
        }

        [Fact]
        public void EveryStepCountedFillsTheWholeBar()
        {
            LoadScript.IncLoadProgress(LoadScriptID.ABTest, 0f);
            foreach (LoadScript script in LoadScript.Scripts.ToArray())
            {
                LoadScript.IncLoadProgress(script.m_scriptID);
            }
            Assert.Equal(1f, GameLoader.Instance.LoadProgress, 4);
        }
    }
}

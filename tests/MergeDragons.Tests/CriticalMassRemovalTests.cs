using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>CriticalMassRemoval: past 15 decorative particle effects in a scene, all of them and every later one
    /// are removed; a scene change starts the count again.</summary>
    public class CriticalMassRemovalTests : System.IDisposable
    {
        readonly List<GameObject> m_Objects = new List<GameObject>();

        public CriticalMassRemovalTests()
        {
            CriticalMassRemoval.SceneChangeCleanup();
        }

        public void Dispose()
        {
            foreach (GameObject go in m_Objects) if (go != null) Object.DestroyImmediate(go);
            CriticalMassRemoval.SceneChangeCleanup();
        }

        GameObject AddParticleObject()
        {
            var go = new GameObject("Sparkles");
            var particles = new GameObject("Particles");
            particles.transform.SetParent(go.transform);
            var removal = go.AddComponent<CriticalMassRemoval>();
            removal.m_removalType = MassRemovalTypeID.MiscParticles;
            removal.m_objectToRemoveForOptimization = particles;
            m_Objects.Add(go);
            return particles;
        }

        [Fact]
        public void TheSixteenthParticleEffectRemovesThemAllAndLaterOnesToo()
        {
            var particles = Enumerable.Range(0, 15).Select(i => AddParticleObject()).ToList();
            FrameDriver.Run(2);
            Assert.All(particles, p => Assert.True(p != null));

            particles.Add(AddParticleObject());
            FrameDriver.Run(2);
            Assert.All(particles, p => Assert.True(p == null));

            GameObject later = AddParticleObject();
            FrameDriver.Run(2);
            Assert.True(later == null);

            CriticalMassRemoval.SceneChangeCleanup();
            GameObject afterSceneChange = AddParticleObject();
            FrameDriver.Run(2);
            Assert.True(afterSceneChange != null);
        }
    }
}

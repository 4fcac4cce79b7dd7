// Stand-in for the Unity engine's Animator and ParticleSystem: placeholders that animate and emit
// nothing and keep what is set on them (triggers, playing state, module values), so a run
// can read what the code asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>The triggers set, in order.</summary>
        public readonly List<string> SetTriggers = new List<string>();

        /// <summary>Seconds the animator was advanced by Update calls.</summary>
        public float AdvancedTime { get; private set; }

        public void SetTrigger(string name) { SetTriggers.Add(name); }
        public void Update(float deltaTime) { AdvancedTime += deltaTime; }
    }

    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float curveMultiplier { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; constantMin = constant; constantMax = constant; curveMultiplier = 1f; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // Unity's modules are views on the system: setting a value on a copy sets it on the system.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public ParticleSystemScalingMode scalingMode { get { return m_System.m_ScalingMode; } set { m_System.m_ScalingMode = value; } }
            public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
            public float gravityModifierMultiplier { get { return m_System.m_GravityModifierMultiplier; } set { m_System.m_GravityModifierMultiplier = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get { return m_System.m_ShapeEnabled; } set { m_System.m_ShapeEnabled = value; } }
            public float length { get { return m_System.m_ShapeLength; } set { m_System.m_ShapeLength = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get { return m_System.m_VelocityEnabled; } set { m_System.m_VelocityEnabled = value; } }
            public MinMaxCurve x { get { return m_System.m_VelocityX; } set { m_System.m_VelocityX = value; } }
            public MinMaxCurve y { get { return m_System.m_VelocityY; } set { m_System.m_VelocityY = value; } }
            public MinMaxCurve z { get { return m_System.m_VelocityZ; } set { m_System.m_VelocityZ = value; } }
        }

        ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        MinMaxCurve m_StartSize = 1f, m_StartSpeed = 5f, m_VelocityX = 0f, m_VelocityY = 0f, m_VelocityZ = 0f;
        float m_GravityModifierMultiplier = 1f, m_ShapeLength = 5f;
        bool m_ShapeEnabled = true, m_VelocityEnabled;

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}

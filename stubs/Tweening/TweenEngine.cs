// Shared by the tween stand-ins (LeanTween, iTween, DOTween): a tween eases a value from 0 to 1 over its
// duration on the frames that UnityEngine.FrameDriver runs, applies it, loops or ping-pongs as asked and
// calls its completion callback when it reaches its end. A zero-length tween ends on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubTweening
{
    internal sealed class TweenRun
    {
        public int Id;
        public UnityEngine.Object Target;
        public string Owner, Name;
        public float Delay, Duration, Elapsed;
        public Func<float, float> Ease = t => t;
        public Action Begin;
        public Action<float> Apply;
        public Action OnComplete;
        public int Loops = 1;           // < 0: forever
        public bool PingPong, Paused, Killed, Started, Finished;
        internal int m_LoopsDone;
        internal bool m_Backward;
    }

    internal static class TweenEngine
    {
        static readonly List<TweenRun> s_Runs = new List<TweenRun>();
        static bool s_Hooked;
        static int s_NextId = 1;

        public static TweenRun Add(TweenRun run)
        {
            if (!s_Hooked) { FrameDriver.Tweens += Tick; s_Hooked = true; }
            run.Id = s_NextId++;
            s_Runs.Add(run);
            return run;
        }

        public static TweenRun Find(int id) { return s_Runs.Find(r => r.Id == id); }
        public static IEnumerable<TweenRun> All { get { return s_Runs.ToArray(); } }

        /// <summary>Stops a tween where it is; with complete, first takes it to its end and calls its callback.</summary>
        public static void Kill(TweenRun run, bool complete)
        {
            if (run == null || run.Killed || run.Finished) return;
            run.Killed = true;
            s_Runs.Remove(run);
            if (complete)
            {
                if (!run.Started) { run.Started = true; run.Begin?.Invoke(); }
                run.Apply?.Invoke(run.Ease(run.PingPong ? 0f : 1f));
                run.Finished = true;
                run.OnComplete?.Invoke();
            }
        }

        static void Tick()
        {
            foreach (TweenRun run in s_Runs.ToArray()) Step(run, Time.deltaTime);
        }

        static void Step(TweenRun run, float dt)
        {
            if (run.Killed || run.Paused || run.Finished) return;
            if (!ReferenceEquals(run.Target, null) && run.Target == null) { s_Runs.Remove(run); run.Killed = true; return; }
            if (run.Delay > 0f)
            {
                run.Delay -= dt;
                if (run.Delay > 0f) return;
                dt = -run.Delay;
                run.Delay = 0f;
            }
            if (!run.Started) { run.Started = true; run.Begin?.Invoke(); }
            run.Elapsed += dt;
            float t = run.Duration <= 0f ? 1f : Mathf.Clamp01(run.Elapsed / run.Duration);
            run.Apply?.Invoke(run.Ease(run.m_Backward ? 1f - t : t));
            if (t < 1f) return;
            run.m_LoopsDone++;
            if (run.Loops < 0 || run.m_LoopsDone < run.Loops)
            {
                run.Elapsed = 0f;
                if (run.PingPong) run.m_Backward = !run.m_Backward;
                return;
            }
            run.Finished = true;
            s_Runs.Remove(run);
            run.OnComplete?.Invoke();
        }

        /// <summary>The easing curve named like "easeInOutQuad", "OutBack", "linear" (unknown names are linear).</summary>
        public static Func<float, float> EaseByName(string name)
        {
            string n = (name ?? "linear").ToLowerInvariant();
            if (n.StartsWith("ease")) n = n.Substring(4);
            int mode = n.StartsWith("inout") ? 2 : n.StartsWith("in") ? 0 : n.StartsWith("out") ? 1 : -1;
            if (mode < 0) return t => t;
            string kind = n.Substring(mode == 2 ? 5 : mode == 0 ? 2 : 3);
            Func<float, float> f;
            switch (kind)
            {
                case "quad": f = t => t * t; break;
                case "cubic": f = t => t * t * t; break;
                case "quart": f = t => t * t * t * t; break;
                case "quint": f = t => t * t * t * t * t; break;
                case "sine": f = t => 1f - Mathf.Cos(t * Mathf.PI / 2f); break;
                case "expo": f = t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)); break;
                case "circ": f = t => 1f - Mathf.Sqrt(1f - t * t); break;
                case "back": f = t => t * t * (2.70158f * t - 1.70158f); break;
                case "elastic": f = t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f); break;
                case "bounce": f = t => 1f - BounceOut(1f - t); break;
                default: return t => t;
            }
            if (mode == 0) return f;
            if (mode == 1) return t => 1f - f(1f - t);
            return t => t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f;
        }

        static float BounceOut(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}

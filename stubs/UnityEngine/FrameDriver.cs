// The stand-in's own frame driver (not a Unity API): it does the engine's part of each frame.
// Frame() advances Time, runs Start before a behaviour's first Update, Update, the coroutines,
// Invoke, LateUpdate, OnGUI and the end-of-frame work (WaitForEndOfFrame, Destroy).
// As Unity's UnitySynchronizationContext, an await in a script callback (or during a frame) resumes on the
// engine's thread, in the frame after its task ends, not on a pool thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class FrameDriver
    {
        class Invocation { public MonoBehaviour Target; public string Method; public float Due; }
        class Timed { public float Due; public Action Action; }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> s_Registered = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Timed> s_Timed = new List<Timed>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();
        static readonly List<Func<bool>> s_Polls = new List<Func<bool>>();

        public const float DefaultDeltaTime = 1f / 60f;

        sealed class FrameSynchronizationContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { m_Posted.Enqueue((d, state)); }
            public override SynchronizationContext CreateCopy() { return this; }
            internal void RunPosted()
            {
                for (int n = m_Posted.Count; n > 0 && m_Posted.TryDequeue(out var p); n--)
                {
                    try { p.Item1(p.Item2); } catch (Exception e) { Debug.LogException(e); }
                }
            }
            internal void Clear() { while (m_Posted.TryDequeue(out _)) { } }
        }
        static readonly FrameSynchronizationContext s_Sync = new FrameSynchronizationContext();

        /// <summary>Makes the engine's context current for a script callback; returns the one to put back.</summary>
        internal static SynchronizationContext EnterCallback()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_Sync);
            return previous;
        }
        internal static void LeaveCallback(SynchronizationContext previous) { SynchronizationContext.SetSynchronizationContext(previous); }

        /// <summary>Runs each frame after the Updates: the tween stand-ins (LeanTween, iTween, DOTween) step here.</summary>
        internal static event Action Tweens;

        internal static void Register(MonoBehaviour mb) { if (s_Registered.Add(mb)) s_Behaviours.Add(mb); }

        static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float deltaTime = DefaultDeltaTime)
        {
            SynchronizationContext previous = EnterCallback();
            try { RunFrame(deltaTime); } finally { LeaveCallback(previous); }
        }

        static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            s_Behaviours.RemoveAll(mb => { if (!mb.m_Destroyed) return false; s_Registered.Remove(mb); return true; });

            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && !mb.m_Started) mb.RunStart();
            foreach (Timed t in s_Timed.Where(t => t.Due <= Time.time).ToArray()) { s_Timed.Remove(t); t.Action(); }
            foreach (Func<bool> poll in s_Polls.ToArray()) if (poll()) s_Polls.Remove(poll);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && mb.m_Started) mb.InvokeMessage("Update", null);
            s_Sync.RunPosted();
            Tweens?.Invoke();
            foreach (Invocation inv in s_Invokes.Where(i => i.Due <= Time.time).ToArray())
            {
                s_Invokes.Remove(inv);
                if (inv.Target.m_Destroyed) continue;
                inv.Target.InvokeMessage(inv.Method, null);
            }
            foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_EndOfFrame) c.Step();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && mb.m_Started) mb.InvokeMessage("LateUpdate", null);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && mb.m_Started) mb.InvokeMessage("OnGUI", null);
            foreach (Coroutine c in s_Coroutines.ToArray()) if (c.m_EndOfFrame) c.Step();
            Action[] end = s_EndOfFrame.ToArray();
            s_EndOfFrame.Clear();
            foreach (Action a in end) a();
            s_Coroutines.RemoveAll(c => c.m_Done);
            Time.m_FrameCount++;
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = DefaultDeltaTime) { for (int i = 0; i < frames; i++) Frame(deltaTime); }

        /// <summary>Runs frames until the condition holds or maxFrames have run; tells whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame(deltaTime);
            return condition();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the engine does.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        /// <summary>Sends OnApplicationQuit to every live behaviour.</summary>
        public static void Quit() { Broadcast("OnApplicationQuit", null); }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb)) mb.InvokeMessage(message, arg);
        }

        /// <summary>Destroys every live object and clears all schedules: a fresh engine, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_Live.Where(g => g.transform.parent == null).ToArray()) Object.DestroyImmediate(go);
            s_Behaviours.Clear(); s_Registered.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Timed.Clear(); s_EndOfFrame.Clear(); s_Polls.Clear();
            // The awaits still running go on in the next frames, as in Unity, where a scene load does not drop them
            // (a dropped one left the game's statics mid-task, e.g. GGNakamaCloudSave uploading for good).
        }

        internal static void Schedule(float delay, Action action) { s_Timed.Add(new Timed { Due = Time.time + delay, Action = action }); }
        internal static void EndOfFrame(Action action) { s_EndOfFrame.Add(action); }
        internal static void Poll(Func<bool> done) { s_Polls.Add(done); }

        internal static void StartCoroutine(Coroutine c)
        {
            s_Coroutines.Add(c);
            c.Step();
        }
        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => match(c)).ToArray()) c.Finish();
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            s_Invokes.Add(new Invocation { Target = target, Method = method, Due = Time.time + Math.Max(0f, time) });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method) { s_Invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method)); }
        internal static bool IsInvoking(MonoBehaviour target, string method) { return s_Invokes.Any(i => i.Target == target && (method == null || i.Method == method)); }
    }
}

// Stand-in for Unity's UnitySynchronizationContext: in Unity, the continuation of an `await` (and an `async void`
// method's rest) started on the main thread runs back on the main thread, during the player loop. Here the frame
// driver makes this the current context while it runs a frame (and gives the thread its own context back after,
// so a test host's awaits between frames are not caught) and, each frame after the Updates, runs what was posted
// to it: async game code that a frame starts touches objects and statics on the frame thread only.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        static readonly MainThreadSynchronizationContext s_Instance = new MainThreadSynchronizationContext();
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> m_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        Thread m_MainThread;

        /// <summary>Makes this the context of the calling (frame) thread; returns the context it had.</summary>
        internal static SynchronizationContext Install()
        {
            SynchronizationContext previous = Current;
            s_Instance.m_MainThread = Thread.CurrentThread;
            SetSynchronizationContext(s_Instance);
            return previous;
        }

        /// <summary>Gives the frame thread back the context it had before Install.</summary>
        internal static void Uninstall(SynchronizationContext previous)
        {
            if (previous != s_Instance) SetSynchronizationContext(previous);
        }

        /// <summary>Runs the work posted before this call; work it posts in turn waits for the next frame.</summary>
        internal static void RunPosted()
        {
            int count = s_Instance.m_Posted.Count;
            for (int i = 0; i < count && s_Instance.m_Posted.TryDequeue(out var work); i++)
            {
                try { work.callback(work.state); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) { m_Posted.Enqueue((d, state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == m_MainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }
    }
}

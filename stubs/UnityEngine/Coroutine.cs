// Stand-in for the Unity engine's coroutines and yield instructions. A coroutine runs to its first
// yield when started, then resumes each frame once what it yielded is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done, m_EndOfFrame;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }

        internal void Finish() { m_Done = true; m_Stack.Clear(); }

        bool Waiting()
        {
            switch (m_Wait)
            {
                case null: return false;
                case WaitForSeconds w: return Time.time < w.m_Until;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine c: return !c.m_Done;
                case AsyncOperation a: return !a.isDone;
                default: return false;
            }
        }

        internal void Step()
        {
            if (m_Done) return;
            if (m_Owner.m_Destroyed) { Finish(); return; }
            if (Waiting()) return;
            m_Wait = null; m_EndOfFrame = false;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) w.m_Until = Time.time + w.m_Seconds;
                if (y is WaitForEndOfFrame) m_EndOfFrame = true;
                m_Wait = y;
                if (y is Coroutine c && c.m_Done) continue;
                return;
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone = true;
        /// <summary>Where set, the operation is done once this returns true (polled by isDone and each frame).</summary>
        internal Func<bool> m_DonePoll;
        public bool isDone
        {
            get { if (!m_IsDone && m_DonePoll != null && m_DonePoll()) Complete(); return m_IsDone; }
            internal set { m_IsDone = value; }
        }
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        Action<AsyncOperation> m_Completed;
        internal void Complete() { if (m_IsDone) return; m_IsDone = true; m_DonePoll = null; m_Completed?.Invoke(this); m_Completed = null; }
        /// <summary>Makes the operation pending until poll returns true; the frame driver polls it each frame.</summary>
        internal void CompleteWhen(Func<bool> poll) { m_IsDone = false; m_DonePoll = poll; FrameDriver.Poll(() => isDone); }
    }
}

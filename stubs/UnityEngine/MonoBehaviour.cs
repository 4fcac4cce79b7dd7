// Stand-in for the Unity engine's MonoBehaviour: the script lifecycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, application messages) called by name as Unity does, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        public static void print(object message) { Debug.Log(message); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal bool InvokeMessage(string name, object arg)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object result;
            System.Threading.SynchronizationContext previous = FrameDriver.EnterCallback();
            try { result = m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            finally { FrameDriver.LeaveCallback(previous); }
            if (result is IEnumerator routine) StartCoroutine(routine);
            return true;
        }

        internal void SendLifecycle(string name)
        {
            if (name == "OnEnable") m_EnabledCalled = true;
            if (name == "OnDisable") { if (!m_EnabledCalled) return; m_EnabledCalled = false; }
            InvokeMessage(name, null);
        }

        internal void OnBecameActive()
        {
            if (!m_Awoken) { m_Awoken = true; SendLifecycle("Awake"); if (m_Destroyed) return; }
            if (m_Enabled && !m_EnabledCalled && gameObject.activeInHierarchy) SendLifecycle("OnEnable");
            FrameDriver.Register(this);
        }

        internal void OnBecameInactive()
        {
            StopAllCoroutines();
            if (m_Enabled) SendLifecycle("OnDisable");
        }

        internal void OnDestroyed(bool wasActive)
        {
            if (m_Destroyed) return;
            if (wasActive && m_Enabled) SendLifecycle("OnDisable");
            StopAllCoroutines();
            CancelInvoke();
            if (m_Awoken) InvokeMessage("OnDestroy", null);
            m_Destroyed = true;
        }

        internal void RunStart()
        {
            if (m_Started) return;
            m_Started = true;
            InvokeMessage("Start", null);
        }

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            var c = new Coroutine(this, routine);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                c.Finish();
                return c;
            }
            FrameDriver.StartCoroutine(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine c = StartCoroutine(routine);
            c.m_MethodName = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { FrameDriver.StopCoroutines(c => c.m_Owner == this && c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) FrameDriver.StopCoroutines(c => c == routine); }
        public void StopCoroutine(string methodName) { FrameDriver.StopCoroutines(c => c.m_Owner == this && c.m_MethodName == methodName); }
        public void StopAllCoroutines() { FrameDriver.StopCoroutines(c => c.m_Owner == this); }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time) { FrameDriver.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { FrameDriver.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { FrameDriver.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return FrameDriver.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return FrameDriver.IsInvoking(this, methodName); }
        #endregion
    }
}

// Stand-in for NGUI's EventDelegate: a reference to a method on a MonoBehaviour (by name, with optional
// parameters) or to a plain callback, kept in lists such as UIButton.onClick and invoked by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        object m_Value;
        public Type expectedType = typeof(void);

        public Parameter() { }
        public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object val) { m_Value = val; }

        /// <summary>The argument: a set value, else the named field or property of obj, else obj itself.</summary>
        public object value
        {
            get
            {
                if (m_Value != null) return m_Value;
                if (obj != null && !string.IsNullOrEmpty(this.field))
                {
                    Type t = obj.GetType();
                    FieldInfo f = t.GetField(this.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f != null) return f.GetValue(obj);
                    PropertyInfo p = t.GetProperty(this.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (p != null) return p.GetValue(obj);
                }
                return obj;
            }
            set { m_Value = value; }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot;
    Callback mCachedCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCachedCallback = null; mParameters = null; } }
    public string methodName { get { return mMethodName; } set { mMethodName = value; mCachedCallback = null; mParameters = null; } }

    /// <summary>The method's parameters, made to match the target method's signature on first use.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo m = FindMethod();
                ParameterInfo[] infos = m != null ? m.GetParameters() : new ParameterInfo[0];
                mParameters = new Parameter[infos.Length];
                for (int i = 0; i < infos.Length; i++) mParameters[i] = new Parameter { expectedType = infos[i].ParameterType };
            }
            return mParameters;
        }
    }

    public bool isValid { get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

    void Set(Callback call)
    {
        mCachedCallback = call;
        if (call != null && call.Target is MonoBehaviour mb) { mTarget = mb; mMethodName = call.Method.Name; }
        else { mTarget = null; mMethodName = null; }
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mCachedCallback = null;
        mParameters = null;
    }

    MethodInfo FindMethod()
    {
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName && !m.IsGenericMethodDefinition) return m;
        return null;
    }

    /// <summary>Calls the method; tells whether anything was called.</summary>
    public bool Execute()
    {
        if (mCachedCallback != null) { mCachedCallback(); return true; }
        MethodInfo m = FindMethod();
        if (m == null)
        {
            if (mTarget != null && !string.IsNullOrEmpty(mMethodName)) Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        Parameter[] ps = parameters;
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            object v = ps[i].value;
            Type expected = m.GetParameters()[i].ParameterType;
            if (v == null && expected.IsValueType) v = Activator.CreateInstance(expected);
            args[i] = v;
        }
        try { object result = m.Invoke(m.IsStatic ? null : mTarget, args); if (result is System.Collections.IEnumerator e && mTarget.gameObject.activeInHierarchy) mTarget.StartCoroutine(e); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        return true;
    }

    public override string ToString()
    {
        if (mCachedCallback != null && mTarget == null) return mCachedCallback.Method.Name;
        return mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : "[delegate]";
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb) return mCachedCallback != null ? mCachedCallback.Equals(cb) : (cb.Target as MonoBehaviour) == mTarget && cb.Method.Name == mMethodName;
        if (obj is EventDelegate d) return ReferenceEquals(this, d) || (mTarget == d.mTarget && mMethodName == d.mMethodName && Equals(mCachedCallback, d.mCachedCallback));
        return false;
    }
    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

    #region Lists
    /// <summary>Runs every delegate of the list (removing one-shot ones after their call).</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null) { list.RemoveAt(i); continue; }
            del.Execute();
            if (i >= list.Count) break;
            if (list[i] != del) continue;
            if (del.oneShot) { list.RemoveAt(i); continue; }
            i++;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
        return false;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate existing in list) if (existing != null && existing.Equals(callback)) return existing;
        var del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }

    #endregion
}

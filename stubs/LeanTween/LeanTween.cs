// Stand-in for LeanTween: moves, scales and values ease to their end on the frames that
// UnityEngine.FrameDriver runs (see StubTweening.TweenEngine), then call their setOnComplete callbacks.
using System;
using System.Collections;
using System.Linq;
using StubTweening;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine,
    easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce,
    easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic,
    easeInOutElastic, easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve
}

/// <summary>One running tween; its setters return it so calls can be chained.</summary>
public class LTDescr
{
    internal readonly TweenRun m_Run;
    internal LTDescr(TweenRun run) { m_Run = run; }

    public int id { get { return m_Run.Id; } }

    public LTDescr setEase(LeanTweenType easeType)
    {
        if (easeType == LeanTweenType.pingPong) return setLoopPingPong();
        m_Run.Ease = TweenEngine.EaseByName(easeType.ToString());
        return this;
    }
    public LTDescr setEaseInOutQuad() { return setEase(LeanTweenType.easeInOutQuad); }
    public LTDescr setDelay(float delay) { m_Run.Delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { m_Run.OnComplete = onComplete; return this; }
    /// <summary>Called each frame with the tween's value (for value tweens the eased number, else the eased 0..1 progress).</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { m_OnUpdate = onUpdate; return this; }
    /// <summary>Plays forwards and back for ever (loops &lt;= 0) or the given number of times.</summary>
    public LTDescr setLoopPingPong(int loops = -1) { m_Run.PingPong = true; m_Run.Loops = loops <= 0 ? -1 : loops * 2; return this; }

    /// <summary>For a coroutine: waits until the tween has ended (or was cancelled).</summary>
    public IEnumerator Wait()
    {
        while (!m_Run.Finished && !m_Run.Killed) yield return null;
    }

    internal float m_Value;
    internal Action<float> m_OnUpdate;
}

public static class LeanTween
{
    const string Owner = "LeanTween";

    static LTDescr Run(GameObject target, float time, Action begin, Func<LTDescr, Action<float>> apply)
    {
        var run = new TweenRun { Owner = Owner, Target = target, Duration = time, Begin = begin };
        var descr = new LTDescr(run);
        Action<float> step = apply(descr);
        run.Apply = t => { step(t); descr.m_OnUpdate?.Invoke(descr.m_Value); };
        TweenEngine.Add(run);
        return descr;
    }

    static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> to)
    {
        Vector3 from = Vector3.zero, end = Vector3.zero;
        return Run(go, time, () => { from = get(); end = to(from); },
            d => t => { set(Vector3.LerpUnclamped(from, end, t)); d.m_Value = t; });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.position, v => tr.position = v, _ => to);
    }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, _ => to);
    }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, f => new Vector3(to, f.y, f.z));
    }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, f => new Vector3(f.x, to, f.z));
    }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localScale, v => tr.localScale = v, _ => to);
    }

    /// <summary>Eases a number from `from` to `to`; read it with setOnUpdate.</summary>
    public static LTDescr value(float from, float to, float time) { return value((GameObject)null, from, to, time); }
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Run(gameObject, time, null, d => t => d.m_Value = Mathf.LerpUnclamped(from, to, t));
    }
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Run(null, 0f, null, d => t => { }).setDelay(delayTime).setOnComplete(callback);
    }

    public static void pause(int uniqueId) { TweenRun r = TweenEngine.Find(uniqueId); if (r != null) r.Paused = true; }
    public static void resume(int uniqueId) { TweenRun r = TweenEngine.Find(uniqueId); if (r != null) r.Paused = false; }
    public static void cancel(int uniqueId) { TweenEngine.Kill(TweenEngine.Find(uniqueId), false); }
    public static void cancel(GameObject gameObject) { foreach (TweenRun r in TweenEngine.All.Where(r => r.Owner == Owner && ReferenceEquals(r.Target, gameObject))) TweenEngine.Kill(r, false); }

    /// <summary>Drops every LeanTween tween without calling back (a fresh start, for tests).</summary>
    public static void reset() { cancelAll(false); }

    /// <summary>Stops every LeanTween tween; with callComplete, each is taken to its end and calls back.</summary>
    public static void cancelAll(bool callComplete = false)
    {
        foreach (TweenRun r in TweenEngine.All.Where(r => r.Owner == Owner)) TweenEngine.Kill(r, callComplete);
    }
}

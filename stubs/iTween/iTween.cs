// Stand-in for iTween: MoveBy/ScaleTo take the usual Hashtable of arguments ("x", "y", "z",
// "position", "scale", "amount", "time", "delay", "easetype", "looptype", "islocal", "name", "oncomplete",
// "oncompletetarget", "oncompleteparams"); PunchScale and ShakePosition swing the object by "amount" about where it
// starts and bring it back; ValueTo runs "from" to "to", handing each value to its "onupdate" (an Action<object>).
// Each tween eases to its end on the frames that UnityEngine.FrameDriver runs, then sends its oncomplete message.
// OPTIMIZED is the game's own switch.
using System;
using System.Collections;
using System.Linq;
using StubTweening;
using UnityEngine;

public class iTween : MonoBehaviour
{
    const string Owner = "iTween";

    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
        easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
        easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
        easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public enum LoopType { none, loop, pingPong }

    /// <summary>The game's switch for its lighter update path (set from MergeDragonsAppConfig at boot).</summary>
    public static bool OPTIMIZED;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveBy(GameObject target, Hashtable args) { Vector(target, args, false, true); }
    public static void ScaleTo(GameObject target, Hashtable args) { Vector(target, args, true, false); }
    public static void PunchScale(GameObject target, Hashtable args) { Swing(target, args, true, t => Vector3.one * Mathf.Sin(t * Mathf.PI)); }
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Swing(target, args, false, t => t >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (1f - t));
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        float from = Number(args, "from", 0f), to = Number(args, "to", 0f);
        var onUpdate = (Action<object>)args["onupdate"];
        TweenEngine.Add(new TweenRun
        {
            Owner = Owner, Target = target, Name = args["name"] as string, Duration = Number(args, "time", 1f), Delay = Number(args, "delay", 0f),
            Ease = TweenEngine.EaseByName(args.ContainsKey("easetype") ? args["easetype"].ToString() : EaseType.easeOutExpo.ToString()),
            Apply = t => onUpdate(Mathf.LerpUnclamped(from, to, t)), OnComplete = () => SendCallback(target, args, "oncomplete"),
        });
    }

    /// <summary>Stops every iTween tween on the GameObject where it is.</summary>
    public static void Stop(GameObject target)
    {
        foreach (TweenRun r in TweenEngine.All.Where(r => r.Owner == Owner && ReferenceEquals(r.Target, target))) TweenEngine.Kill(r, false);
    }
    public static void Stop() { foreach (TweenRun r in TweenEngine.All.Where(r => r.Owner == Owner)) TweenEngine.Kill(r, false); }
    public static int Count(GameObject target) { return TweenEngine.All.Count(r => r.Owner == Owner && ReferenceEquals(r.Target, target)); }

    static void Vector(GameObject target, Hashtable args, bool scale, bool by)
    {
        Transform tr = target.transform;
        bool local = scale || (args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]));
        Func<Vector3> get = scale ? (Func<Vector3>)(() => tr.localScale) : local ? (Func<Vector3>)(() => tr.localPosition) : () => tr.position;
        Action<Vector3> set = scale ? (Action<Vector3>)(v => tr.localScale = v) : local ? (Action<Vector3>)(v => tr.localPosition = v) : v => tr.position = v;
        Vector3 from = Vector3.zero, end = Vector3.zero;
        var run = new TweenRun
        {
            Owner = Owner, Target = target, Name = args["name"] as string,
            Duration = Number(args, "time", 1f), Delay = Number(args, "delay", 0f),
            Ease = TweenEngine.EaseByName(args.ContainsKey("easetype") ? args["easetype"].ToString() : EaseType.easeOutExpo.ToString()),
            Begin = () =>
            {
                from = get();
                object whole = args[scale ? "scale" : by ? "amount" : "position"];
                Vector3 v = whole is Vector3 ? (Vector3)whole : whole is Transform ? (scale ? ((Transform)whole).localScale : ((Transform)whole).position) : by ? Vector3.zero : from;
                if (args.ContainsKey("x")) v.x = Number(args, "x", 0f);
                if (args.ContainsKey("y")) v.y = Number(args, "y", 0f);
                if (args.ContainsKey("z")) v.z = Number(args, "z", 0f);
                end = by ? from + v : v;
            },
            Apply = t => set(Vector3.LerpUnclamped(from, end, t)),
        };
        LoopType loop = args.ContainsKey("looptype") ? (LoopType)Enum.Parse(typeof(LoopType), args["looptype"].ToString(), true) : LoopType.none;
        if (loop != LoopType.none) { run.Loops = -1; run.PingPong = loop == LoopType.pingPong; }
        run.OnComplete = () => SendCallback(target, args, "oncomplete");
        TweenEngine.Add(run);
    }

    static void Swing(GameObject target, Hashtable args, bool scale, Func<float, Vector3> wave)
    {
        Transform tr = target.transform;
        bool local = scale || (args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]));
        Func<Vector3> get = scale ? (Func<Vector3>)(() => tr.localScale) : local ? (Func<Vector3>)(() => tr.localPosition) : () => tr.position;
        Action<Vector3> set = scale ? (Action<Vector3>)(v => tr.localScale = v) : local ? (Action<Vector3>)(v => tr.localPosition = v) : v => tr.position = v;
        Vector3 from = Vector3.zero, amount = (Vector3)args["amount"];
        TweenEngine.Add(new TweenRun
        {
            Owner = Owner, Target = target, Name = args["name"] as string, Duration = Number(args, "time", 1f), Delay = Number(args, "delay", 0f),
            Begin = () => from = get(), Apply = t => set(from + Vector3.Scale(amount, wave(t))), OnComplete = () => SendCallback(target, args, "oncomplete"),
        });
    }

    static float Number(Hashtable args, string key, float fallback) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback; }

    static void SendCallback(GameObject target, Hashtable args, string key)
    {
        object callback = args[key];
        if (callback == null) return;
        if (callback is Action) { ((Action)callback)(); return; }
        GameObject receiver = args[key + "target"] as GameObject ?? target;
        if (receiver == null) return;
        if (args.ContainsKey(key + "params")) receiver.SendMessage(callback.ToString(), args[key + "params"]);
        else receiver.SendMessage(callback.ToString());
    }
}

// Stand-in for DOTween (DG.Tweening). The game's files import the namespace but call nothing of it yet;
// these few members work: a tween eases to its end on the frames that UnityEngine.FrameDriver runs
// (see StubTweening.TweenEngine) and then calls OnComplete.
using System;
using System.Linq;
using StubTweening;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart,
        OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tweener
    {
        internal readonly TweenRun m_Run;
        internal Tweener(TweenRun run) { m_Run = run; }

        public bool IsActive() { return !m_Run.Killed && !m_Run.Finished; }
        public Tweener SetEase(Ease ease) { m_Run.Ease = TweenEngine.EaseByName(ease == Ease.Unset ? "OutQuad" : ease.ToString()); return this; }
        public Tweener SetDelay(float delay) { m_Run.Delay = delay; return this; }
        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart) { m_Run.Loops = loops < 0 ? -1 : Math.Max(1, loops); m_Run.PingPong = loopType == LoopType.Yoyo; return this; }
        public Tweener OnComplete(TweenCallback action) { m_Run.OnComplete = action == null ? (Action)null : () => action(); return this; }
        public void Kill(bool complete = false) { TweenEngine.Kill(m_Run, complete); }
        public void Complete() { TweenEngine.Kill(m_Run, true); }
    }

    public static class DOTween
    {
        internal const string Owner = "DOTween";

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Start(null, duration, () => from = getter(), t => setter(Mathf.LerpUnclamped(from, endValue, t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Start(null, duration, () => from = getter(), t => setter(Vector3.LerpUnclamped(from, endValue, t)));
        }

        /// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            TweenRun[] runs = TweenEngine.All.Where(r => r.Owner == Owner && ReferenceEquals(r.Target, targetOrId)).ToArray();
            foreach (TweenRun r in runs) TweenEngine.Kill(r, complete);
            return runs.Length;
        }

        public static int KillAll(bool complete = false)
        {
            TweenRun[] runs = TweenEngine.All.Where(r => r.Owner == Owner).ToArray();
            foreach (TweenRun r in runs) TweenEngine.Kill(r, complete);
            return runs.Length;
        }

        internal static Tweener Start(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            var run = new TweenRun { Owner = Owner, Target = target, Duration = duration, Begin = begin, Apply = apply, Ease = TweenEngine.EaseByName("OutQuad") };
            TweenEngine.Add(run);
            return new Tweener(run);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(target, duration, () => from = target.position, t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(target, duration, () => from = target.localPosition, t => target.localPosition = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(target, duration, () => from = target.localScale, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }

        /// <summary>Kills this target's tweens.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

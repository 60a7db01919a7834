// Stand-in for the DOTween tweening library (DG.Tweening): tweens, delayed calls and sequences that
// run on the engine's simulated frames (Host.Updating), with only the members the scripts call.
// A tween starts from its target's value on its first frame and ends exactly at the end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { InBack, InCirc, OutBack, OutBounce, OutCirc }

    public enum LoopType { Yoyo }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class DOVirtual
    {
        /// <summary>There is no time scale in the engine, so every call runs on unscaled time.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
        }
    }

    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        static readonly List<Tween> playing = new List<Tween>();

        internal readonly Object target;
        readonly int born = Host.Frames;
        internal float delay, duration;
        internal int loops = 1;
        internal bool active = true, relative;
        internal Ease? ease;
        internal TweenCallback onComplete;

        static Tween()
        {
            Host.Updating += Update;
            Host.Resetting += playing.Clear;
        }

        internal Tween(Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            playing.Add(this);
        }

        /// <summary>Every tween made before this frame moves to its time since it was made.</summary>
        static void Update()
        {
            foreach (var t in playing.ToArray())
                if (t.born < Host.Frames) Host.Guard(() => t.Run((Host.Frames - t.born) * Host.FrameTime));
            playing.RemoveAll(t => !t.active);
        }

        internal static int KillTarget(Object target)
        {
            var found = playing.FindAll(t => t.active && ReferenceEquals(t.target, target));
            found.ForEach(t => t.active = false);
            return found.Count;
        }

        internal static void Nest(Tween t) { playing.Remove(t); }

        /// <summary>Plays the tween to `time` seconds after it was made; false once it is over.</summary>
        internal bool Run(float time)
        {
            if (!active) return false;
            if (!ReferenceEquals(target, null) && target == null) return active = false;
            if (Goto(time) || !active) return active;
            active = false;
            if (onComplete != null) Host.Guard(() => onComplete());
            return false;
        }

        internal abstract bool Goto(float time);
    }

    public sealed class Tweener : Tween
    {
        internal Func<Action<float>> startup;
        Action<float> apply;

        internal Tweener(Object target, float duration) : base(target, duration) { }

        /// <summary>A tween of a value read on the first frame; apply(1) sets the end value exactly.</summary>
        internal static Tweener To<T>(Object target, float duration, Func<T> get, Action<T> set, T end,
            Func<T, T, float, T> lerp, Func<T, T, T> add = null)
        {
            var tw = new Tweener(target, duration);
            tw.startup = () =>
            {
                // SetRelative takes effect only where an add function is passed, which here means
                // just the Vector3 shortcuts. DOScaleX, DOScaleY, DOFade, DOColor and DOFillAmount
                // ignore it, whereas DOTween applies relative values to them too.
                T a = get(), b = tw.relative && add != null ? add(a, end) : end;
                return t => set(t == 1 ? b : lerp(a, b, t));
            };
            return tw;
        }

        internal override bool Goto(float time)
        {
            if (time + Eps < delay) return true;
            if (apply == null) apply = startup();
            float p = time - delay;
            if (p + Eps >= duration * loops)
            {
                apply(loops % 2 == 0 ? 0 : 1);
                return false;
            }
            int loop = (int)(p / duration);
            float f = p / duration - loop;
            apply(Evaluate(loop % 2 == 1 ? 1 - f : f));
            return true;
        }

        float Evaluate(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: t -= 1; return (float)Math.Sqrt(1 - t * t);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                // A tween with no ease set moves linearly here, while DOTween's default ease is
                // OutQuad.
                default: return t;
            }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Step
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool done;
        }

        readonly List<Step> steps = new List<Step>();

        internal Sequence() : base(null, 0) { }

        internal Sequence Add(Tween tween, TweenCallback callback)
        {
            steps.Add(new Step { at = duration, tween = tween, callback = callback });
            if (tween == null) return this;
            Nest(tween);
            duration += tween.delay + tween.duration * tween.loops;
            return this;
        }

        internal override bool Goto(float time)
        {
            // Loops set on a sequence are ignored here, so it plays once, while DOTween repeats
            // sequences as it does tweens.
            float p = time - delay;
            foreach (var s in steps)
            {
                if (p + Eps < s.at) return true;
                if (s.done) continue;
                if (s.callback != null) { s.done = true; Host.Guard(() => s.callback()); }
                else s.done = !s.tween.Run(p - s.at);
                if (!active) return false;
            }
            return p + Eps < duration || !steps.TrueForAll(s => s.done);
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target) { return Tween.KillTarget(target); }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.localScale.x,
                x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, Mathf.Lerp);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.localScale.y,
                y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, Mathf.Lerp);
        }

        /// <summary>Shakes the scale by up to `punch`, `vibrato` times, fading out; ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            var tw = new Tweener(target, duration);
            tw.startup = () =>
            {
                var start = target.localScale;
                return t =>
                {
                    float s = (1 - t) * (float)Math.Sin(t * vibrato * Math.PI);
                    target.localScale = t == 1 ? start : start + punch * (s < 0 ? s * elasticity : s);
                };
            };
            return tw;
        }

        static Tweener To(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue)
        {
            return Tweener.To(target, duration, get, set, endValue, Vector3.Lerp, (a, b) => a + b);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.color, c => target.color = c, endValue, Color.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, Mathf.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.alpha, a => target.alpha = a, endValue, Mathf.Lerp);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.fillAmount, f => target.fillAmount = f, endValue, Mathf.Lerp);
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) { return t.active; }

        public static void Kill(this Tween t) { t.active = false; }

        public static YieldInstruction WaitForCompletion(this Tween t) { return new Completion(t); }

        sealed class Completion : YieldInstruction
        {
            readonly Tween tween;
            internal Completion(Tween tween) { this.tween = tween; }
            internal override bool IsWaiting() { return tween.active; }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { return s.Add(t, null); }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Add(null, callback); }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // The loop type is ignored, and every second loop runs backward as with Yoyo. A count
            // of -1, which DOTween plays forever, here jumps to the end value on its first frame
            // because duration times loops is negative.
            t.loops = loops;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }
    }
}

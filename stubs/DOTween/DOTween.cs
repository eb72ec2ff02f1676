// Stand-in for DOTween (DG.Tweening, outside code): tweens run on the stepped frame loop (scaled time,
// or unscaled with SetUpdate(true)), start after their delay, ease and complete; a sequence plays the
// tweens inserted in it. A tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutBack }

    public abstract class Tween
    {
        internal float delay, duration, elapsed;
        internal bool unscaled, started, complete, killed, nested;
        internal Ease ease = Ease.OutQuad;

        internal bool IsActive { get { return !complete && !killed; } }

        /// <summary>Moves the tween on by dt seconds; true while it still runs.</summary>
        internal virtual bool Advance(float dt)
        {
            if (!IsActive)
                return false;
            if (!Alive())
            {
                killed = true;
                return false;
            }
            elapsed += dt;
            if (elapsed < delay)
                return true;
            if (!started)
            {
                started = true;
                Begin();
            }
            float t = duration <= 0f ? 1f : Mathf.Min(1f, (elapsed - delay) / duration);
            Apply(Evaluate(t));
            complete = t >= 1f;
            return !complete;
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return -t * (t - 2f);
            }
        }

        internal virtual bool Alive() { return true; }

        internal virtual void Begin() { }

        internal virtual void Apply(float eased) { }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 end;
        readonly UnityEngine.Object target;
        Vector3 start;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
        }

        internal override bool Alive() { return target != null; }

        internal override void Begin() { start = getter(); }

        internal override void Apply(float eased) { setter(start + (end - start) * eased); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> inserted = new List<KeyValuePair<float, Tween>>();

        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            inserted.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Mathf.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        /// <summary>
        /// A sequence's own ease is never applied here: the nested tweens get the sequence's
        /// elapsed time directly, whereas DOTween eases the whole sequence timeline when SetEase is
        /// called on a Sequence.
        /// </summary>
        internal override bool Advance(float dt)
        {
            if (!IsActive)
                return false;
            elapsed += dt;
            if (elapsed < delay)
                return true;
            float local = elapsed - delay;
            foreach (KeyValuePair<float, Tween> entry in inserted)
                if (local - entry.Key > entry.Value.elapsed)
                    entry.Value.Advance(local - entry.Key - entry.Value.elapsed);
            complete = local >= duration;
            return !complete;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Engine.EndOfFrame += Update;
            Engine.OnReset += running.Clear;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            running.Add(t);
            return t;
        }

        /// <summary>
        /// Tweens move here at the end of each frame, after LateUpdate and the frame's pending
        /// destroys, whereas DOTween's default update runs them during Update, so a script reading
        /// a tweened value in LateUpdate sees last frame's value in this stub.
        /// </summary>
        static void Update()
        {
            foreach (Tween t in running.ToArray())
                if (t.nested || !t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                    running.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>true: the tween runs on unscaled time (independent of Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play from creation; Play only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForTween(t); }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;
            public WaitForTween(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return tween.IsActive; } }
        }
    }
}

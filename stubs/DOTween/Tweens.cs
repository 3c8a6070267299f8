// Stand-in for DOTween (DG.Tweening): the tween engine (tweens, sequences, eases), advanced by the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>The eases the project names (OutQuad is the default of every tweener).</summary>
    public enum Ease { Linear, InSine, OutQuad, InCubic, InExpo, OutExpo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal bool started, done, killed, nested, ignoreTimeScale;

        internal bool Alive => !done && !killed && !nested;

        /// <summary>Moves to <paramref name="time"/> (delay included); true once finished or its target is gone.</summary>
        internal bool Goto(float time)
        {
            if (done || killed) return true;
            if (target is UnityEngine.Object o && o == null) return killed = true;
            if (time < delay) return false;
            if (!started) { started = true; Startup(); }
            var p = duration <= 0 ? 1f : Math.Min(1f, (time - delay) / duration);
            Apply(Evaluate(p));
            if (p < 1) return false;
            done = true;
            onComplete?.Invoke();
            return true;
        }

        internal virtual void Startup() { }
        internal abstract void Apply(float k);

        private float Evaluate(float t)
        {
            if (curve != null)
            {
                var keys = curve.keys;
                if (keys.Length == 0) return t;
                float a = keys[0].time, b = keys[keys.Length - 1].time;
                return curve.Evaluate(a + (b - a) * t);
            }
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.InExpo: return t <= 0 ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value: reads its start value when it starts, then sets the eased value.</summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _startup;
        private Action<float> _set;

        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            _startup = startup;
        }

        internal override void Startup() => _set = _startup?.Invoke();
        internal override void Apply(float k) => _set?.Invoke(k);
    }

    /// <summary>Tweens placed on a timeline; the sequence drives them (they do not run on their own).</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() => ease = Ease.Linear;

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            _items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        internal override void Apply(float k)
        {
            foreach (var item in _items) item.Value.Goto(k * duration - item.Key);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.curve = curve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Tweens play on creation; kept for the callers.</summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Host.PostUpdate(0, Step);
            Host.OnReset(Tweens.Clear);
        }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>True while a tween on that target (not one inside a sequence) runs or waits for its delay.</summary>
        public static bool IsTweening(object target)
        {
            foreach (var t in Tweens)
                if (t.Alive && t.target != null && t.target == target) return true;
            return false;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Tweens.Add(t);
            return t;
        }

        internal static int Kill(object target)
        {
            var n = 0;
            foreach (var t in Tweens)
                if (t.Alive && t.target == target) { t.killed = true; n++; }
            return n;
        }

        /// <summary>Advances the tweens made before this step; tweens made during it start with the next.</summary>
        private static void Step()
        {
            if (Tweens.Count == 0) return;
            Exception error = null;
            foreach (var t in Tweens.ToArray())
            {
                if (!t.Alive) continue;
                t.elapsed += t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Goto(t.elapsed);
                }
                catch (Exception e)
                {
                    // A failing callback does not stop the other tweens; the host reports it.
                    t.killed = true;
                    error = error ?? e;
                }
            }
            Tweens.RemoveAll(t => !t.Alive);
            if (error != null) throw error;
        }
    }
}

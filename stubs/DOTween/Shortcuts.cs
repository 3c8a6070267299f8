// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine objects and DOVirtual.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.position;
                return k => target.position = a + (endValue - a) * k;
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.localPosition;
                return k => target.localPosition = a + (endValue - a) * k;
            });

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.color;
                return k => target.color = a + (endValue - a) * k;
            });

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.color;
                return k => target.color = a + (endValue - a) * k;
            });

        /// <summary>Tweens the alpha only.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.color.a;
                return k =>
                {
                    var c = target.color;
                    c.a = a + (endValue - a) * k;
                    target.color = c;
                };
            });

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Make(target, duration, () =>
            {
                var a = target.volume;
                return k => target.volume = a + (endValue - a) * k;
            });

        /// <summary>Kills the tweens on this target (without completing them); gives how many.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        internal static Tweener Make(object target, float duration, System.Func<System.Action<float>> startup) =>
            DOTween.Add(new Tweener(target, duration, startup));
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            ShortcutExtensions.Make(null, duration, () => k => onVirtualUpdate(from + (to - from) * k));

        /// <summary>Calls back after the delay; by default in unscaled time.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = ShortcutExtensions.Make(null, delay, null).OnComplete(callback);
            t.ignoreTimeScale = ignoreTimeScale;
            return t;
        }
    }
}

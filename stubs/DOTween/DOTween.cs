// Stand-in for the DOTween plug-in (DG.Tweening): each tween moves its value from where it starts to
// the end over the duration on scaled time, then calls OnComplete; a tween whose target is destroyed
// stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three of DOTween's many ease types exist here; Eased curves OutQuad and OutBounce and
    /// passes Linear's fraction straight through.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutBounce }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;

        internal static T Start<T>(T tween) where T : Tween
        {
            running.Add(tween);
            return tween;
        }

        internal static void TickAll()
        {
            foreach (var t in running.ToList())
            {
                if (!t.target) { running.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                var k = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                t.apply(Eased(t.ease, k));
                if (k < 1) continue;
                running.Remove(t);
                if (t.onComplete != null) Engine.Guard(() => t.onComplete());
            }
        }

        static float Eased(Ease ease, float k)
        {
            if (ease == Ease.OutQuad) return k * (2 - k);
            if (ease != Ease.OutBounce) return k;
            if (k < 1 / 2.75f) return 7.5625f * k * k;
            if (k < 2 / 2.75f) return 7.5625f * (k -= 1.5f / 2.75f) * k + 0.75f;
            if (k < 2.5f / 2.75f) return 7.5625f * (k -= 2.25f / 2.75f) * k + 0.9375f;
            return 7.5625f * (k -= 2.625f / 2.75f) * k + 0.984375f;
        }
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, float duration, Action<float> apply) =>
            Tween.Start(new Tweener { target = target, duration = duration, apply = apply });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.position;
            return To(t, duration, k => t.position = from + (endValue - from) * k);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.localScale;
            return To(t, duration, k => t.localScale = from + (endValue - from) * k);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
        {
            var from = t.rotation;
            return To(t, duration, k => t.rotation = Quaternion.Lerp(from, endValue, k));
        }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            var from = r.color;
            return To(r, duration, k => r.color = Color.Lerp(from, endValue, k));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}

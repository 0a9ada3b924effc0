// Stand-in for the DOTween tweening library: settings chained on tweens, DOTween/DOVirtual, and
// the shortcut tweens on transforms, images, texts, materials and cameras.
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// DOTween's DelayedCall takes an ignoreTimeScale flag that is true by default, so the call
        /// runs on unscaled time. This stub has no such flag: the delay is counted from the
        /// runner's scaled Time.deltaTime, so a time scale of 0 holds the callback back.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            var tween = new Tweener(null, 0f, tw => null);
            tween.Delay = Math.Max(0f, delay);
            tween.Completed = callback;
            return tween;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, tw => e => onVirtualUpdate(from * (1 - e) + to * e));
        }

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            return from + (to - from) * EaseMath.Evaluate(easeType, lifetimePercentage);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.EaseType = ease;
            tween.Overshoot = float.NaN;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease, float overshoot) where T : Tween
        {
            tween.EaseType = ease;
            tween.Overshoot = overshoot;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.Delay = Math.Max(0f, delay);
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.Loops = loops < 0 ? -1 : Math.Max(1, loops);
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.Completed = action;
            return tween;
        }

        // The given value becomes the start and the target's present value the end; the target
        // jumps to the start at once.
        public static Tweener From(this Tweener tween)
        {
            tween.IsFrom = true;
            tween.BeginNow();
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float e)
        {
            return a * (1 - e) + b * e;
        }

        private static float Lerp(float a, float b, float e)
        {
            return a * (1 - e) + b * e;
        }

        private static Color Lerp(Color a, Color b, float e)
        {
            return new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));
        }

        private static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.position, v => target.position = v, endValue, Lerp);
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return Tweener.By(target, duration, () => d => target.position = target.position + byValue * d);
        }

        // Images and TMP texts alike.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.color.a,
                a => target.color = WithAlpha(target.color, a), endValue, Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.color, c => target.color = c, endValue, Lerp);
        }

        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration)
        {
            return Tweener.By(target, duration, () =>
            {
                Color start = target.color;
                return d =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r + (endValue.r - start.r) * d, c.g + (endValue.g - start.g) * d,
                        c.b + (endValue.b - start.b) * d, c.a + (endValue.a - start.a) * d);
                };
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweener.To(target, duration, () => target.fillAmount, v => target.fillAmount = v,
                Mathf.Clamp01(endValue), Lerp);
        }

        /// <summary>
        /// DOTween logs a warning and returns null when the material lacks the property. This stub
        /// has no such check and builds the tween anyway, reading and writing the property through
        /// GetColor and SetColor.
        /// </summary>
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return Tweener.To(target, duration, () => target.GetColor(property),
                c => target.SetColor(property, c), endValue, Lerp);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f,
            int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            Transform tr = target.transform;
            return Shake(target, duration, strength, vibrato, randomness, false, () =>
            {
                Vector3 start = tr.position;
                return offset =>
                {
                    if (snapping)
                    {
                        offset = new Vector3((float)Math.Round(offset.x), (float)Math.Round(offset.y), (float)Math.Round(offset.z));
                    }

                    tr.position = start + offset;
                };
            });
        }

        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90f,
            int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            return Shake(target, duration, strength, vibrato, randomness, true, () =>
            {
                Quaternion start = tr.rotation;
                return offset => tr.rotation = offset.x == 0f && offset.y == 0f && offset.z == 0f
                    ? start
                    : start * Quaternion.Euler(offset.x, offset.y, offset.z);
            }, fadeOut);
        }

        // Random offsets, one per shake (vibrato a second), each turned about half a turn, give or
        // take `randomness` degrees, from the last; they shrink (when fading) and the last is zero,
        // so the end writes the start back exactly. Between two offsets the value is interpolated.
        private static Tweener Shake(UnityEngine.Object target, float duration, float strength, int vibrato,
            float randomness, bool threeD, Func<Action<Vector3>> begin, bool fadeOut = true)
        {
            var tween = new Tweener(target, duration, tw =>
            {
                Action<Vector3> write = begin();
                int count = Math.Max(2, Mathf.RoundToInt(Math.Max(1, vibrato) * duration));
                var points = new Vector3[count];
                float angle = Random.Range(0f, 360f);
                for (int i = 0; i < count - 1; i++)
                {
                    float size = fadeOut ? strength * (count - i) / count : strength;
                    angle += Random.Range(-randomness, randomness) + (i > 0 ? 180f : 0f);
                    double rad = angle * Math.PI / 180;
                    float z = threeD ? Random.Range(-1f, 1f) : 0f;
                    points[i] = new Vector3((float)Math.Cos(rad), (float)Math.Sin(rad), z) * size;
                }

                return e =>
                {
                    if (e >= 1f)
                    {
                        write(Vector3.zero);
                        return;
                    }

                    float at = Mathf.Clamp01(e) * count;
                    int k = Math.Min(count - 1, (int)at);
                    write(Lerp(k == 0 ? Vector3.zero : points[k - 1], points[k], at - k));
                };
            });
            tween.EaseType = Ease.Linear;
            return tween;
        }

        /// <summary>
        /// DOTween's DOKill also takes a complete flag that sends the killed tweens to their end.
        /// This stub has no such flag and never completes what it kills. It counts only top-level
        /// tweens whose target is this very component.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return TweenManager.KillByTarget(target);
        }
    }
}

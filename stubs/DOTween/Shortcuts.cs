// Stand-in for DOTween's shortcut extensions (DOTween, DG.Tweening: ShortcutExtensions and its UI/Sprite
// modules): tweens of the values src/ animates on Transform, RectTransform, CanvasGroup, Graphic, SpriteRenderer,
// Material, Slider and ScrollRect, with the component as target, and DOKill. Snapping (never asked for) is not done.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> value)
        {
            return new TweenerCore<T, T, NoOptions>(getter, setter, end, duration, value) { target = target };
        }

        static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);
        }

        static Tweener Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);
        }

        static Tweener Vec2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 end, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);
        }

        // Punch: out towards the punch vector and back, vibrato times, swinging back elasticity (0..1) as far; ends at the start.
        static float Punch(float t, int vibrato, float elasticity)
        {
            if (t >= 1f) return 0f;
            float s = MathF.Sin(t * MathF.PI * 2f * Math.Max(vibrato, 1));
            return (1f - t) * (s < 0 ? s * Math.Clamp(elasticity, 0f, 1f) : s);
        }

        // Shake: oscillation on each axis, vibrato shakes a second, fading out if asked; ends at the start.
        static Vector3 Shake(float t, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            if (t >= 1f) return Vector3.zero;
            float w = MathF.PI * Math.Max(1f, MathF.Round(vibrato * duration)) * t, k = fadeOut ? 1f - t : 1f;
            return new Vector3(strength.x * MathF.Sin(w) * k, strength.y * MathF.Sin(w * 2f) * k, strength.z * MathF.Sin(w * 3f) * k);
        }

        // Kills the tweens whose target is the component, completing them first if asked.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec3(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        // Jumps numJumps times (jumpPower high) on the way to the end position, landing on it at the end.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Make(target, () => target.position, x => target.position = x, endValue, duration, (a, b, t) =>
            {
                float f = t * Math.Max(numJumps, 1) % 1f;
                return a + (b - a) * t + Vector3.up * (jumpPower * 4f * f * (1f - f));
            });
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Make(target, () => target.localPosition, x => target.localPosition = x, punch, duration,
                (a, p, t) => a + p * Punch(t, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Make(target, () => target.localScale, x => target.localScale = x, punch, duration,
                (a, p, t) => a + p * Punch(t, vibrato, elasticity));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Make(target, () => target.position, x => target.position = x, strength, duration,
                (a, s, t) => a + Shake(t, duration, s, vibrato, fadeOut));
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, x => target.anchoredPosition = x, punch, duration,
                (a, p, t) => a + p * Punch(t, vibrato, elasticity));
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Make(target, () => target.anchoredPosition, x => target.anchoredPosition = x, strength, duration,
                (a, s, t) => a + (Vector2)Shake(t, duration, s, vibrato, fadeOut));
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakeAnchorPos(duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        // Alpha and colour

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            var t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            t.target = target;
            return t;
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        // UI values

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.value, x => target.value = x, endValue, duration);
        }

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => target.normalizedPosition, x => target.normalizedPosition = x, endValue, duration);
        }
    }
}

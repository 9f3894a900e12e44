// Stand-in for DOTween's static DOTween and DOVirtual classes and its value tweener TweenerCore (DOTween,
// DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options): keeps the live tweens and advances them in
// the player loop (EngineLoop.OnUpdate) by Time.deltaTime, or Time.unscaledDeltaTime for independent ones.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.OnUpdate += Update;
            EngineLoop.OnReset += () => { foreach (var t in s_tweens) t.active = false; s_tweens.Clear(); };
        }

        internal static void Add(Tween t) { s_tweens.Add(t); }

        static void Update()
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.TargetGone) { t.DoKill(); continue; }
                // as DOTween's safe mode: a failing callback is logged and its tween dropped, the others go on
                try { t.Tick(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.DoKill(); }
            }
            s_tweens.RemoveAll(t => !t.active);
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, NoOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        // Kills the tweens whose target is the given object (nested ones stay with their sequence).
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_tweens.ToArray())
            {
                // Only a tween's target is compared with targetOrId here, unlike DOTween, which
                // also kills tweens whose id matches it.
                if (!t.active || t.parent != null || !Equals(t.target, targetOrId)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay);
            s.onStepComplete = callback;
            s.unscaled = ignoreTimeScale;
            return s;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value: its start is read by the getter when it starts, then the setter gets each step's value.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T2, T2, float, T1> value;
        T2 startValue, endValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T2, T2, float, T1> value)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.value = value;
        }

        internal override void Startup() { startValue = (T2)(object)getter(); }

        internal override void Apply(float local, int loop, bool fireCallbacks)
        {
            setter(value(startValue, endValue, EasedProgress(local, loop)));
        }

        // New start and end values (and duration), back to the start of the timeline.
        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            if (parent != null) return this;
            startValue = (T2)newStartValue;
            endValue = (T2)newEndValue;
            if (newDuration > 0) duration = newDuration;
            started = true;
            isComplete = false;
            fullPos = 0f;
            Apply(0f, 0, false);
            return this;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions { }

    internal struct NoOptions { }
}

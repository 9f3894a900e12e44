// Stand-in for DOTween's Tween, Tweener, Sequence, TweenCallback, Ease and LoopType (DOTween, DG.Tweening):
// a tween moves through its delay, then its loops on simulated time; each step sets the eased value and
// runs the callbacks; a sequence runs its nested tweens and callbacks at their places on its own timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum Ease { Linear, InQuad, OutQuad, InCubic, InBack, OutBack, InOutBack, OutElastic, OutBounce, Flash }

    public abstract class Tween
    {
        // Steps of simulated time add up with float error: within this of an end counts as there.
        internal const float Eps = 1e-4f;

        internal float duration, delay, elapsedDelay, fullPos;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, active = true, started, isComplete;
        internal object target;
        internal Sequence parent;
        internal TweenCallback onComplete, onUpdate, onStart, onStepComplete;

        protected Tween() { DOTween.Add(this); }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        // Top-level step: the delay first, then the timeline.
        internal void Tick(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Eps) return;
                dt = Math.Max(elapsedDelay - delay, 0f);
                elapsedDelay = delay;
            }
            Goto(fullPos + dt, true);
        }

        // Moves to a position on the timeline (delay excluded) and runs the callbacks it passes.
        internal void Goto(float pos, bool fireCallbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            bool wasComplete = isComplete;
            float full = FullDuration;
            int oldLoop = LoopOf(fullPos);
            isComplete = pos >= full - Eps;
            if (isComplete) pos = full;
            if (pos < 0) pos = 0;
            fullPos = pos;
            int loop = isComplete ? Math.Max(loops, 1) - 1 : LoopOf(pos);
            float local = isComplete ? duration : pos - loop * duration;
            if (!TargetGone) Apply(local, loop, fireCallbacks);
            if (fireCallbacks && onStepComplete != null)
                for (int i = oldLoop; i < loop + (isComplete ? 1 : 0); i++) onStepComplete();
            onUpdate?.Invoke();
            if (isComplete && !wasComplete && active)
            {
                onComplete?.Invoke();
                if (parent == null) DoKill();
            }
        }

        int LoopOf(float pos) { return duration > 0 ? (int)(pos / duration) : 0; }

        internal abstract void Startup();

        internal abstract void Apply(float local, int loop, bool fireCallbacks);

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            if (this is Sequence s) foreach (var e in s.entries) e.tween?.DoKill();
        }

        // Completes every loop (not infinite ones), running OnComplete (not a sequence's own callbacks), then is killed.
        internal void DoComplete()
        {
            if (loops < 0 || isComplete) return;
            elapsedDelay = delay;
            Goto(FullDuration, false);
        }

        internal float EasedProgress(float local, int loop)
        {
            float t = duration > 0 ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return t >= 1f ? 1f : t <= 0f ? 0f : Evaluate(ease, t);
        }

        internal static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    const float s2 = s * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                    t -= 2f;
                    return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
                case Ease.OutElastic:
                    const float period = 0.3f;
                    float s0 = period / (2f * MathF.PI) * MathF.Asin(1f / s);
                    return s * MathF.Pow(2f, -10f * t) * MathF.Sin((t - s0) * 2f * MathF.PI / period) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                case Ease.Flash:
                    float f = MathF.Sin(1.5f * MathF.PI * t);
                    return f * f;
                default: return t;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f);
    }

    public sealed class Sequence : Tween
    {
        internal struct Entry { public float time; public Tween tween; public TweenCallback callback; }

        internal readonly List<Entry> entries = new List<Entry>();
        float lastInsertTime, seqPos = -1f;
        int seqLoop;

        internal Sequence() { }

        internal override void Startup() { }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Join(Tween t) { return Insert(lastInsertTime, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.parent = this;
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0f;
            if (t.loops < 0) t.loops = 1;
            lastInsertTime = atPosition;
            entries.Add(new Entry { time = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence AppendCallback(TweenCallback callback)
        {
            entries.Add(new Entry { time = duration, callback = callback });
            return this;
        }

        internal override void Apply(float local, int loop, bool fire)
        {
            float to = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local;
            if (loop != seqLoop && loopType == LoopType.Restart)
            {
                Move(seqPos, duration, fire);
                for (int i = entries.Count - 1; i >= 0; i--)
                    if (entries[i].tween != null && entries[i].tween.started) entries[i].tween.Goto(0f, false);
                seqPos = -1f;
            }
            seqLoop = loop;
            Move(seqPos, to, fire);
            seqPos = to;
        }

        // Moves the nested parts from one place of the timeline to another, in order (backwards in reverse).
        void Move(float from, float to, bool fire)
        {
            bool forward = to >= from;
            for (int k = 0; k < entries.Count; k++)
            {
                if (!active) return;
                var e = entries[forward ? k : entries.Count - 1 - k];
                if (e.callback != null)
                {
                    if (fire && forward && e.time > from + Eps && e.time <= to + Eps) e.callback();
                    continue;
                }
                var t = e.tween;
                if (!t.started && to < e.time - Eps) continue;
                float local = Math.Clamp(to - e.time, 0f, t.FullDuration);
                if (!t.started || local != t.fullPos) t.Goto(local, true);
            }
        }
    }
}

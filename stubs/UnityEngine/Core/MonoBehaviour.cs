// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines started, stopped and stepped by the
// player loop; the life-cycle messages (Awake, OnEnable, Start, Update, ...) are found by reflection (Lifecycle.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_started, m_enabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartRoutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineLoop.s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineLoop.s_coroutines.ToArray()) if (c.m_owner == this && c.m_methodName == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.s_coroutines.ToArray()) if (c.m_owner == this) c.Stop();
        }
    }

    public class YieldInstruction { }

    // A running coroutine: a stack of enumerators (nested ones on top) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly string m_methodName;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner; m_methodName = methodName;
            m_stack.Push(routine);
        }

        internal void Stop() { m_done = true; m_stack.Clear(); EngineLoop.s_coroutines.Remove(this); }

        // Ready to resume in the normal (after Update) phase, or in the end-of-frame phase.
        internal bool Ready(bool endOfFrame)
        {
            if (m_done) return false;
            if (m_wait is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= m_resumeFrame;
            if (endOfFrame) return false;
            if (Time.frameCount < m_resumeFrame) return false;
            if (m_wait is WaitForSeconds w) return Time.time >= m_resumeTime - 1e-5f;
            if (m_wait is Coroutine c) return c.m_done;
            if (m_wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Advance()
        {
            while (m_stack.Count > 0 && !m_done)
            {
                var top = m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_done) return;
                if (!moved) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (y is Coroutine co && co.m_done) continue;
                m_wait = y;
                m_resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) m_resumeTime = Time.time + ws.m_seconds;
                if (y is WaitForEndOfFrame) m_resumeFrame = EngineLoop.s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                return;
            }
            if (!m_done) { m_done = true; EngineLoop.s_coroutines.Remove(this); }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_time;
        float m_until = -1f;
        public WaitForSecondsRealtime(float time) { m_time = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + m_time;
                if (Time.realtimeSinceStartup < m_until - 1e-5f) return true;
                m_until = -1f;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }
}

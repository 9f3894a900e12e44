// Stand-in for UnityEngine's Animator (Unity engine): no clips are drawn; it keeps the state asked for by Play
// and the triggers set, so GetCurrentAnimatorStateInfo answers with the last state played. The animation events
// of the clip that plays when it comes on are given by the prefab (m_events) and call their function on the
// object's scripts at their time, on simulated time, as Unity's animation events do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) { return m_name == name; }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] AnimationEvent[] m_events = new AnimationEvent[0];
        string m_state = "";
        readonly HashSet<string> m_triggers = new HashSet<string>();
        float m_playTime = -1f;

        static readonly List<Animator> s_animators = new List<Animator>();
        static Animator()
        {
            EngineLoop.OnUpdate += () => { s_animators.RemoveAll(a => a == null); foreach (var a in s_animators.ToArray()) a.Advance(); };
            EngineLoop.OnReset += () => s_animators.Clear();
        }
        public Animator() { s_animators.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        public void Play(string stateName) { m_state = stateName; }
        public void SetTrigger(string name) { m_triggers.Add(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }

        void Advance()
        {
            if (m_events.Length == 0) return;
            if (gameObject.m_isAsset || !isActiveAndEnabled) { m_playTime = -1f; return; }
            float before = m_playTime;
            m_playTime = Math.Max(m_playTime, 0f) + Time.deltaTime;
            foreach (var e in m_events)
                if (e.time > before && e.time <= m_playTime)
                    foreach (var b in GetComponents<MonoBehaviour>()) Lifecycle.Call(b, e.functionName);
        }
    }
}

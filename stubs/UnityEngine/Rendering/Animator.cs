// Stand-in for UnityEngine's Animator (Unity engine): no clips run; it keeps the state asked for by Play
// and the triggers set, so GetCurrentAnimatorStateInfo answers with the last state played.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) { return m_name == name; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        string m_state = "";
        readonly HashSet<string> m_triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        public void Play(string stateName) { m_state = stateName; }
        public void SetTrigger(string name) { m_triggers.Add(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }
    }
}

// Stand-in for UnityEngine's ParticleSystem (Unity engine): no particles; it keeps whether it plays and
// the main module's start colour.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        Color m_startColor = Color.white;
        bool m_playing;

        public bool isPlaying { get { return m_playing && gameObject.activeInHierarchy; } }
        public MainModule main { get { return new MainModule(this); } }

        public void Play(bool withChildren = true) { SetPlaying(true, withChildren); }
        public void Stop(bool withChildren = true) { SetPlaying(false, withChildren); }

        void SetPlaying(bool on, bool withChildren)
        {
            if (!withChildren) { m_playing = on; return; }
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_playing = on;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            /// <summary>
            /// Here a plain Color; in Unity startColor is a MinMaxGradient, which converts from a
            /// Color.
            /// </summary>
            public Color startColor { get { return m_system.m_startColor; } set { m_system.m_startColor = value; } }
        }
    }
}

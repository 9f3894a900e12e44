// Stand-in for Stem (the Stem audio library for Unity): SoundManager, MusicManager and SoundInstance as src/
// calls them. Nothing is heard: a sound or music asked for is logged, and what is set on them (playing, paused,
// looped, pitch) is kept and read back.
using System.Collections.Generic;
using UnityEngine;

namespace Stem
{
    public class SoundInstance
    {
        public readonly string Name;
        public bool Looped;
        public float Pitch = 1f;
        public bool Playing { get; private set; }

        public SoundInstance(string name) { Name = name; }

        public void Play() { Playing = true; Debug.Log("[Stem] play sound " + Name + (Looped ? " (looped)" : "") + " pitch " + Pitch); }
        public void Stop() { if (Playing) Debug.Log("[Stem] stop sound " + Name); Playing = false; }
    }

    public static class SoundManager
    {
        static readonly List<SoundInstance> s_grabbed = new List<SoundInstance>();
        static SoundManager() { EngineLoop.OnReset += () => s_grabbed.Clear(); }

        public static void Play(string name, float volume = 1f, float pitch = 1f, float delay = 0f)
        {
            Debug.Log("[Stem] play sound " + name + " volume " + volume + " pitch " + pitch + " delay " + delay);
        }

        // Stops every grabbed sound instance (one-shot sounds have already "finished").
        public static void Stop()
        {
            Debug.Log("[Stem] stop all sounds");
            foreach (var s in s_grabbed) s.Stop();
        }

        public static SoundInstance GrabSound(string name)
        {
            var s = new SoundInstance(name);
            s_grabbed.Add(s);
            return s;
        }

        public static void ReleaseSound(SoundInstance instance)
        {
            if (instance == null) return;
            instance.Stop();
            s_grabbed.Remove(instance);
        }
    }

    public static class MusicManager
    {
        // Music name -> playing (true) or paused (false); stopped music is absent.
        static readonly Dictionary<string, bool> s_music = new Dictionary<string, bool>();
        static MusicManager() { EngineLoop.OnReset += () => s_music.Clear(); }

        public static bool IsPlaying(string name) { bool p; return name != null && s_music.TryGetValue(name, out p) && p; }

        public static void Play(string name, float fade = 0f)
        {
            s_music[name] = true;
            Debug.Log("[Stem] play music " + name + " fade " + fade);
        }

        public static void Stop(string name, float fade = 0f)
        {
            s_music.Remove(name);
            Debug.Log("[Stem] stop music " + name + " fade " + fade);
        }

        public static void Pause(string name, float fade = 0f)
        {
            if (s_music.ContainsKey(name)) s_music[name] = false;
            Debug.Log("[Stem] pause music " + name + " fade " + fade);
        }

        // Rewinds the music to its start; whether it plays is unchanged.
        public static void Reset(string name) { Debug.Log("[Stem] reset music " + name); }
    }
}

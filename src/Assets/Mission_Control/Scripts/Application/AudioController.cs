/*
 * Static front end over the Stem sound and music managers that only plays audio when the player's
 * saved sound or music setting allows it. The settings are read and written through the
 * DataController, and every change is saved at once. All the music methods share one static
 * CurrentMusic name: PlayMusic sets it, and the stop, pause and unpause calls act on the track it
 * names.
 */
using UnityEngine;
using Stem;

public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Filled on the first read of Instance by searching the scene, then reused; it stays null
    /// while no AudioController exists.
    /// </summary>
    static AudioController instance;
    /// <summary>
    /// Name of the last track passed to PlayMusic. Stopping or pausing does not clear it, so
    /// UnpauseMusic can start the same track again.
    /// </summary>
    public static string CurrentMusic;
    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<AudioController>();
            }
            return instance;
        }
    }

    static DataController dataController;
    public static DataController DataController
    {
        get
        {
            if (dataController == null)
            {
                dataController = Singleton<ApplicationController>.Instance.GetController<DataController>();
            }
            return dataController;
        }
    }

    public static bool IsMusicEnabled
    {
        get
        {
            return DataController.playerData.settings.musicEnabled;
        }
        set
        {
            DataController.playerData.settings.musicEnabled = value;
            DataController.Save();
        }
    }

    public static bool IsSoundEnabled
    {
        get
        {
            return DataController.playerData.settings.soundEnabled;
        }
        set
        {
            DataController.playerData.settings.soundEnabled = value;
            DataController.Save();
        }
    }

    public static void Play(string sfx)
    {
        // The setting is read on every call, so switching sound off affects the very next effect.
        if (IsSoundEnabled)
        {
            SoundManager.Play(sfx);
        }
    }

    public static void Play(string sfx, float pitch, float delay)
    {
        if (IsSoundEnabled)
        {
            SoundManager.Play(sfx, 1.0f, pitch, delay);
        }
    }

    public static void StopSFX()
    {
        SoundManager.Stop();
    }

    public static void StopAll(float musicFade = 0)
    {
        SoundManager.Stop();

        if (!string.IsNullOrEmpty(CurrentMusic) && MusicManager.IsPlaying(CurrentMusic))
        {
            MusicManager.Stop(CurrentMusic, musicFade);
        }
    }

    public static void StopMusic(float fade)
    {
        if (!string.IsNullOrEmpty(CurrentMusic) && MusicManager.IsPlaying(CurrentMusic))
        {
            MusicManager.Stop(CurrentMusic, fade);
        }
    }

    public static void PauseMusic(float fade)
    {
        if (!string.IsNullOrEmpty(CurrentMusic) && MusicManager.IsPlaying(CurrentMusic))
        {
            MusicManager.Pause(CurrentMusic, fade);
        }
    }

    /// <summary>
    /// Passes reset false so the track is not rewound first. It does nothing if music is disabled,
    /// CurrentMusic is empty, or the track is already playing.
    /// </summary>
    public static void UnpauseMusic()
    {
        PlayMusic(CurrentMusic, false);
    }

    public static void PlayMusic(string music, bool reset = true)
    {
        // When switching to a different track, the old one is paused with a one-second fade rather
        // than stopped.
        if (IsMusicEnabled && !string.IsNullOrEmpty(CurrentMusic) && !music.Equals(CurrentMusic))
        {
            if (MusicManager.IsPlaying(CurrentMusic))
            {
                MusicManager.Pause(CurrentMusic, 1.0f);
            }
        }

        // Set even while music is disabled, so the name is still remembered for a later
        // UnpauseMusic.
        CurrentMusic = music;

        if (IsMusicEnabled && !string.IsNullOrEmpty(CurrentMusic))
        {
            if (!MusicManager.IsPlaying(CurrentMusic))
            {
                if (reset)
                {
                    MusicManager.Reset(CurrentMusic);
                }
                MusicManager.Play(CurrentMusic, 1);
            }
        }
    }

    public static void PlayMusic(string music, float fade, bool reset = true)
    {
        // Follows the overload above, but the caller's fade is used both to pause the old track
        // and to start the new one.
        if (IsMusicEnabled && !string.IsNullOrEmpty(CurrentMusic) && !music.Equals(CurrentMusic))
        {
            if (MusicManager.IsPlaying(CurrentMusic))
            {
                MusicManager.Pause(CurrentMusic, fade);
            }
        }

        CurrentMusic = music;

        if (IsMusicEnabled)
        {
            if (!MusicManager.IsPlaying(CurrentMusic))
            {
                if (reset)
                {
                    MusicManager.Reset(CurrentMusic);
                }
                MusicManager.Play(CurrentMusic, fade);
            }
        }
    }
}

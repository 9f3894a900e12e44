/*
 * Frame-counting sprite animator. Play picks a clip by name, or builds a default one, and sets the
 * frame to playFrom. Update then advances time by GameTime.delta or engine deltaTime, multiplied
 * by speedRatio, unless playback is stopped, paused or blocked by the game state. advance steps
 * through frames one at a time, firing the per-frame callback, and at the end of the clip either
 * wraps or stops.
 */
using System;
using System.Collections.Generic;
using Solvavan9.Scripting.States;
using UnityEngine;

public enum SpriteAnimationTimeMode
{
    NORMAL,              // game time: stops with GameTime.timeScale (hit stops, countdown)
    TIMESCALEINDEPENDENT // engine time: keeps playing through hit stops
}

[Serializable]
public class SpriteAnimationClip
{
    public string name;
    public int frameCount;
    public float frameRate;
    public bool loop;
}

public class SpriteAnimation : MonoBehaviour
{
    public const int DEFAULT_FRAME_COUNT = 24;
    public const float DEFAULT_FRAME_RATE = 30f;

    public List<SpriteAnimationClip> m_clips;

    public SpriteAnimationTimeMode mode;
    public bool paused;
    public bool playing;
    public float speedRatio = 1f;
    /// <summary>
    /// Start frame for the next Play, clamped into the clip: 30 on a 24-frame clip starts at frame
    /// 23, with time 23/30 s.
    /// </summary>
    public int playFrom;

    private SpriteAnimationClip m_clip;
    private string m_currentAnimationName = "";
    private int m_currentFrame;
    /// <summary>
    /// Seconds since frame 0 of the current pass; the current frame is the floor of m_time times
    /// frameRate.
    /// </summary>
    private float m_time;
    private Action m_onComplete;
    private Action<int> m_onFrame;
    private SpriteRenderer m_renderer;
    private Dictionary<StateDefinition, bool> m_shouldUpdateInStates;

    private static StateController s_stateController;

    public string CurrentAnimationName { get { return m_currentAnimationName; } }
    public int CurrentFrame { get { return m_currentFrame; } }
    public int CurrentFrameCount { get { return m_clip != null ? m_clip.frameCount : 0; } }

    public SpriteRenderer renderer
    {
        get
        {
            if (m_renderer == null)
            {
                m_renderer = GetComponent<SpriteRenderer>();
            }
            return m_renderer;
        }
    }

    /// <summary>
    /// Built on first use with pause, continue and revive mapped to false; a state missing from the
    /// map lets the animation run.
    /// </summary>
    public Dictionary<StateDefinition, bool> shouldUpdateInStates
    {
        get
        {
            if (m_shouldUpdateInStates == null)
            {
                m_shouldUpdateInStates = new Dictionary<StateDefinition, bool>();
                m_shouldUpdateInStates[StateDefinition.GAME_PAUSE] = false;
                m_shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = false;
                m_shouldUpdateInStates[StateDefinition.GAME_REVIVE] = false;
            }
            return m_shouldUpdateInStates;
        }
    }

    public bool Play(string p_name)
    {
        return play(p_name, null, null);
    }

    public bool Play(string p_name, Action p_onComplete)
    {
        return play(p_name, p_onComplete, null);
    }

    public bool Play(string p_name, Action<int> p_onFrame, Action p_onComplete = null)
    {
        return play(p_name, p_onComplete, p_onFrame);
    }

    bool play(string p_name, Action p_onComplete, Action<int> p_onFrame)
    {
        if (string.IsNullOrEmpty(p_name))
        {
            return false;
        }

        // Only the fallback clip uses this flag and loops when no callback is given. Replaying a
        // clip restarts it and drops any pending callbacks without firing them.
        m_clip = getClip(p_name, p_onComplete == null && p_onFrame == null);
        m_currentAnimationName = p_name;
        m_onComplete = p_onComplete;
        m_onFrame = p_onFrame;
        m_currentFrame = Mathf.Clamp(playFrom, 0, m_clip.frameCount - 1);
        m_time = m_currentFrame / m_clip.frameRate;
        playing = true;
        return true;
    }

    SpriteAnimationClip getClip(string p_name, bool p_loop)
    {
        if (m_clips != null)
        {
            for (int i = 0; i < m_clips.Count; i++)
            {
                // The first clip with this name and a positive frame count wins; a non-positive
                // frame rate is overwritten in the stored clip itself.
                if (m_clips[i] != null && m_clips[i].name == p_name && m_clips[i].frameCount > 0)
                {
                    if (m_clips[i].frameRate <= 0f)
                    {
                        m_clips[i].frameRate = DEFAULT_FRAME_RATE;
                    }
                    return m_clips[i];
                }
            }
        }

        // With no usable clip the animation runs 24 frames at 30 fps, which is 0.8 s per pass.
        return new SpriteAnimationClip { name = p_name, frameCount = DEFAULT_FRAME_COUNT, frameRate = DEFAULT_FRAME_RATE, loop = p_loop };
    }

    /// <summary>
    /// Keeps the clip and frame, so CurrentFrame still reports where playback stopped, but neither
    /// callback will fire.
    /// </summary>
    public void Stop()
    {
        playing = false;
        m_onComplete = null;
        m_onFrame = null;
    }

    public int GetFrameCount()
    {
        return CurrentFrameCount;
    }

    public float GetCurrentAnimationLength()
    {
        if (m_clip == null)
        {
            return 0f;
        }
        // Length of one pass at the current speed: 24 frames at 30 fps with speedRatio 2 gives 0.4
        // s; the floor stops a speedRatio of 0 from dividing by zero.
        return m_clip.frameCount / (m_clip.frameRate * Mathf.Max(speedRatio, 0.0001f));
    }

    void Update()
    {
        if (!playing || paused || m_clip == null || !canUpdateInState())
        {
            return;
        }

        float delta = mode == SpriteAnimationTimeMode.TIMESCALEINDEPENDENT ? Time.deltaTime : GameTime.delta;
        advance(delta * speedRatio);
    }

    void advance(float p_delta)
    {
        SpriteAnimationClip clip = m_clip;
        m_time += p_delta;

        // small tolerance so a frame of the loop never skips a frame of the clip by rounding
        int target = (int)(m_time * clip.frameRate + 0.001f);

        // Steps one frame per pass, so a long step fires onFrame for every frame crossed; the loop
        // quits if a callback stops playback or switches clips.
        while (m_currentFrame < target && m_clip == clip && playing)
        {
            if (m_currentFrame + 1 < clip.frameCount)
            {
                m_currentFrame++;
                if (m_onFrame != null)
                {
                    m_onFrame(m_currentFrame);
                }
                continue;
            }

            // Cleared before the call so it runs only once per Play, even on a looping clip, and a
            // Play made inside it keeps its own callback.
            Action onComplete = m_onComplete;
            m_onComplete = null;
            if (clip.loop)
            {
                // Leftover time carries over: at 30 fps on 24 frames, m_time 0.85 gives target 25
                // from frame 23; playback wraps to frame 0 with m_time 0.05 and target 1, and ends
                // on frame 1.
                m_currentFrame = 0;
                m_time -= clip.frameCount / clip.frameRate;
                target -= clip.frameCount;
            }
            else
            {
                // A non-looping clip ends on its last frame once about frameCount / frameRate
                // seconds have passed.
                playing = false;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    bool canUpdateInState()
    {
        // The state controller is looked up once and shared by every instance; until one is found,
        // animations always run. A state with updateEntities set overrides the map below.
        if (s_stateController == null)
        {
            ApplicationController app = FindObjectOfType<ApplicationController>();
            if (app == null)
            {
                return true;
            }
            s_stateController = app.GetController<StateController>();
            if (s_stateController == null)
            {
                return true;
            }
        }

        CnCState state = s_stateController.getState() as CnCState;
        if (state != null && state.updateEntities)
        {
            return true;
        }

        bool update;
        if (shouldUpdateInStates.TryGetValue(s_stateController.currentState, out update))
        {
            return update;
        }
        return true;
    }
}

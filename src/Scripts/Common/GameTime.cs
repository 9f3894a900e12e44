/*
 * Game clock layered on Unity's frame time, with its own scale and pause. Reading delta, time or
 * frameCount runs update, which works at most once per Unity frame, so every reader in that frame
 * sees the same values.
 */
using UnityEngine;

public static class GameTime
{
    private static float s_timeScale = 1;
    private static bool s_paused;
    private static float s_delta;
    private static float s_time;
    private static int s_frameCount;
    private static int s_lastFrame = -1;

    public static float timeScale
    {
        get { return s_timeScale; }
        set { s_timeScale = Mathf.Max(0, value); }
    }

    public static bool paused
    {
        get { return s_paused; }
        set { s_paused = value; }
    }

    public static float delta { get { update(); return s_delta; } }

    public static float time { get { update(); return s_time; } }

    public static int frameCount { get { update(); return s_frameCount; } }

    public static void update()
    {
        if (s_lastFrame == Time.frameCount)
            return;

        s_lastFrame = Time.frameCount;
        // E.g. timeScale 0.5 and a 0.016 s frame give 0.008. Paused frames and a zero scale give 0
        // and add nothing to time or frameCount.
        s_delta = s_paused ? 0 : Time.deltaTime * s_timeScale;
        if (s_delta > 0)
        {
            s_time += s_delta;
            s_frameCount++;
        }
    }
}

/*
 * Easing and Bezier helpers. NewBezier lazily yields p_slices+1 curve points and eases their
 * parameter, so points bunch near both ends; Ease returns the in-out quadratic whatever type is
 * passed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
    public delegate float Function(float p_start, float p_distance, float p_elapsed, float p_duration);

    public enum EaseType
    {
        EaseInOutQuad
    }

    public static Function Ease(EaseType p_type)
    {
        return EaseInOutQuad;
    }

    /// <summary>
    /// With duration 10 and distance 1, elapsed 2.5 gives 0.125, elapsed 5 gives 0.5 and elapsed 10
    /// gives 1.
    /// </summary>
    private static float EaseInOutQuad(float p_start, float p_distance, float p_elapsed, float p_duration)
    {
        float t = p_elapsed / (p_duration / 2);
        if (t < 1)
            return p_distance / 2 * t * t + p_start;
        t--;
        return -p_distance / 2 * (t * (t - 2) - 1) + p_start;
    }

    public static IEnumerable<Vector3> NewBezier(Function p_ease, Vector3[] p_points, int p_slices)
    {
        for (int i = 0; i <= p_slices; i++)
        {
            yield return Bezier(p_points, p_ease(0, 1, i, p_slices));
        }
    }

    private static Vector3 Bezier(Vector3[] p_points, float p_t)
    {
        // Runs de Casteljau on a copy so the caller's array is untouched: (0,0),(1,2),(2,0) at t
        // 0.5 reduce to (1,1).
        Vector3[] points = (Vector3[])p_points.Clone();
        for (int n = points.Length - 1; n > 0; n--)
            for (int i = 0; i < n; i++)
                points[i] = points[i] + (points[i + 1] - points[i]) * p_t;
        return points[0];
    }
}

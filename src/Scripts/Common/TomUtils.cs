/*
 * Shared extension and helper methods for components, RectTransforms, lists, sprites, strings and
 * circular layouts. Most are stateless wrappers over Unity APIs; the orbit helpers build on
 * GetCircleAngle and GetCirclePointXY, and WorldToUISpace uses getRect to reach the canvas
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TomUtils
{
    public static void SetActive(this Component p_component, bool p_active)
    {
        p_component.gameObject.SetActive(p_active);
    }

    public static void TomSetActive(this Component p_component, bool p_active)
    {
        SetActive(p_component, p_active);
    }

    public static bool isActive(this Component p_component)
    {
        return p_component.gameObject.activeSelf;
    }

    public static RectTransform getRect(this Component p_component)
    {
        return p_component.transform as RectTransform;
    }

    public static RectTransform getRect(this GameObject p_object)
    {
        return p_object.transform as RectTransform;
    }

    /// <summary>
    /// Moves the bottom edge to p_bottom while the top edge stays put, treating sizeDelta.y as the
    /// height. E.g. pivot 0.5, y 0 and height 100 give a bottom of -50; SetBottom(-30) makes change
    /// 20, height 80 and y 10, so the top stays at 50.
    /// </summary>
    public static void SetBottom(this RectTransform p_rect, float p_bottom)
    {
        float bottom = p_rect.anchoredPosition.y - p_rect.sizeDelta.y * p_rect.pivot.y;
        float change = p_bottom - bottom;
        p_rect.sizeDelta = new Vector2(p_rect.sizeDelta.x, p_rect.sizeDelta.y - change);
        p_rect.anchoredPosition = new Vector2(p_rect.anchoredPosition.x, p_rect.anchoredPosition.y + change * (1 - p_rect.pivot.y));
    }

    /// <summary>
    /// Fisher–Yates shuffle in place; integer Random.Range excludes its max, so i + 1 lets an
    /// element stay where it is. Lists of zero or one element are left untouched.
    /// </summary>
    public static void Shuffle<T>(this IList<T> p_list)
    {
        for (int i = p_list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = p_list[i];
            p_list[i] = p_list[j];
            p_list[j] = swap;
        }
    }

    public static Sprite ToSprite(this Texture2D p_texture)
    {
        return Sprite.Create(p_texture, new Rect(0, 0, p_texture.width, p_texture.height), new Vector2(0.5f, 0.5f));
    }

    public static string FirstToUpper(string p_text)
    {
        if (string.IsNullOrEmpty(p_text))
            return p_text;
        return char.ToUpper(p_text[0]) + p_text.Substring(1);
    }

    /// <summary>
    /// Evenly spaced angle in degrees: with 4 items, index 3 sits at 270.
    /// </summary>
    public static float GetCircleAngle(int p_count, int p_index)
    {
        return 360f / p_count * p_index;
    }

    public static Vector2 GetCirclePointXY(Vector2 p_center, float p_radius, float p_angle)
    {
        float radians = p_angle * Mathf.Deg2Rad;
        return new Vector2(p_center.x + p_radius * Mathf.Cos(radians), p_center.y + p_radius * Mathf.Sin(radians));
    }

    /// <summary>
    /// Places the objects evenly on a circle, starting at p_angleOffset degrees and keeping each
    /// object's z; an empty list does nothing.
    /// </summary>
    public static void orbitMovementXY<T>(IList<T> p_objects, Vector2 p_center, float p_radius, float p_angleOffset) where T : Component
    {
        for (int i = 0; i < p_objects.Count; i++)
        {
            Vector2 point = GetCirclePointXY(p_center, p_radius, p_angleOffset + GetCircleAngle(p_objects.Count, i));
            p_objects[i].transform.position = new Vector3(point.x, point.y, p_objects[i].transform.position.z);
        }
    }

    /// <summary>
    /// The offset grows as speed times time, so p_speed is in degrees per unit of p_time.
    /// </summary>
    public static void orbitMovementXY<T>(IList<T> p_objects, Vector2 p_center, float p_radius, float p_speed, float p_time) where T : Component
    {
        orbitMovementXY(p_objects, p_center, p_radius, p_speed * p_time);
    }

    public static Vector3 WorldToUISpace(Canvas p_canvas, Vector3 p_worldPos)
    {
        Camera cam = Camera.main;
        RectTransform canvasRect = p_canvas.getRect();
        // Scale from world units to canvas units: canvas height over the camera's visible height.
        // E.g. height 1080 and orthographic size 5 give 108 canvas units per world unit.
        float unitsToCanvas = canvasRect.sizeDelta.y / (2f * cam.orthographicSize);
        Vector3 local = (p_worldPos - cam.transform.position) * unitsToCanvas;
        local.z = 0;
        return canvasRect.TransformPoint(local);
    }
}

// Stand-in for UnityEngine's art assets (Unity engine): Texture2D (pixels kept in memory), Sprite (a rect on a
// texture; a placeholder is a blank 32x32 one), Material (colour, texture offset and float properties kept),
// RuntimeAnimatorController and AudioClip (empty assets). Nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture2D : Object
    {
        Color[] m_pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode = FilterMode.Bilinear;

        public Texture2D() : this(32, 32) { }
        public Texture2D(int width, int height) { Resize(width, height); }

        // Like Unity, the pixels after a resize are undefined (here: cleared).
        public bool Resize(int width, int height)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            m_pixels = new Color[this.width * this.height];
            return true;
        }

        int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }
        public Color GetPixel(int x, int y) { return m_pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[Index(x, y)] = color; }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect = new Rect(0f, 0f, 32f, 32f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_texture = texture, m_rect = rect, name = texture.name }; }

        public Texture2D texture { get { return m_texture ?? (m_texture = new Texture2D((int)m_rect.width, (int)m_rect.height) { name = this.name }); } }
        public Rect rect { get { return m_rect; } }
        public Rect textureRect { get { return m_rect; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        public Vector2 mainTextureOffset;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { float v; return m_floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
    }

    public class RuntimeAnimatorController : Object { }
    public class AudioClip : Object { }
}

/*
 * Draws a string as a row of Image glyphs, one per character. Each sprite is the one in m_sprites
 * at the character's position in m_characters. Setting text creates glyphs only when the string is
 * longer than any before, reuses existing ones, and hides the extras instead of destroying them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpriteFont : MonoBehaviour {
    public string m_characters = "0123456789:";
    public Sprite[] m_sprites;

    private string m_text = string.Empty;
    private List<Image> m_glyphs = new List<Image>();

    public string text {
        get { return m_text; }
        set {
            // Null becomes empty, which hides every glyph.
            m_text = value ?? string.Empty;
            for (int i = 0; i < m_text.Length; i++) {
                if (i >= m_glyphs.Count) {
                    Image glyph = new GameObject("Glyph", typeof(RectTransform)).AddComponent<Image>();
                    glyph.transform.SetParent(transform, false);
                    m_glyphs.Add(glyph);
                }
                m_glyphs[i].sprite = GetSprite(m_text[i].ToString());
                m_glyphs[i].gameObject.SetActive(true);
            }
            for (int i = m_text.Length; i < m_glyphs.Count; i++) {
                m_glyphs[i].gameObject.SetActive(false);
            }
        }
    }

    public Sprite GetSprite(string p_character) {
        int index = m_characters.IndexOf(p_character, System.StringComparison.Ordinal);
        // "5" maps to index 5 with the default set; a character outside the set, or an index past
        // the sprite array, yields a null sprite.
        return index >= 0 && index < m_sprites.Length ? m_sprites[index] : null;
    }
}

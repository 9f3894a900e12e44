/*
 * Each LateUpdate, which runs after all Update calls, copies the source renderer's current sprite
 * onto this object's own SpriteRenderer; nothing happens if either renderer is missing.
 */
using UnityEngine;

public class SpriteCopier : MonoBehaviour
{
    public SpriteRenderer m_rendererToCopy;

    private SpriteRenderer m_spriteRenderer;

    public SpriteRenderer spriteRenderer
    {
        get
        {
            if (m_spriteRenderer == null)
            {
                m_spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return m_spriteRenderer;
        }
    }

    void LateUpdate()
    {
        if (m_rendererToCopy == null || spriteRenderer == null)
        {
            return;
        }

        spriteRenderer.sprite = m_rendererToCopy.sprite;
    }
}

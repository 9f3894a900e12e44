/*
 * Moves the RectTransform itself instead of the texture. init records the rect's size and its
 * starting anchored position, and each update shifts the rect left of that origin.
 */
using UnityEngine;

public class UIParallaxLayerByOffset : UIParallaxLayer
{
    [SerializeField]
    protected float m_offsetPercent;

    private Vector2 m_maxOffsetSize;
    private Vector2 m_originPosition;

    public override void init(UIParallaxGroup p_parallaxGroup)
    {
        base.init(p_parallaxGroup);
        m_maxOffsetSize = m_rect.sizeDelta;
        m_originPosition = m_rect.anchoredPosition;
    }

    public override void setNormalizedPosition(Vector2 p_normalizedPosition)
    {
        // Example: width 800, position 0.5 and percent 0.2 put the rect 80 units left of its
        // origin.
        float newOffset = m_maxOffsetSize.x * p_normalizedPosition.x * m_offsetPercent;
        m_rect.anchoredPosition = new Vector2(m_originPosition.x - newOffset, m_rect.anchoredPosition.y);
    }
}

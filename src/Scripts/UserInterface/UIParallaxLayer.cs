/*
 * Scrolls a UI image's texture sideways to make one layer of a parallax group. init must run
 * before setNormalizedPosition: it caches the image's material, resets its texture offset, and
 * turns the sprite's pixel size into a per-pixel UV factor. Each update sets the texture's x
 * offset from the position, the group's speed modifier and this layer's scroll speed, and keeps
 * the y offset. Disabling the object resets the offset to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParallaxLayer : MonoBehaviour
{
    [SerializeField]
    protected float m_scrollSpeed;

    protected RectTransform m_rect;
    protected Image m_image;
    protected Material m_parallaxMaterial;
    protected Vector2 m_pixelSize;
    protected Vector2 m_pixelToUnit;
    protected Vector2 m_lastNormalizedPosition;
    protected Vector2 m_offset;

    protected UIParallaxGroup m_parallaxGroup;

    private void Awake()
    {

    }

    public virtual void init(UIParallaxGroup p_parallaxGroup)
    {
        m_rect = GetComponent<RectTransform>();
        m_image = GetComponent<Image>();
        m_parallaxMaterial = m_image.material;
        m_parallaxMaterial.mainTextureOffset = Vector2.zero;

        m_pixelSize = new Vector2(m_image.sprite.rect.width, m_image.sprite.rect.height);
        m_pixelToUnit = new Vector2(1.0f / m_pixelSize.x, 1.0f / m_pixelSize.y);

        m_parallaxGroup = p_parallaxGroup;
    }

    public virtual void setNormalizedPosition(Vector2 p_normalizedPosition)
    {
        // Example: a 512-pixel-wide sprite, scroll speed 256, modifier 1 and position 1 give an x
        // offset of 0.5, which is half the texture width.
        float newX = p_normalizedPosition.x * m_parallaxGroup.speedModifier * m_scrollSpeed * m_pixelToUnit.x;
        Vector2 newOffset = new Vector2(newX, m_parallaxMaterial.mainTextureOffset.y);
        m_parallaxMaterial.mainTextureOffset = newOffset;
    }

    public virtual void onStartedScrolling()
    {

    }

    public virtual void onStoppedScrolling()
    {
    }

    private void OnDisable() {
        m_parallaxMaterial.mainTextureOffset = Vector2.zero;
    }
}

using UnityEngine;
using DG.Tweening;

/// <summary>
/// Scrolls or fades the material of an Image or SpriteRenderer on the same GameObject. When
/// m_scroll is set, Update moves the main texture offset every frame, and the offset wraps on each
/// axis. The offset is reset to zero on Start and whenever the component is disabled.
/// </summary>
public class UIBackground : MonoBehaviour
{
    [SerializeField]
    protected bool m_scroll;
    [SerializeField]
    protected float m_speed;
    [SerializeField]
    protected Vector2 m_direction;
    protected Material m_materialRef;

    /// <summary>
    /// The material is looked up once and cached. If both an Image and a SpriteRenderer are
    /// present, the SpriteRenderer's material wins because it is assigned last.
    /// </summary>
    protected Material m_material
    {
        get
        {
            if (m_materialRef == null)
            {
                UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
                SpriteRenderer renderer = GetComponent<SpriteRenderer>();

                if (null != image)
                {
                    m_materialRef = image.material;
                }

                if (null != renderer)
                {
                    m_materialRef = renderer.material;
                }
            }

            return m_materialRef;
        }
    }

    private void Start()
    {
        resetBackground();
    }

    private void OnDisable()
    {
        resetBackground();
    }

    public void fade(float p_from, float p_to, float p_duration)
    {
        // The alpha of "_Color" is set to p_from first, so the tween always starts at p_from
        // rather than at the current alpha.
        Color currentColor = m_material.GetColor("_Color");
        currentColor.a = p_from;
        m_material.SetColor("_Color", currentColor);

        m_material.DOFade(p_to, p_duration);
    }

    private void Update()
    {
        if (m_scroll)
        {
            // With a direction of (1, 0) and a speed of 0.5, the offset moves by about 0.5 per
            // second, scaled by frame time.
            scrollBackground(m_direction * m_speed * Time.deltaTime);
        }
    }

    public void scrollBackground(Vector2 p_velocity)
    {
        m_material.mainTextureOffset += p_velocity;

        Vector2 offset = m_material.mainTextureOffset;

        // Each axis snaps back to 0 once it reaches ±1. For example, x = 0.98 plus a step of 0.03
        // gives 1.01, which becomes 0.
        if (offset.x <= -1.0f)
        {
            offset.x = 0.0f;
        }

        if (offset.x >= 1.0f)
        {
            offset.x = 0.0f;
        }

        if (offset.y <= -1.0f)
        {
            offset.y = 0.0f;
        }

        if (offset.y >= 1.0f)
        {
            offset.y = 0.0f;
        }

        m_material.mainTextureOffset = offset;
    }

    public void resetBackground()
    {
        m_material.mainTextureOffset = Vector2.zero;
    }
}

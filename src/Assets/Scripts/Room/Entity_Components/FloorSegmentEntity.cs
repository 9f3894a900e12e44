/*
 * One floor tile. initialize caches its box collider and world-space corners and hides an optional
 * overlay sprite. blink and stopBlink toggle a flag that update turns into a flashing tinted
 * overlay. retract and solidify play an animation, then shake the screen, spawn dust and switch
 * the collider off or on. Retracting also drops enemies found just above to the next floor.
 */
using DG.Tweening;
using UnityEngine;

public class FloorSegmentEntity : Entity
{
    public Transform m_dustFxPrefab;
    public Transform m_overlay;

    private SpriteRenderer m_overlayRenderer;
    private BlendModes.BlendModeEffect m_overlayBlendMode;

    private BoxCollider2D m_collider;
    /// <summary>
    /// World-space corners computed once in initialize, so they do not follow later moves of the
    /// segment.
    /// </summary>
    private Vector2 m_topLeft;
    private Vector2 m_topRight;
    private Vector2 m_bottomLeft;
    private Vector2 m_bottomRight;

    /// <summary>
    /// Set by blink, cleared by stopBlink, and read by update every frame.
    /// </summary>
    private bool m_blink;
    private Color m_blinkColor;

    public BoxCollider2D collider2D
    {
        get { return m_collider; }
    }
    public Vector2 topLeft
    {
        get { return m_topLeft; }
    }
    public Vector2 topRight
    {
        get { return m_topRight; }
    }
    public Vector2 bottomLeft
    {
        get { return m_bottomLeft; }
    }
    public Vector2 bottomRight
    {
        get { return m_bottomRight; }
    }

    public float top { get { return topRight.y; } }

    public float bottom { get { return bottomRight.y; } }

    public float right { get { return topRight.x; } }

    public float left { get { return topLeft.x; } }

    public override void initialize()
    {
        base.initialize();
        m_collider = GetComponent<BoxCollider2D>();

        if (m_overlay)
        {
            m_overlayRenderer = m_overlay.GetComponent<SpriteRenderer>();
            m_overlayBlendMode = m_overlay.GetComponent<BlendModes.BlendModeEffect>();
            m_overlayRenderer.gameObject.SetActive(false);
            m_overlayRenderer.color = new Color(1f, 1f, 1f, 0f);
        }
        
        // Corners are computed only when a box collider exists, otherwise they stay at zero.
        if (m_collider)
        {
            calculateSides();
        }
    }

    public override void update(float p_deltaTime)
    {
        if (m_blink)
        {
            // Blinking needs all three overlay parts. blink and stopBlink check the same three, so
            // without them the flag never changes.
            if (m_overlay && m_overlayRenderer && m_overlayBlendMode)
            {
                if (!m_overlayRenderer.isActive())
                {
                    m_overlayRenderer.SetActive(true);
                }
                
                // The overlay shows the colour when the frame count mod 30 is 16 to 29 and is
                // clear for 0 to 15. For example, frame 47 gives 17 and shows it, 14 frames in
                // every 30.
                if (Time.frameCount % 30 > 15)
                {
                    m_overlayRenderer.color = m_blinkColor;
                }
                else
                {
                    m_overlayRenderer.color = Color.clear;
                }
            }
        }
        else
        {
            if (m_overlay && m_overlayRenderer && m_overlayBlendMode)
            {
                if (m_overlayRenderer.isActive())
                {
                    m_overlayRenderer.SetActive(false);
                }
            }
        }
    }
    
    public void blink(Color p_color, BlendModes.BlendMode p_blendMode)
    {
        if (m_overlay && m_overlayRenderer && m_overlayBlendMode)
        {
            m_blink = true;
            m_blinkColor = p_color;
            m_overlayBlendMode.BlendMode = p_blendMode;
        }
    }

    public void stopBlink()
    {
        if (m_overlay && m_overlayRenderer && m_overlayBlendMode)
        {
             m_blink = false;
        }
    }

    public void retract()
    {
        m_animator.Play("retract");

        // The callback fires 0.12 s before the length read right after Play. The trailing true
        // makes the delay ignore time scale.
        DOVirtual.DelayedCall(m_animator.GetCurrentAnimationLength() - 0.12f, () =>
        {
            m_effectsController.ScreenShake();
            Transform dust = Instantiate(m_dustFxPrefab);
            dust.position = transform.position;
            Destroy(dust.gameObject, 0.6f);
            m_collider.enabled = false;

            // The ray goes 1 unit up from the segment. The enemy search starts at the hit
            // transform's parent, so colliders on an enemy's child objects are matched.
            RaycastHit2D[] hits = Physics2D.RaycastAll(position, Vector2.up, 1f);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].transform && hits[i].transform.parent)
                {
                    EnemyEntity enemy = hits[i].transform.parent.GetComponentInParent<EnemyEntity>();
                    if (enemy)
                    {
                        enemy.fallToNextFloor();
                    }
                }
            }
        }, true);
    }

    /// <summary>
    /// new hides a base solidify, so calls through an Entity reference reach the base version
    /// instead.
    /// </summary>
    public new void solidify()
    {
        m_animator.Play("solidify");

        // The callback waits the full animation length, unlike retract, then re-enables the
        // collider.
        DOVirtual.DelayedCall(m_animator.GetCurrentAnimationLength(), () =>
        {
            m_effectsController.ScreenShake();
            Transform dust = Instantiate(m_dustFxPrefab);
            dust.position = transform.position;
            Destroy(dust.gameObject, 0.6f);
            m_collider.enabled = true;
        }, true);
    }

    public void changeLayer(LayerMask p_layer)
    {
        gameObject.layer = p_layer;
    }

    public LayerMask getlayer()
    {
        return (LayerMask)gameObject.layer;
    }

    protected override void createShadow() { }

    public override void updateShadow(float p_deltaTime) { }

    /// <summary>
    /// The corners are the collider's offset plus or minus half its size, moved to world space so
    /// transform scale and rotation apply. Offset (0,0) with size (2,1) gives local top-left (-1,
    /// 0.5).
    /// </summary>
    private void calculateSides()
    {
        float sizeX = m_collider.size.x;
        float sizeY = m_collider.size.y;
        float offX = m_collider.offset.x;
        float offY = m_collider.offset.y;

        float top = (offY + sizeY / 2);
        float bottom = (offY - sizeY / 2);
        float left = offX - (sizeX / 2);
        float right = offX + (sizeX / 2);
        m_topLeft = transform.TransformPoint(new Vector3(left, top));
        m_topRight = transform.TransformPoint(new Vector3(right, top));
        m_bottomLeft = transform.TransformPoint(new Vector3(left, bottom));
        m_bottomRight = transform.TransformPoint(new Vector3(right, bottom));
    }
}

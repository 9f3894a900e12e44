/*
 * Adds a timed grenade throw on top of the regular flashlight. A single countdown, m_timer,
 * alternates between a charge phase of m_shootDelay seconds and a recharge phase of
 * m_rechargeDelay seconds. When a charge ends a grenade is thrown and the charge visuals are
 * hidden; when a recharge ends they are shown again. While charging, update swaps to a faster
 * charge animation near the end, blinks an overlay faster as the timer runs down, and gives each
 * new blink the next colour in a fixed cycle. applyFlashlight sets the delays and colours that
 * update relies on, so it has to run first.
 */
using UnityEngine;
using GameDataEditor;

public class PulverizerFlashlight: RegularFlashlight {
	/// <summary>
	/// Speed passed to shootBody for each thrown grenade.
	/// </summary>
	public const float FIREBALL_SPEED = 6;

    /// <summary>
    /// Its m_rendererToCopy is pointed at the player's renderer in applyFlashlight, or at the
    /// preview animator's renderer.
    /// </summary>
    public SpriteCopier m_molliChargeOverlay;
    public SpriteAnimation m_molliChargeEffect;

    public Projectile m_molliGrenade;
    public Transform m_grenadeSpawnPoint;
    
    // states
    bool m_recharging;
    /// <summary>
    /// m_timer counts down whichever phase m_recharging says is current.
    /// </summary>
    float m_timer;
    float m_interval;   // for blinking control
    float m_maxBlinkInterval;
    float m_minBlinkInterval;

    float m_shootDelay;
    float m_rechargeDelay;
    float m_pillarDuration;

    /// <summary>
    /// m_overlayIndex picks the next colour in m_chargeColors and wraps back to 0 after the last.
    /// </summary>
    int m_overlayIndex;
    /// <summary>
    /// m_overlayState holds whether the overlay was on before this frame's toggle, so the moment it
    /// turns on can be caught.
    /// </summary>
    bool m_overlayState;
    Color[] m_chargeColors;

    // methods
    public override void applyFlashlight(GDEFlashlightData p_flashlightData)
    {
        base.applyFlashlight(p_flashlightData);

        m_recharging = false;
        m_minBlinkInterval = 0.2f;
        m_maxBlinkInterval = 2.0f;
        m_overlayIndex = 0;
        m_overlayState = false;

        m_molliChargeOverlay.m_rendererToCopy = m_player.spriteRenderer;
        m_molliChargeEffect.renderer.enabled = false;
        m_molliChargeOverlay.spriteRenderer.enabled = false;

        // Four colours are cycled one per blink; the second and fourth are the same, so that
        // colour shows on every other blink.
        m_chargeColors = new Color[]
        {
            "#fd87b8".ToColor(),
            "#fff275".ToColor(),
            "#b34ceb".ToColor(),
            "#fff275".ToColor()
        };

		// Levels 1 and 2 match, level 3 only lengthens the pillar, and any other level takes the
		// fastest cycle. Example: level 4 throws after 3 seconds of charge plus 1 of recharge,
		// with a 2.5 second pillar.
		if(m_upgradeLevel == 1)
        {
            m_shootDelay = 4f;
            m_rechargeDelay = 2f;
            m_pillarDuration = 1.5f;
        }
        else if (m_upgradeLevel == 2)
        {
            m_shootDelay = 4f;
            m_rechargeDelay = 2f;
            m_pillarDuration = 1.5f;
        }
        else if (m_upgradeLevel == 3)
        {
            m_shootDelay = 4f;
            m_rechargeDelay = 2f;
            m_pillarDuration = 2.5f;
        }
        else
        {
            m_shootDelay = 3f;
            m_rechargeDelay = 1f;
            m_pillarDuration = 2.5f;
        }

        // Starts in the charge phase, so the first grenade comes m_shootDelay seconds after the
        // flashlight is applied.
        m_timer = m_shootDelay;
    }

    public override void applyFlashlightForPreview(GDEFlashlightData p_flashlightData, int p_upgradeLevel, SpriteAnimation p_playerAnimator)
    {
        base.applyFlashlightForPreview(p_flashlightData, p_upgradeLevel, p_playerAnimator);

        m_timer = m_shootDelay;
        m_recharging = false;

        // The preview blinks within a narrower range, 0.2 to 1.2 seconds, than in play.
        m_minBlinkInterval = 0.2f;
        m_maxBlinkInterval = 1.2f;

        m_molliChargeOverlay.m_rendererToCopy = p_playerAnimator.renderer;
        m_molliChargeEffect.renderer.enabled = false;
        m_molliChargeOverlay.spriteRenderer.enabled = false;
    }
	
    public override void update(float p_deltaTime)
    {
        m_timer -= p_deltaTime;
        // Each phase switch resets the timer to the full next delay, so any overshoot past zero is
        // dropped.
        if (m_timer <= 0) {
            if (m_recharging) { // stop recharging
                m_timer = m_shootDelay;
                m_recharging = false;
                m_molliChargeEffect.renderer.enabled = true;
                m_molliChargeOverlay.spriteRenderer.enabled = true;
            } else { // stop shooting and recharge
                m_timer = m_rechargeDelay;
                m_recharging = true;
                shootFireball();
                m_molliChargeEffect.renderer.enabled = false;
                m_molliChargeOverlay.spriteRenderer.enabled = false;
            }
        }

        if (!m_recharging) {
            // charge blink
            if (m_timer < 0.5) {
                if (!m_molliChargeEffect.CurrentAnimationName.Equals("fast")) {
                    m_molliChargeEffect.Play("fast");
                }
            } else {
                if (!m_molliChargeEffect.CurrentAnimationName.Equals("normal")) {
                    m_molliChargeEffect.Play("normal");
                }
            }

            // blinking interval control
            m_interval = m_minBlinkInterval + (m_timer / m_shootDelay) * (m_maxBlinkInterval - m_minBlinkInterval);

            // Records whether the overlay was on before this frame's toggle, which the colour step
            // compares against.
            m_overlayState = m_molliChargeOverlay.spriteRenderer.enabled;

            // overlay toggle
            m_molliChargeOverlay.spriteRenderer.enabled = Mathf.PingPong(Time.time, m_interval) > m_interval / 2;
            if (m_molliChargeEffect.enabled) {
                m_molliChargeEffect.renderer.enabled = true;
            }

            // overlay color control
            if (!m_overlayState &&
                m_molliChargeOverlay.spriteRenderer.enabled) {
                m_molliChargeOverlay.spriteRenderer.color = m_chargeColors[m_overlayIndex];

                m_overlayIndex++;
                if (m_overlayIndex >= m_chargeColors.Length) {
                    m_overlayIndex = 0;
                }
            }

            m_overlayState = m_molliChargeOverlay.spriteRenderer.enabled;
        }
    }

    public override void setActive(bool p_active)
    {
        base.setActive(p_active);

        // While recharging, the charge visuals stay hidden even when the flashlight is activated.
        if (!m_recharging) {
            m_molliChargeEffect.renderer.enabled = p_active;
            m_molliChargeOverlay.spriteRenderer.enabled = p_active;
        }
    }

    void shootFireball()
    {
        Grenade projectile = m_gameController.currentRoom.Spawn<Grenade>(EntityType.PROJECTILE, m_molliGrenade.name, true, true);
        projectile.position = m_grenadeSpawnPoint.position;
        // Mirrors the grenade to the player's facing.
        projectile.scaleX = m_player.facingDireciton;
        projectile.m_pillarDuration = m_pillarDuration;

        // The direction is skewed by the arc: facing 1 gives (0.75, 1.25) and facing -1 gives
        // (-1.25, 1.25), so the grenade goes up and forward.
        float arc = 0.25f;
        var dir = new Vector2(m_player.facingDireciton - arc, 1 + arc);
        projectile.shootBody(FIREBALL_SPEED, dir);        
    }
}

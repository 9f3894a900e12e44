/*
 * A companion entity that reacts to damage in one of three ways: it dies and respawns after a
 * short delay, plays a hit-effect animation, or flashes white with a scale punch. It can also
 * count hits toward a charged state whose threshold comes from setUpgradeLevel. update either runs
 * the death-and-respawn timer or fades the flash, and keeps the flash overlay drawn one order
 * above the body. RemoveCharge clears the charge.
 */
using DG.Tweening;
using UnityEngine;

public class Firefly : Entity {

    public bool destroyedWhenDamaged;
    public bool playsHitEffectAnimation;
    public bool chargesOnHit;
    public bool spawns;

    public SpriteRenderer m_flashOverlay;
    public SpriteAnimation flashAnimator;

    private float m_totalFlashTime;
    private float m_flashTimer;
    private Tweener m_lightPunchTween;

    [HideInInspector]
    public bool isFullyCharged;
    protected int m_upgradeLevel;
    private int maxHitsToFullCharge;
    private int chargeCount;
    private float deadDuration;
    private float deadTimer;
    private bool isDead;

    /// <summary>
    /// Always reports DONT_DESTROY_ON_LOAD, whatever the instance.
    /// </summary>
    public override EntityType EntityType {
        get { return EntityType.DONT_DESTROY_ON_LOAD; }
    }


    public override void initialize() {
        base.initialize();

        if (spawns) {
            m_animator.Play("spawn", OnSpawn);
        }
        else {
            m_animator.Play("idle");
        }

        chargeCount = 0;
        isFullyCharged = false;
        m_flashOverlay.color = Color.clear;
        // The white flash lasts 0.2 seconds.
        m_totalFlashTime = 0.2f;

        deadDuration = 1f;
        deadTimer = 0f;
    }

    /// <summary>
    /// Levels 1 to 4 need 10, 8, 6 and 6 hits; any other level leaves the threshold unchanged.
    /// </summary>
    public virtual void setUpgradeLevel(int p_upgradeLevel) {
        m_upgradeLevel = p_upgradeLevel;

        if (chargesOnHit) {
            if (m_upgradeLevel == 1) {
                maxHitsToFullCharge = 10;
            }
            else if (m_upgradeLevel == 2) {
                maxHitsToFullCharge = 8;
            }
            else if (m_upgradeLevel == 3) {
                maxHitsToFullCharge = 6;
            }
            else if (m_upgradeLevel == 4) {
                maxHitsToFullCharge = 6;
            }
        }

    }

    public void RemoveCharge() {
        chargeCount = 0;
        isFullyCharged = false;
        m_animator.Play("idle");
    }

    public virtual void setActive(bool p_active) {
        m_flashOverlay.enabled = p_active;
        m_renderer.enabled = p_active;
        if (m_shadowRenderer) {
            m_shadowRenderer.enabled = p_active;
        }
    }

    public virtual void setSortingLayer(string p_layer) {
        sortingLayer = p_layer;
        if (m_flashOverlay) {
            m_flashOverlay.sortingLayerName = p_layer;
        }
    }

    public virtual void setSortingOrder(int p_sortingOrder) {
        sortingOrder = p_sortingOrder;
        if (m_flashOverlay) {
            // The overlay is kept one order above the body so the flash draws on top.
            m_flashOverlay.sortingOrder = p_sortingOrder + 1;
        }
    }

    public override void update(float p_deltaTime) {

        if (isDead) {
            deadTimer += p_deltaTime;
            // After one second dead, the spawn animation plays and OnSpawn re-arms the damager.
            if (deadTimer >= deadDuration) {
                isDead = false;
                m_animator.Play("spawn", OnSpawn);
            }

            // The damager is switched off on frame 5 of the explode animation.
            if (m_animator.CurrentAnimationName.Equals("explode") && m_animator.CurrentFrame == 5) {
                TomUtils.SetActive(m_damager, false);
            }
            return;
        }

        m_flashOverlay.sortingLayerName = sortingLayer;
        m_flashOverlay.sortingOrder = sortingOrder + 1;

        // Counts up to 0.2 seconds after a flash, then clamps and clears the overlay.
        if (m_flashTimer < m_totalFlashTime) {
            m_flashTimer += p_deltaTime;
            if (m_flashTimer >= m_totalFlashTime) {
                m_flashTimer = m_totalFlashTime;
                m_flashOverlay.color = Color.clear;
            }
        }


    }

    public override void OnDidDamage(HitBox p_hitBox) {

        if (destroyedWhenDamaged) {
            isDead = true;
            deadTimer = 0f;
            m_animator.Play("explode");
        }
        else if (playsHitEffectAnimation) {
            m_flashOverlay.color = Color.white;
            flashAnimator.Play("spawn", OnHitEffect);
        }
        else {
            if (m_lightPunchTween != null && m_lightPunchTween.IsActive()) {
                // Completes any running punch before starting a new one, so the scale returns to
                // rest instead of compounding.
                m_lightPunchTween.Kill(true);
            }

            m_flashTimer = 0f;
            m_flashOverlay.color = Color.white;
            m_lightPunchTween = m_flashOverlay.transform.DOPunchScale(Vector2.one * 0.2f, 0.2f, 1, 1f);
        }

        // Once charged, further hits add nothing until RemoveCharge resets the count.
        if (!isFullyCharged && chargesOnHit && chargeCount < maxHitsToFullCharge) {
            chargeCount++;
            if (chargeCount >= maxHitsToFullCharge) {
                isFullyCharged = true;
                m_animator.Play("charged");
            }
        }
    }

    private void OnSpawn() {
        TomUtils.SetActive(m_damager, true);
        m_animator.Play("idle");
    }

    private void OnHitEffect() {
        m_flashOverlay.color = Color.clear;
    }

}

/*
 * Shows a bound boss's health and armor on two sliders that tween toward the boss's current
 * values. init binds a boss and empties both bars, hiding the armor bar; animateFill then tweens
 * health over FILL_DURATION and, once animateSoulHealth has shown the armor bar, keeps that bar
 * updated too. Each bar's running tween is killed before a new one starts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BossHealthView : ViewComponent {
    public const float FILL_DURATION = 1f;

    public Slider m_healthBar;
    public Slider m_soulHealthBar;
    public Image m_healthFill;
    public Color m_invincibleColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private BossEntity m_boss;
    private Color m_fillColor;
    private Tweener m_healthTween;
    private Tweener m_soulHealthTween;

    public override void Initialize() {
        base.Initialize();
        // Captured here so setInvincibility(false) can restore the normal tint.
        m_fillColor = m_healthFill.color;
        m_healthBar.value = 0;
        m_soulHealthBar.value = 0;
        m_soulHealthBar.gameObject.SetActive(false);
    }

    public void init(BossEntity p_boss) {
        if (m_boss == p_boss) {
            return;
        }
        m_boss = p_boss;
        // At least 1, so a boss with 0 max health still gets a 0..1 range.
        m_healthBar.maxValue = Mathf.Max(1, p_boss.health.maxHealth);
        m_soulHealthBar.maxValue = Mathf.Max(1, p_boss.health.currentArmor);
        m_healthBar.value = 0;
        m_soulHealthBar.value = 0;
        m_soulHealthBar.gameObject.SetActive(false);
        setInvincibility(false);
    }

    public void animateFill() {
        if (m_boss == null) {
            return;
        }
        TweenUtility.Kill(m_healthTween, false);
        // The max only grows, so health above the first maximum still fits.
        m_healthBar.maxValue = Mathf.Max(m_healthBar.maxValue, m_boss.health.maxHealth);
        m_healthTween = m_healthBar.DOValue(m_boss.health.currentHealth, FILL_DURATION).SetEase(Ease.OutQuad);
        if (m_soulHealthBar.gameObject.activeSelf) {
            animateSoulHealth();
        }
    }

    public void animateSoulHealth() {
        if (m_boss == null) {
            return;
        }
        TweenUtility.Kill(m_soulHealthTween, false);
        int armor = m_boss.health.currentArmor;
        m_soulHealthBar.gameObject.SetActive(true);
        m_soulHealthBar.maxValue = Mathf.Max(m_soulHealthBar.maxValue, armor);
        m_soulHealthTween = m_soulHealthBar.DOValue(armor, FILL_DURATION).SetEase(Ease.OutQuad);
    }

    public void setInvincibility(bool p_invincible) {
        m_healthFill.color = p_invincible ? m_invincibleColor : m_fillColor;
    }
}

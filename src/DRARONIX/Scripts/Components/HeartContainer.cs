/*
 * Draws a health bar as a row of heart slots: first the regular hearts sized by max health, then
 * soul-heart slots sized by armor. It reads either a live Health or a HealthData snapshot, with
 * the live Health taking precedence, and updateHealthAnimated adds a punch-scale tween. OnHeal
 * also spawns heal effects for hearts and soul hearts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HeartContainer : ViewComponent {
	public Image[] m_hearts;
	//sprites of a slot holding 0 to 4 points
	public Sprite[] m_heartSprites;
	public Sprite[] m_soulHeartSprites;
	public HealthValueEffect m_heartPoints;

	Health m_health;
	HealthData m_healthData;
	Tweener m_punch;

	public void setHealth(Health p_health) {
		m_health = p_health;
		updateHealth();
	}

	public void updateHealth(HealthData p_health) {
		// Clearing the live Health makes the snapshot the source, since updateHealth checks
		// m_health first.
		m_health = null;
		m_healthData = p_health;
		updateHealth();
	}

	public void updateHealth() {
		if (m_health != null) show(m_health.maxHealth, m_health.currentHealth, m_health.currentArmor);
		else if (m_healthData != null) show(m_healthData.maxHealth, m_healthData.currentHealth, m_healthData.currentArmor);
	}

	void show(int p_maxHealth, int p_currentHealth, int p_currentArmor) {
		int l_points = GameSettings.HEART_HEALTH_VALUE;
		// Both counts round up; if HEART_HEALTH_VALUE were 4, a max of 10 gives 3 heart slots and
		// 5 armor gives 2 soul slots.
		int l_hearts = Mathf.CeilToInt(p_maxHealth / (float)l_points);
		int l_soulHearts = Mathf.CeilToInt(p_currentArmor / (float)l_points);
		for (int i = 0; i < m_hearts.Length; ++i) {
			bool l_soul = i >= l_hearts;
			// Each slot shows what is left after the slots before it, clamped to one heart;
			// continuing that example, 6 health fills slot 0 with 4, slot 1 with 2 and slot 2 with
			// 0.
			int l_filled = l_soul ? p_currentArmor - (i - l_hearts) * l_points : p_currentHealth - i * l_points;
			l_filled = Mathf.Clamp(l_filled, 0, l_points);
			Sprite[] l_sprites = l_soul ? m_soulHeartSprites : m_heartSprites;

			// Slots beyond hearts plus soul hearts are hidden, and more slots than m_hearts holds
			// are never shown.
			m_hearts[i].gameObject.SetActive(i < l_hearts + l_soulHearts);
			// The sprite is changed only when the sprite array has an entry for that fill value.
			if (l_filled < l_sprites.Length) m_hearts[i].sprite = l_sprites[l_filled];
		}

		if (m_heartPoints != null) {
			m_heartPoints.m_text.text = string.Format("{0}/{1}", p_currentHealth, p_maxHealth);
		}
	}

	public void updateHealthAnimated() {
		updateHealth();
		// Kill(true) completes the running punch so the scale returns to rest before the new punch
		// starts.
		if (m_punch != null && m_punch.IsActive()) m_punch.Kill(true);
		m_punch = transform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 6, 1f);
	}

	public void OnHeal(int p_hearts, int p_soulHearts) {
		updateHealthAnimated();
		// Initializes on demand when the effects controller is not yet set.
		if (m_effectsController == null) Initialize();
		if (p_hearts > 0) m_effectsController.SpawnHealthEffects(p_hearts, true);
		if (p_soulHearts > 0) m_effectsController.SpawnHealthEffects(p_soulHearts, false);
	}
}

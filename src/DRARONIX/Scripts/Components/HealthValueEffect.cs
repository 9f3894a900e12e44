/*
 * Floats a "+N" label for gained heart or soul-heart points: animate shows and tints it, then a
 * DOTween sequence raises it RISE units while fading it out over DURATION, and on completion puts
 * it back at its start height and hides it. ready stays false meanwhile.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class HealthValueEffect : ViewComponent {
	public const float DURATION = 1f;
	public const float RISE = 16f;

	public TextMeshProUGUI m_text;
	public Color m_heartColor = new Color(0.93f, 0.37f, 0.37f, 1f);
	public Color m_soulHeartColor = new Color(0.55f, 0.8f, 0.9f, 1f);

	bool m_ready;

	public bool ready {
		get { return m_ready; }
	}

	public override void Initialize() {
		base.Initialize();
		m_ready = true;
		gameObject.SetActive(false);
	}

	public void animateHeartPoints(int p_points) {
		animate(p_points, m_heartColor);
	}

	public void animateSoulHeartPoints(int p_points) {
		animate(p_points, m_soulHeartColor);
	}

	void animate(int p_points, Color p_color) {
		m_ready = false;
		gameObject.SetActive(true);
		m_text.text = string.Format("+{0}", p_points);
		// Setting the full colour also brings alpha back to 1 after the previous fade to 0.
		m_text.color = p_color;

		Sequence l_sequence = DOTween.Sequence();
		float l_startY = rect.anchoredPosition.y;
		l_sequence.Append(rect.DOAnchorPosY(l_startY + RISE, DURATION).SetEase(Ease.OutQuad));
		l_sequence.Join(m_text.DOFade(0f, DURATION).SetEase(Ease.InQuad));
		l_sequence.OnComplete(() => {
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, l_startY);
			m_ready = true;
			gameObject.SetActive(false);
		});
	}
}

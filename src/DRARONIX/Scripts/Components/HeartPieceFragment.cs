/*
 * Holds one heart fragment's state. setActive sets the flag and both alphas together and fades the
 * overlay out when turning on. The active setter and fade change only the flag, leaving alpha to
 * the caller or the tween.
 */
using UnityEngine;
using DG.Tweening;

public class HeartPieceFragment : ViewComponent {
	public CanvasGroup m_heartPiece;
	public CanvasGroup m_overlay;
	public RectTransform m_center;
	bool m_active;

	public bool active {
		get {
			return m_active;
		}
		set {
			m_active = value;
		}
	}

	public void setActive(bool p_active) {
		m_active = p_active;
		m_heartPiece.alpha = m_active ? 1:0;
		m_overlay.alpha = m_active ? 1:0;
		if (m_active) m_overlay.DOFade(0, 0.5f);
	}

	public Tweener fade() {
		m_active = false;
		return m_heartPiece.DOFade(0,0.5f);
	}
}

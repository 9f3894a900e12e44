/*
 * Animates one heart spirit: it rises from below the screen, bobs in place, shrinks so its missile
 * appears, then flies to a heart fragment, fills it and spawns an explosion. The methods that
 * return tweens are placed into an outside sequence in that order. Bobbing runs in Update from
 * arrival until the flight starts.
 */
using UnityEngine;
using DG.Tweening;

public class HeartPiece : ViewComponent {
	public RectTransform m_heartSpiritRect;
	public Transform m_missile;
	public Transform m_explosion;

	bool m_bob;
	float m_delta;

	public override void Initialize () {
		base.Initialize();
		m_bob = false;
		m_heartSpiritRect.localScale = Vector3.one;
		m_missile.gameObject.SetActive(false);
	}
	
	public void setupToMove() {
		// Places the rect half a screen plus half its own height below centre. For example, a
		// screen height of 1920 and a rect height of 200 give Y = -960 - 100 = -1060.
		float l_fromY = -m_viewController.targetScreenSize.y * 0.5f + -m_heartSpiritRect.sizeDelta.y * 0.5f;
		m_heartSpiritRect.anchoredPosition = new Vector2(0, l_fromY);
	}

	//tween
	public Tweener moveIntoPlace() {
		return m_heartSpiritRect.DOAnchorPosY(0f, 1f).SetEase(Ease.OutBack).OnComplete(startBobbing);
	}

	public void startBobbing() {
		m_bob = true;
		m_delta = 0f;
	}

	//tween
	public Tweener transformIntoSpirit() {
		return m_heartSpiritRect.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
			m_missile.gameObject.SetActive(true);
		});
	}

	//tween
	public Tweener fillHeartFragment(HeartPieceFragment p_fragment) {
		return m_heartSpiritRect.DOMove(p_fragment.m_center.position, 1f).SetEase(Ease.InBack).OnStart(()=>{
			m_bob = false;
		}).OnComplete(()=>{
			m_missile.gameObject.SetActive(false);
			p_fragment.setActive(true);
			explode();
		});
	}

	public void explode() {
		Transform l_explosion = Instantiate(m_explosion);
		l_explosion.position = m_heartSpiritRect.position;
		// The spawned explosion is destroyed one second after it is created, so repeated fills do
		// not accumulate instances.
		Destroy(l_explosion.gameObject,1f);
	}


	public void Update() {
		if (m_bob) {
			m_delta += Time.deltaTime;
			Vector2 l_anchoredPosition = m_heartSpiritRect.anchoredPosition;
			l_anchoredPosition.x = 0f;
			// Overwrites the whole anchored position each frame: x is pinned to 0 and y swings ±5
			// units at 3 radians per second, about 0.48 cycles a second.
			l_anchoredPosition.y = Mathf.Sin(m_delta*3f)*5f;
			m_heartSpiritRect.anchoredPosition = l_anchoredPosition;
		}
	}
}

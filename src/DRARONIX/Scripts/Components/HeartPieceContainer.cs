/*
 * Shows the player's saved heart spirits as fragments and plays the sequence that turns a full set
 * into a new heart. Initialize collects every HeartPieceFragment child, hides them all, then
 * lights as many as heartSpirits. HeartPieceContainerEffects uses getEmptyFragments to pick fill
 * targets and calls grantHeart once spirits reach three. grantHeart changes and saves the data at
 * once and returns a sequence: the missile grows, all fragments fade together, the missile shrinks
 * while the HUD's max health counts up, then the missile reappears by the health text, shrinks
 * away and is reset.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HeartPieceContainer : ViewComponent {
	public Transform m_missle;
	public Transform m_explosion;

	HeartPieceFragment[] m_fragments;

	Vector2 m_missleOrigin;

	public override void Initialize() {
		base.Initialize();
		// Kept so grantHeart can put the missile back here after moving it next to the health
		// text.
		m_missleOrigin = m_missle.position;
		m_missle.gameObject.SetActive(false);

		m_fragments = GetComponentsInChildren<HeartPieceFragment>();
		for (int i = 0; i < m_fragments.Length; ++i) {
			m_fragments[i].Initialize();
			m_fragments[i].setActive(false);
		}
		refresh();
	}

	public void refresh() {
		PlayerHeartData l_heartData = m_dataController.playerData.heartData;
		for (int i = 0; i < m_fragments.Length; ++i) {
			// Fragment i is lit only when i < heartSpirits, so two spirits light fragments 0 and
			// 1.
			m_fragments[i].setActive(i<l_heartData.heartSpirits);
		}
	}

	/// <summary>
	/// Gets the empty fragments. If there are fewer empty fragments than fragments requested, it will return as many empty slots as it can
	/// </summary>
	public HeartPieceFragment[] getEmptyFragments(int p_fragmentCount) {
		List<HeartPieceFragment> l_fragments = new List<HeartPieceFragment>();
		// Scans in child order, so empty slots come back lowest index first. The count check after
		// each fragment stops the scan as soon as enough are collected.
		for (int i = 0; i < m_fragments.Length; ++i) {
			if (!m_fragments[i].active) {
				l_fragments.Add(m_fragments[i]);
			}
			if (l_fragments.Count >= p_fragmentCount) break;
		}
		if (l_fragments.Count < p_fragmentCount) {
			DebugConsole.LogWarning("Couldn't get enough fragments");
		}
		return l_fragments.ToArray();
	}

	Tweener scaleMissile (float p_scale, float p_time) {
		// The tween scales only the parent. OnUpdate copies that scale onto each direct child
		// every frame.
		return m_missle.DOScale(p_scale, p_time).OnUpdate(()=>{
			for (int i = 0; i < m_missle.childCount; ++i) {
				m_missle.GetChild(i).localScale = m_missle.localScale;
			}
		});
	}

	void scaleMissile (float p_scale) {
		m_missle.localScale = new Vector3(p_scale, p_scale, p_scale);
		for (int i = 0; i < m_missle.childCount; ++i) {
			m_missle.GetChild(i).localScale = m_missle.localScale;
		}
	}

	public Sequence grantHeart(HeartContainer p_container) {
		MainMenuHud l_hud = m_viewController.getView<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);
		int l_maxHealthBeforeUpgrade = l_hud.m_healthData.maxHealth;
		int l_maxHealthAfterUpgrade = 0;
		PlayerHeartData l_heartData = m_dataController.playerData.heartData;
		// The data change and save happen immediately, before any animation plays.
		l_heartData.hearts++;
		l_heartData.heartSpirits = 0;
		m_dataController.Save();

		p_container.m_heartPoints.m_text.text = string.Format("<font=\"C&C_Info_Text_Font SDF\" material=\"C&C_Info_Text_Font SDF Rainbow\">{0}</font>", p_container.m_heartPoints.m_text.text);
		for (int i = 0; i < m_fragments.Length; ++i) {
			// Clears only the flags. The fragments stay visible until their fade tweens run.
			m_fragments[i].active = false;
		}

		Sequence l_sequence = DOTween.Sequence();
		// Starts the missile at zero scale so the first step grows it from nothing.
		scaleMissile(0);
		l_sequence.Append(scaleMissile(1,1f).SetEase(Ease.OutBack).OnStart(()=>{
			m_missle.gameObject.SetActive(true);
		}));
		for (int i = 0; i < m_fragments.Length; ++i) {
			// The first fade is appended after the missile grows, and the rest are joined to it,
			// so every fragment fades at the same time.
			if (i == 0) l_sequence.Append(m_fragments[i].fade());
			else l_sequence.Join(m_fragments[i].fade());
		}
		l_sequence.Append(scaleMissile(0,1).SetEase(Ease.InBack).OnComplete(()=>{
			// Refreshing the HUD here lets maxHealth pick up the new heart. The value before the
			// upgrade was captured when grantHeart was called.
			l_hud.refresh();
			l_maxHealthAfterUpgrade = l_hud.m_healthData.maxHealth;
			p_container.m_heartPoints.m_text.text = string.Format("<font=\"C&C_Info_Text_Font SDF\" material=\"C&C_Info_Text_Font SDF Rainbow\">{0}/{1}</font>", l_maxHealthBeforeUpgrade, l_maxHealthBeforeUpgrade);
			// Tweens the captured local toward the new maximum over 1.5 seconds and rewrites the
			// label on every update.
			DOTween.To(()=>l_maxHealthBeforeUpgrade, x=> l_maxHealthBeforeUpgrade = x, l_maxHealthAfterUpgrade, 1.5f).OnUpdate(()=>{
				p_container.m_heartPoints.m_text.text = string.Format("<font=\"C&C_Info_Text_Font SDF\" material=\"C&C_Info_Text_Font SDF Rainbow\">{0}/{1}</font>", l_maxHealthBeforeUpgrade, l_maxHealthBeforeUpgrade);
			});
		}));
		l_sequence.AppendInterval(0.1f);
		l_sequence.Append(scaleMissile(0.5f, 1f).SetEase(Ease.OutBack).OnStart(()=>{
			RectTransform l_textRect = p_container.m_heartPoints.m_text.rectTransform;
			Vector2 l_offset = new Vector2(0.5f,0f);
			// The target is the text's world position shifted 0.5 units along x.
			Vector2 l_targetPosition = (Vector2)l_textRect.position + l_offset;
			float l_y = l_textRect.anchoredPosition.y;
			// Bounces the text: it rises 3 units over 0.5s, then after a 0.5s delay drops back
			// with a bounce and refreshes the HUD.
			l_textRect.DOAnchorPosY(l_y+3f, 0.5f);
			l_textRect.DOAnchorPosY(l_y, 1f).SetEase(Ease.OutBounce).SetDelay(0.5f).OnComplete(l_hud.refresh);
			m_missle.position = l_targetPosition;
		}));
		l_sequence.Append(scaleMissile(0, 1f).SetEase(Ease.OutBack).OnComplete(()=>{
			// Restores the missile's origin, full scale and hidden state so the next grantHeart
			// starts the same way.
			m_missle.position = m_missleOrigin;
			scaleMissile(1);
			m_missle.gameObject.SetActive(false);
		}));

		return l_sequence;
	}
	
}

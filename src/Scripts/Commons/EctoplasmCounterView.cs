/*
 * Shows an ectoplasm total in a label. The total is either the current game's collected amount or
 * the player's saved total, and Update polls it every frame. createRewardFlow pauses that polling
 * and tweens the shown number to a given total after a one-second delay. It also starts a
 * coroutine that spawns one to five reward prefabs, which fly to the hit point. Each arrival snaps
 * the counter back to its origin, shakes it and plays a tally sound.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class EctoplasmCounterView : ViewComponent {
	public bool m_showsOnlyGameEctoplasmCollected;

	public TextMeshProUGUI m_ectoplasmValueLabel;
	public Transform m_hitPoint;
	public Transform m_rewardPrefab;

	int m_amount;
	bool m_update;

	Tweener m_increaseAmountTween, m_punchTween;

	Vector2 m_originPosition;

	// Use this for initialization
	void Start ()
	{
		Initialize ();

		m_update = true;
		m_originPosition = rect.position;

		if (m_showsOnlyGameEctoplasmCollected) {
			GameState state = m_gameController.gameState;
			m_amount = state.totalEctoplasmCollected;
		} else {
			PlayerData playerData = m_dataController.playerData;
			m_amount = playerData.ectoplasm;
		}

		refresh ();
	}

    public void Update()
    {
        if (m_update)
        {
            if (m_showsOnlyGameEctoplasmCollected)
            {
                GameState state = m_gameController.gameState;
                setAmount(state.totalEctoplasmCollected);
            }
            else
            {
                PlayerData playerData = m_dataController.playerData;
                setAmount(playerData.ectoplasm);
            }
        }
    }

    void setAmount (int p_target)
	{
		// Rewrites the label only when the value changes, not on every polled frame.
		if (m_amount != p_target) {
			m_amount = p_target;
			refresh ();
		}
	}

	void refresh ()
	{
		if (m_ectoplasmValueLabel) {
			// "N0" gives whole numbers with the culture's group separator, so 12345 shows as
			// 12,345 under an English culture.
			m_ectoplasmValueLabel.text = m_amount.ToString ("N0");
		}
	}

	public void createRewardFlow (int p_amount, int p_total, RectTransform p_startRect, bool p_updateAfterAnimation = true)
	{
		createRewardFlow (p_amount, p_total, p_startRect.position, p_updateAfterAnimation);
	}

	public void createRewardFlow (int p_amount, int p_total, Vector2 p_position, bool p_updateAfterAnimation = true)
	{
		// Polling is switched off so Update cannot overwrite m_amount while the tween drives it.
		// It comes back on only when the tween completes and p_updateAfterAnimation is true.
		if (m_increaseAmountTween == null || !m_increaseAmountTween.IsActive ()) {
			m_update = false;
			m_increaseAmountTween = DOTween.To (
				() => {
					return m_amount;
				},
					x => m_amount = x,
					p_total,
					1.0f
				).SetEase (Ease.Linear).SetDelay (1.0f).OnUpdate (refresh).OnComplete (
				() => {
					m_update = p_updateAfterAnimation;
				}
			);
		} else {
			// A running tween is retargeted rather than duplicated. It restarts from the currently
			// shown amount toward the new total, and each extra call adds half a second to its
			// duration.
			m_update = false;
			m_increaseAmountTween.ChangeValues (m_amount, p_total, m_increaseAmountTween.Duration () + 0.5f);
		}

		// Hop count is p_amount / 5, clamped to 1–5 and then floored. For example, 3 gives 0.6,
		// which clamps to 1 hop; 12 gives 2.4, so 2 hops; 40 gives 8, which clamps to 5 hops.
		int num_hops = Mathf.FloorToInt (Mathf.Clamp (p_amount / 5f, 1f, 5f));
		StartCoroutine (animateRewardFlow2 (num_hops, p_position));
	}

	IEnumerator animateRewardFlow2 (int p_prefabsToSpawn, Vector2 p_startPoint)
	{
		float maxDistance = 1.0f;
		float randSeconds = 0f;

		for (int i = 0; i < p_prefabsToSpawn; i++) {
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.01f, 0.1f));
			Transform reward = Instantiate (m_rewardPrefab);
			reward.SetParent (transform, false);
			reward.position = p_startPoint;

			Vector2 randomPoint = p_startPoint + UnityEngine.Random.insideUnitCircle * maxDistance;
			randSeconds = UnityEngine.Random.Range (0.25f, 0.5f);
			CurrencyParticle currencyParticle = reward.GetComponent<CurrencyParticle> ();
			currencyParticle.move (randomPoint, 0.5f, m_hitPoint.position, randSeconds, OnComplete);
		}
	}

	void OnComplete ()
	{
		if (m_punchTween != null && m_punchTween.IsActive ()) {
			m_punchTween.Kill (true);
		}

		// Resetting to the stored origin before each new punch keeps repeated arrivals from
		// drifting the counter.
		transform.position = m_originPosition;
		m_punchTween = transform.DOPunchPosition (Vector2.right, 0.1f, 10);

		AudioController.Play("Tally-Ecto");
	}
}

/*
 * Plays the reward animation for pending heart spirits from saved heart data. Each
 * fillHeartContainer pass takes only as many pending spirits as fit the current heart, up to
 * three. It builds one sequence: the background fades in, then each piece rises, turns into its
 * missile and flies to an empty fragment, staggered by 0.25s. Reaching three spirits grants a
 * heart. Spirits still pending make the sequence call fillHeartContainer again at its end;
 * otherwise the background fades out.
 */
using UnityEngine;
using DG.Tweening;

public class HeartPieceContainerEffects : ViewComponent {
	public HeartContainer m_heartContainer;
	public HeartPieceContainer m_heartPieceContainer;
	public CanvasGroup m_background;
	public RectTransform m_heartSpiritLayout;

	HeartPiece[] pieces;

	public override void Initialize() {
		base.Initialize();
		m_heartPieceContainer.Initialize();
		pieces = m_heartSpiritLayout.GetComponentsInChildren<HeartPiece>(true);
		m_heartSpiritLayout.gameObject.SetActive(false);
		fillHeartContainer();
	}

	public void fillHeartContainer() {
		PlayerHeartData l_heartData = m_dataController.playerData.heartData;
		if (l_heartData.heartSpiritsToBeAdded > 0) {
			int l_numSpirits = 0;
			int l_totalSpirits = l_heartData.heartSpirits + l_heartData.heartSpiritsToBeAdded;
			// Example: 2 spirits with 4 to add gives a total of 6 > 3, so 1 spirit plays in this
			// pass and 3 stay queued.
			if (l_totalSpirits > 3) l_numSpirits = 3 - l_heartData.heartSpirits;
			else l_numSpirits = l_heartData.heartSpiritsToBeAdded;
			l_heartData.heartSpiritsToBeAdded -= l_numSpirits;
			m_heartSpiritLayout.gameObject.SetActive(true);

			Sequence l_sequence = DOTween.Sequence();

			m_background.blocksRaycasts = true;
			m_background.interactable = true;
			float l_delay = 0.5f;
			// Inserted times count from the sequence start: rises begin at 0.75s, transformations
			// at 1.75s and fills at 2.25s, each following spirit 0.25s later.
			if (m_background.alpha < 1) l_sequence.Append(m_background.DOFade(1, 1f));
			for (int i = 0; i < pieces.Length; ++i) {
				// Every piece is reset and hidden, and only the first l_numSpirits are shown again
				// below.
				pieces[i].Initialize();
				pieces[i].setupToMove();
				pieces[i].gameObject.SetActive(false);
			}
			float l_spiritDelay = 0.25f;
			for (int i = 0; i < l_numSpirits; ++i) {

				pieces[i].gameObject.SetActive(true);
				l_sequence.Insert(l_delay + (l_spiritDelay*(i+1)), pieces[i].moveIntoPlace());
			}
			l_delay++;
			for (int i = 0; i < l_numSpirits; ++i) {
				
				pieces[i].gameObject.SetActive(true);
				l_sequence.Insert(l_delay + (l_spiritDelay*(i+1)), pieces[i].transformIntoSpirit());

			}
			l_delay += 0.5f;
			HeartPieceFragment[] l_emptyFragments = m_heartPieceContainer.getEmptyFragments(l_numSpirits);
			for (int i = 0; i < l_numSpirits; ++i) {
				pieces[i].gameObject.SetActive(true);
				l_sequence.Insert(l_delay + (l_spiritDelay*(i+1)), pieces[i].fillHeartFragment(l_emptyFragments[i]));
			}


			//update heart data
			l_heartData.heartSpirits += l_numSpirits;

			// Because this AppendCallback comes after the inserted tweens, the grant runs once
			// every fill has finished.
			if (l_heartData.heartSpirits >= 3) {
				l_sequence.AppendCallback(()=>{
					m_heartPieceContainer.grantHeart(m_heartContainer);
				});
				l_sequence.AppendInterval(1f);
			}

			// Each pass handles at most one heart's worth of spirits. The background stays up
			// between passes.
			if (l_heartData.heartSpiritsToBeAdded > 0) l_sequence.AppendCallback(fillHeartContainer);
			else {
				l_sequence.Append(m_background.DOFade(0, 1f).OnStart(()=>{
					m_background.blocksRaycasts = false;
					m_background.interactable = false;
				}));
			}
		}
	}

	
}

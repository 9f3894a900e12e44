/*
 * Slides a room banner down into its resting place, holds it for two seconds, then slides it back
 * up and hides it. Initialize stores the banner's laid-out anchored position as the target, so it
 * must run before playBannerIn. Each playBannerIn call starts the banner one banner-height up,
 * tweens it to the stored Y, then returns it to that height.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameDataEditor;
using DG.Tweening;

public class BannerContainer : ViewComponent {
	public CanvasGroup m_background;
	public RectTransform m_bannerRect;
	public Image m_bannerImage;
	public TextMeshProUGUI m_roomNameLabel;

	Vector2 m_bannerTargetPosition;

	public override void Initialize() {
		base.Initialize();
		m_background.alpha = 0;
		TomUtils.SetActive(m_bannerRect, false);
		m_roomNameLabel.text = "???";
		m_bannerTargetPosition = m_bannerRect.anchoredPosition;
	}

	public void playBannerIn (GDERoomData p_room) {
		float l_originalY = m_bannerTargetPosition.y;
		float l_height = m_bannerRect.sizeDelta.y;
		m_bannerRect.anchoredPosition = new Vector2(0, l_height);
		TomUtils.SetActive(m_bannerRect, true);
		m_bannerImage.sprite = ResourceManager.GetIcon(p_room.banner);
		m_roomNameLabel.text = p_room.name.ToUpper();

		Sequence l_sequence = DOTween.Sequence();
		l_sequence.Append(m_bannerRect.DOAnchorPosY(l_originalY,0.5f).SetEase(Ease.OutBack));
		l_sequence.AppendInterval(2f);
		l_sequence.Append(m_bannerRect.DOAnchorPosY(l_height,0.5f).SetEase(Ease.InBack));
		l_sequence.OnComplete(()=>{
			TomUtils.SetActive(m_bannerRect, false);
		});
	}
}

/*
 * Popup that shows the souls collected this game beside the doubled amount, scaling its content in
 * on open and back out on close. Labels are filled once in Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class DoubleSoulsPopup : ViewComponent
{
    public CanvasGroup m_background;
    public RectTransform m_content;
    public Button m_exitButton;
    public TextMeshProUGUI m_soulsCollected;
    public TextMeshProUGUI m_soulsDoubled;

    public override void Initialize() {
		base.Initialize();
		this.m_soulsCollected.text = this.m_gameController.gameState.totalSoulsCollected.ToString("N0");
        // Multiplying by 2f gives a float; "N0" prints it rounded with group separators, e.g. 1500
        // shows "3,000".
        this.m_soulsDoubled.text = (this.m_gameController.gameState.totalSoulsCollected * 2f).ToString("N0");
    }

	public void open() {
		this.gameObject.SetActive(true);

		// Animate in.
		this.m_background.alpha = 0;
		this.m_background.DOFade(1.0f, 0.5f);

		this.m_content.localScale = Vector3.zero;
		this.m_content.DOScale(1.0f, 1.0f).SetEase(Ease.OutElastic).OnComplete(()=>{
			// The exit listener is added only after the entrance animation and removed in close,
			// so repeated opens do not stack listeners.
			this.m_exitButton.onClick.AddListener(this.close);
		});
	}

	public void close() {
		this.m_exitButton.onClick.RemoveListener(this.close);

		// Animate out.
		this.m_background.DOFade(0, 0.5f);
		this.m_content.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
			// Deactivated only after the shrink finishes, so the exit animation stays visible.
			this.gameObject.SetActive(false);
		});
	}
}

/*
 * Runs a bottom-anchored panel with two mutually exclusive windows, one for a flashlight upgrade's
 * description and one for its upgrade description, sharing a single exit button that moves between
 * them. Initialize hides both windows, makes the canvas ignore input and hooks up the exit button.
 * setInfo and setUpgradeInfo look up the upgrade record, fill the label and enable input. If the
 * other window is already open they swap at once; otherwise the window slides up from one height
 * below its resting place. hide disables input and slides any open window back down, deactivating
 * it when the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameDataEditor;

using DG.Tweening;

public class FlashlightInfoWindow : ViewComponent {

    /// <summary>
    /// These timings are also used by FlashlightSign for its star animation.
    /// </summary>
    public const float ANIMATION_DELAY = 1.0f;
    public const float ANIMATION_SHORT_DELAY = 0.5f;

    public CanvasGroup m_mainCanvas;

    public RectTransform m_infoWindow;
    public TextMeshProUGUI m_infoLabel;

    public RectTransform m_upgradeWindow;
    public TextMeshProUGUI m_upgradeLabel;

    public Button m_exitButton;

    /// <summary>
    /// Each handle is kept so a new show or hide can kill a running tween instead of having two
    /// tweens move the same window.
    /// </summary>
    private Tweener m_infoTween;
    private Tweener m_upgradeTween;

    /// <summary>
    /// The empty default delegate lets OnExit raise Exit when nobody has subscribed.
    /// </summary>
    public event System.Action Exit = delegate { };


    private Vector2 exitButtonPos;
    public override void Initialize() {
        base.Initialize();
        if(iPhoneX) {
            rect.anchoredPosition = new Vector2(0f, 10f);
        }
        // A canvas with both windows hidden must not catch clicks meant for the page underneath.
        m_mainCanvas.blocksRaycasts = false;
        m_mainCanvas.interactable = false;

        TomUtils.SetActive(m_infoWindow, false);
        TomUtils.SetActive(m_upgradeWindow, false);
        m_exitButton.onClick.AddListener(OnExit);

        // The button lives in whichever window is showing, so setInfo and setUpgradeInfo reparent
        // it and reset this position.
        m_exitButton.transform.SetParent(m_infoWindow.transform, false);
        exitButtonPos = new Vector2(0f, 10f);
        TomUtils.getRect(m_exitButton).anchoredPosition = exitButtonPos;
    }

    /// <summary>
    /// Listeners get Exit before the hide animation starts.
    /// </summary>
    private void OnExit() {
        Exit();
        hide();
    }

    public void hide() {
        m_mainCanvas.interactable = false;
        m_mainCanvas.blocksRaycasts = false;

        // Only windows that are currently active are animated, so hiding twice does not restart a
        // finished slide.
        if(TomUtils.isActive(m_infoWindow)) {
            if(m_infoTween != null && m_infoTween.IsActive()) {
                m_infoTween.Kill();
            }

            // Moves the window down by its own height, for example to y = -300 for a height of
            // 300, accelerating out with InBack, and deactivates it when done.
            m_infoTween = m_infoWindow.DOAnchorPosY(-m_infoWindow.sizeDelta.y, ANIMATION_SHORT_DELAY).SetEase(Ease.InBack).OnComplete(() => {
                TomUtils.SetActive(m_infoWindow, false);
            });
        }

        if(TomUtils.isActive(m_upgradeWindow)) {
            if(m_upgradeTween != null && m_upgradeTween.IsActive()) {
                m_upgradeTween.Kill();
            }

            m_upgradeTween = m_upgradeWindow.DOAnchorPosY(-m_upgradeWindow.sizeDelta.y, ANIMATION_SHORT_DELAY).SetEase(Ease.InBack).OnComplete(() => {
                TomUtils.SetActive(m_upgradeWindow, false);
            });
        }
    }

    public void setInfo(string p_flashlightId, int p_level) {
        m_mainCanvas.interactable = true;
        m_mainCanvas.blocksRaycasts = true;

        GDEFlashlightUpgradesData flashlightUpgradeData = FlashlightUtils.getFlashlightUpgrade(p_flashlightId, p_level);

        // Kills a slide already in progress so the new position below is not overridden.
        if(m_infoTween != null && m_infoTween.IsActive()) {
            m_infoTween.Kill();
        }

        m_infoLabel.text = flashlightUpgradeData.description;

        m_exitButton.transform.SetParent(m_infoWindow.transform, false);
        TomUtils.getRect(m_exitButton).anchoredPosition = exitButtonPos;
        // Switching from the upgrade window swaps instantly at rest; only a fresh open slides in
        // over ANIMATION_DELAY with an OutBack overshoot.
        if(TomUtils.isActive(m_upgradeWindow)) {
            TomUtils.SetActive(m_upgradeWindow, false);
            TomUtils.SetActive(m_infoWindow, true);
            m_infoWindow.anchoredPosition = Vector2.zero;

        } else {
            TomUtils.SetActive(m_infoWindow, true);
            m_infoWindow.anchoredPosition = new Vector2(0f, -m_infoWindow.sizeDelta.y);
            m_infoTween = m_infoWindow.DOAnchorPosY(0f, ANIMATION_DELAY).SetEase(Ease.OutBack);
        }
    }

    public void setUpgradeInfo(string p_flashlightId, int p_level) {
        m_mainCanvas.interactable = true;
        m_mainCanvas.blocksRaycasts = true;

        GDEFlashlightUpgradesData flashlightUpgradeData = FlashlightUtils.getFlashlightUpgrade(p_flashlightId, p_level);

        if(m_upgradeTween != null && m_upgradeTween.IsActive()) {
            m_upgradeTween.Kill();
        }

        m_upgradeLabel.text = flashlightUpgradeData.upgradeDescription;

        m_exitButton.transform.SetParent(m_upgradeWindow.transform, false);
        TomUtils.getRect(m_exitButton).anchoredPosition = exitButtonPos;
        // Mirror of setInfo: an open info window is swapped out at once, otherwise the upgrade
        // window slides up.
        if(TomUtils.isActive(m_infoWindow)) {
            TomUtils.SetActive(m_infoWindow, false);
            TomUtils.SetActive(m_upgradeWindow, true);
            m_upgradeWindow.anchoredPosition = Vector2.zero;
        } else {
            TomUtils.SetActive(m_upgradeWindow, true);
            m_upgradeWindow.anchoredPosition = new Vector2(0f, -m_infoWindow.sizeDelta.y);
            m_upgradeTween = m_upgradeWindow.DOAnchorPosY(0f, ANIMATION_DELAY).SetEase(Ease.OutBack);
        }
    }
}

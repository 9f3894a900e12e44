/*
 * Slides a popup's panel up from below the screen as its backdrop fades in, and back down as the
 * backdrop fades out, running the base close only once that fade ends; the close button and a back
 * press both go through OnCloseButton.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WhatsNewPopup : CnCView
{
    public const float ANIMATION_TIME = 1.0f;

    #region prefab variables

    public Button m_closeButton;
    public RectTransform m_container;
    public CanvasGroup m_background;

    #endregion prefab variables

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);
        m_closeButton.onClick.AddListener(OnCloseButton);
    }

    public override void open()
    {
        float yPos = m_container.anchoredPosition.y;
        m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, getOutYPos());
        m_background.alpha = 0;

        m_container.DOAnchorPosY(yPos, ANIMATION_TIME).SetEase(Ease.OutBack);
        m_background.DOFade(1, ANIMATION_TIME);
    }

    public override void update(float p_delta)
    {
        if (backButtonPressed)
        {
            OnCloseButton();
        }
    }

    public override void close()
    {
        // Open reads the panel's current Y as its resting spot, so that Y is put back once the
        // panel is hidden, or the next open would stop off-screen.
        float yPos = m_container.anchoredPosition.y;
        m_container.DOAnchorPosY(getOutYPos(), ANIMATION_TIME).SetEase(Ease.InCubic);
        m_background.DOFade(0, ANIMATION_TIME).OnComplete(() =>
        {
            m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, yPos);
            base.close();
        });
    }

    private float getOutYPos()
    {
        // Half the target screen height plus half the panel height, negated: e.g. 1920 and 800
        // give -(960 + 400) = -1360.
        return -(m_viewController.targetScreenSize.y * 0.5f + m_container.sizeDelta.y * 0.5f);
    }

    private void OnCloseButton()
    {
        AudioController.Play("click");
        m_viewController.close(ViewDefinition.WHATS_NEW_SCREEN);
    }
}

/*
 * Announces a new version: the panel slides up from below the screen while the background fades
 * in, and a message bobs up and down in a loop. Its buttons open external links. close stops any
 * open tweens still running, slides the panel back out and fades the background. Only after the
 * fade completes does it call the base close.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NewVersionPopup : CnCView
{
    public const float ANIMATION_TIME = 1.0f;

    #region prefab variables

    public Button m_updateButton;
    public RectTransform m_container;
    public CanvasGroup m_background;
    public Button m_discordButton;
    public RectTransform joinDiscordMessage;

    #endregion prefab variables
    private Tweener m_containerMove;
    private Tweener m_backgroundFade;

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);
        m_updateButton.onClick.AddListener(OnUpdateButtonClicked);
        m_discordButton.onClick.AddListener(OnDiscordButton);
    }

    public override void open()
    {
        // Bobs the message 4 units up and back, forever, in yoyo mode.
        joinDiscordMessage.DOAnchorPosY(joinDiscordMessage.anchoredPosition.y + 4, 1.0f).SetLoops(-1, LoopType.Yoyo);

        // The container's authored position is stored as the slide target before the container is
        // moved off-screen.
        float yPos = m_container.anchoredPosition.y;
        m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, getOutYPos());
        m_background.alpha = 0;

        m_containerMove = m_container.DOAnchorPosY(yPos, ANIMATION_TIME).SetEase(Ease.OutBack);
        m_backgroundFade = m_background.DOFade(1, ANIMATION_TIME);
    }

    private void OnDiscordButton()
    {
        Application.OpenURL("https://discordapp.com/invite/examplecommunity");
    }

    public override void close()
    {
        // Running open tweens are killed so they do not fight the closing tweens over the same
        // position and alpha.
        if (m_containerMove != null && m_containerMove.IsActive()) m_containerMove.Kill();
        if (m_backgroundFade != null && m_backgroundFade.IsActive()) m_backgroundFade.Kill();
        m_discordButton.onClick.RemoveListener(OnDiscordButton);
        m_container.DOAnchorPosY(getOutYPos(), ANIMATION_TIME).SetEase(Ease.InCubic);
        m_background.DOFade(0, ANIMATION_TIME).OnComplete(base.close);
    }

    /// <summary>
    /// Returns the y just below the screen. Example: a target screen height of 320 and a container
    /// height of 200 give -(160 + 100) = -260.
    /// </summary>
    private float getOutYPos()
    {
        float closePos = m_viewController.targetScreenSize.y * 0.5f;
        closePos += m_container.sizeDelta.y * 0.5f;

        return -closePos;
    }

    public void OnUpdateButtonClicked()
    {
        Application.OpenURL("https://update.example/download");
    }
}

/*
 * Runs a sign-up popup that slides up from below the screen while its background fades in. Its
 * login button opens the account screen on the create-account dialogue and subscribes to that
 * screen's Exit. After that Exit, Update waits until the data controller reports loaded data and
 * then closes the popup and raises its own Exit. The exit button closes the popup at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SolvavanAccountSignUpPopup : CnCView
{
    public const float ANIMATION_TIME = 1.0f;

    public Button m_exitButton;
    public Button m_loginButton;
    public RectTransform m_container;
    public CanvasGroup m_background;

    private Tweener m_containerMove;
    private Tweener m_backgroundFade;

    /// <summary>
    /// Set once the account screen exits; Update then waits for dataLoaded before closing the
    /// popup.
    /// </summary>
    private bool m_shouldExit;

    public event System.Action Exit = delegate { };

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        m_exitButton.onClick.AddListener(OnClose);
        m_loginButton.onClick.AddListener(OnLogin);

        m_shouldExit = false;
    }

    private void OnExit()
    {
        m_shouldExit = true;
    }

    private void OnClose()
    {
        m_shouldExit = false;
        // Clearing the flag first means Update cannot call OnClose a second time on later frames.
        m_viewController.close(ViewDefinition.VALROVEL_ACCOUNT_SIGN_UP);

        Exit();
    }

    private void OnLogin()
    {
        // Reset before the account screen opens, so a stale true value cannot close this popup
        // before the new account data has loaded.
        m_dataController.dataLoaded = false;
        SolvavanAccountScreen screen = m_viewController.open<SolvavanAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_SCREEN);
        screen.Exit += OnExit;
        screen.showCreateAccountDialogue(false);
    }

    private void Update()
    {
        if (m_shouldExit)
        {
            if (m_dataController.dataLoaded)
            {
                OnClose();
            }
        }
    }

    public override void open()
    {
        // The container's layout position is stored as the slide target before it is moved off
        // screen.
        float originalPos = m_container.anchoredPosition.y;

        m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, getOutYPos());
        m_background.alpha = 0.0f;

        m_containerMove = m_container.DOAnchorPosY(originalPos, ANIMATION_TIME).SetEase(Ease.OutBack);
        m_backgroundFade = m_background.DOFade(1.0f, 1.0f);
    }

    /// <summary>
    /// Any opening tweens still running are killed so they do not fight the closing slide. The base
    /// close runs only after the 1 s fade-out ends.
    /// </summary>
    public override void close()
    {
        if (m_containerMove != null && m_containerMove.IsActive())
        {
            m_containerMove.Kill();
        }

        if (m_backgroundFade != null && m_backgroundFade.IsActive())
        {
            m_backgroundFade.Kill();
        }

        m_container.DOAnchorPosY(getOutYPos(), ANIMATION_TIME).SetEase(Ease.InBack);
        m_background.DOFade(0.0f, ANIMATION_TIME).OnComplete(base.close);
    }

    /// <summary>
    /// Half the target screen height plus half the container height, made negative. For a 1920-high
    /// screen and a 600-high container this gives -1260.
    /// </summary>
    private float getOutYPos()
    {
        return -(m_viewController.targetScreenSize.y * 0.5f + m_container.sizeDelta.y * 0.5f);
    }
}

/*
 * Runs the sign-in panel. Initialize sets up the email and password fields and hooks five buttons
 * (exit, switch to create account, login, privacy policy, forgot password), and each button only
 * re-raises its own event for an outside listener. A PlayFab error passed to OnError sets the
 * label text, shakes the container and marks both fields as errors. Selecting either field clears
 * the marks and hides the label. This only works once Initialize has run.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using NaughtyAttributes;
using DG.Tweening;

public class SolvavanAccountLoginView : ViewComponent
{
    #region Variables

    [BoxGroup("EXTERNAL")] public RectTransform m_container = null;
    [BoxGroup("EXTERNAL")] public Button m_exitButton = null;
    [BoxGroup("EXTERNAL")] public Button m_switchToCreateAccount = null; 
    [BoxGroup("EXTERNAL")] public SolvavanInputField m_emailField = null;
    [BoxGroup("EXTERNAL")] public SolvavanInputField m_passwordField = null;
    [BoxGroup("EXTERNAL")] public Button m_forgotPasswordField = null;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_errorLabel = null;
    [BoxGroup("EXTERNAL")] public Button m_loginButton = null;
    [BoxGroup("EXTERNAL")] public Button m_privacyPolicyButton = null;

    /// <summary>
    /// Tween from the latest error shake. It is kept so a later error can complete it before a new
    /// shake starts.
    /// </summary>
    private Tweener m_errorShake = null;

    /// <summary>
    /// Each event starts as an empty delegate, so the button handlers can raise it without a null
    /// check.
    /// </summary>
    public event Action Exit = delegate { };
    public event Action PrivacyPolicy = delegate { };
    public event Action SwitchToCreateAccount = delegate { };
    public event Action Login = delegate { };
    public event Action ForgotPassword = delegate { };

    #endregion

    // -----
    // SETUP
    // -----

    public override void Initialize()
    {
        base.Initialize();

        m_emailField.Initialize();
        m_passwordField.Initialize();

        m_emailField.Selected += OnLabelSelected;
        m_passwordField.Selected += OnLabelSelected;

        TomUtils.SetActive(m_errorLabel, false);
        m_switchToCreateAccount.onClick.AddListener(OnSwitchToCreateAccount);
        m_loginButton.onClick.AddListener(OnLogin);
        m_privacyPolicyButton.onClick.AddListener(OnPrivacyPolicy);
        m_exitButton.onClick.AddListener(OnExit);
        m_forgotPasswordField.onClick.AddListener(OnForgotPassword);
    }

    // ---------
    // BEHAVIORS
    // ---------

    public void OnError(PlayFab.PlayFabError p_error)
    {
        // Unity reports a destroyed component as equal to null, so an error callback that arrives
        // late does nothing.
        if (this == null)
            return;

        // An inactive panel does not show errors, so the label and shake stay untouched.
        if (!gameObject.activeSelf)
            return;
        
        // Kill(true) jumps the old shake to its end before removing it, so two shakes never run on
        // the container at once.
        if (m_errorShake != null && m_errorShake.IsActive())
            m_errorShake.Kill(true);

        if (p_error.Error == PlayFab.PlayFabErrorCode.AccountNotFound)
        {
            m_errorLabel.text = "INCORRECT USERNAME OR PASSWORD.\n<color=white>TRY AGAIN.";
        }
        else if (p_error.Error == PlayFab.PlayFabErrorCode.InvalidEmailOrPassword)
        {
            m_errorLabel.text = "INCORRECT USERNAME OR PASSWORD.\n<color=white>TRY AGAIN.";
        }
        else
        {
            m_errorLabel.text = string.Format("UNKNOWN ERROR: {0}", p_error.Error);
        }

        m_container.anchoredPosition = Vector2.zero;
        // The shake lasts 0.5 seconds with strength 32 along x only, 10 vibrations, no randomness,
        // no snapping and no fade.
        m_errorShake = m_container.DOShakeAnchorPos(0.5f, Vector2.right * 32, 10, 0f, false, false);
        m_emailField.showError();
        m_passwordField.showError();

        TomUtils.SetActive(m_errorLabel, true);
    }

    /// <summary>
    /// Both fields share this handler, so selecting either one resets both fields and hides the
    /// error label.
    /// </summary>
    private void OnLabelSelected()
    {
        m_emailField.setToNormal();
        m_passwordField.setToNormal();
        TomUtils.SetActive(m_errorLabel, false);
    }

    private void OnLogin()
    {
        Login();
    }

    private void OnSwitchToCreateAccount()
    {
        SwitchToCreateAccount();
    }

    private void OnPrivacyPolicy()
    {
        PrivacyPolicy();
    }

    private void OnExit()
    {
        Exit();
    }

    private void OnForgotPassword()
    {
        ForgotPassword();
    }
}

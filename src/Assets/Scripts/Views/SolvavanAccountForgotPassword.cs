/*
 * Runs the forgot-password panel. Initialize sets up the email field and hooks the exit,
 * privacy-policy and reset buttons, and each button only re-raises a matching C# event for an
 * outside listener to handle. A PlayFab error passed to OnError writes a message, shakes the
 * container sideways and puts the email field in its error state. Selecting the field again clears
 * that state and the label. Initialize has to run first, since it hides the label and subscribes
 * to the field.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;
using DG.Tweening;
using System;

public class SolvavanAccountForgotPassword : ViewComponent
{
    #region Variables

    [BoxGroup("EXTERNAL")] public RectTransform m_container = null;
    [BoxGroup("EXTERNAL")] public Button m_exitButton = null;
    [BoxGroup("EXTERNAL")] public SolvavanInputField m_emailField = null;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_errorLabel = null;
    [BoxGroup("EXTERNAL")] public Button m_resetPasswordButton = null;
    [BoxGroup("EXTERNAL")] public Button m_privacyPolicyButton = null;

    /// <summary>
    /// Holds the shake started by the last OnError, so the next error can end it before starting a
    /// new one.
    /// </summary>
    private Tweener m_errorShake = null;

    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers does not throw.
    /// </summary>
    public event Action Exit = delegate { };
    public event Action PrivacyPolicy = delegate { };
    public event Action ResetPassword = delegate { };

    #endregion

    // -----
    // SETUP
    // -----

    public override void Initialize()
    {
        base.Initialize();

        m_emailField.Initialize();
        m_emailField.Selected += OnLabelSelected;
        TomUtils.SetActive(m_errorLabel, false);
        m_exitButton.onClick.AddListener(OnExit);
        m_privacyPolicyButton.onClick.AddListener(OnPrivacyPolicy);
        m_resetPasswordButton.onClick.AddListener(OnResetPassword);
    }

    // ---------
    // BEHAVIORS
    // ---------

    public void OnError(PlayFab.PlayFabError p_error)
    {
        // Unity's overloaded equality treats a destroyed component as null, so an error that
        // arrives after the view is gone is ignored.
        if (this == null)
            return;

        if (!gameObject.activeSelf)
            return;

        // Kill(true) completes the running shake before killing it, so the container is not left
        // partway through the shake.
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

        // Resetting the position to zero makes every shake move around the same resting point.
        m_container.anchoredPosition = Vector2.zero;
        m_errorShake = m_container.DOShakeAnchorPos(0.5f, Vector2.right * 32, 10, 0f, false, false);
        m_emailField.showError();

        TomUtils.SetActive(m_errorLabel, true);
    }

    /// <summary>
    /// Runs when the email field is selected. It clears the error look so the user can retype
    /// without the old message showing.
    /// </summary>
    private void OnLabelSelected()
    {
        m_emailField.setToNormal();
        TomUtils.SetActive(m_errorLabel, false);
    }

    private void OnResetPassword()
    {
        ResetPassword();
    }

    private void OnPrivacyPolicy()
    {
        PrivacyPolicy();
    }

    private void OnExit()
    {
        Exit();
    }
}

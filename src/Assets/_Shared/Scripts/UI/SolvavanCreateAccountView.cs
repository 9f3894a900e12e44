/*
 * Implements the account-creation form, made of username, email and password fields plus several
 * buttons. Initialize has to be called once to set up the three input fields and connect their
 * selection events and the button listeners. Button clicks are passed on as the Exit, HasAccount,
 * PrivacyPolicy and CreateAccount events. Account creation itself is left to subscribers, which
 * report failures back through OnError. OnError turns a PlayFab error code into a message, shakes
 * the container and marks all fields red. Selecting any field clears that error state again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using DG.Tweening;

public class SolvavanCreateAccountView : ViewComponent
{
	public RectTransform m_container;
	public Button m_exitButton;
	public Button m_hasAccountButton;
	public SolvavanInputField m_userNameField;
	public SolvavanInputField m_emailField;
	public SolvavanInputField m_passwordField;
	public TextMeshProUGUI m_errorLabel;
	public Button m_createAccountButton;
	public Button m_privacyPolicyButton;

    /// <summary>
    /// This keeps the last shake tween so a new error can kill it before starting another.
    /// </summary>
    private DG.Tweening.Tweener m_errorShake;

	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/
	
	public event Action Exit = delegate{};
	public event Action HasAccount = delegate{};
	public event Action PrivacyPolicy = delegate{};
	public event Action CreateAccount = delegate{};

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public override void Initialize()
	{
		// init
		base.Initialize();

		// component references
		m_userNameField.Initialize();
		m_emailField.Initialize();
		m_passwordField.Initialize();

		// listeners
		m_userNameField.Selected += OnLabelSelected;
		m_emailField.Selected += OnLabelSelected;
		m_passwordField.Selected += OnLabelSelected;

		TomUtils.SetActive(m_errorLabel, false);
		m_hasAccountButton.onClick.AddListener(OnHasAccount);
		m_createAccountButton.onClick.AddListener(OnCreateAccount);
		m_privacyPolicyButton.onClick.AddListener(OnPrivacyPolicy);
		m_exitButton.onClick.AddListener(OnExit);
	}

	/// <summary>
	/// This handler fits the shape of a PlayFab error callback and may arrive after the view has
	/// been closed.
	/// </summary>
	public void OnError( PlayFabError p_error )
	{
		// Failsafe
		if ( null == this ) return;
		if ( null == this.gameObject || false == this.gameObject.activeSelf ) return;
		
		// Stop any previous animation
		if ( null != m_errorShake && m_errorShake.IsActive() ) {
			// Kill(true) completes the old shake before killing it, and the anchored position is
			// then reset to zero below before the new shake starts.
			m_errorShake.Kill(true);
		}
		
		// Several codes share one message. The "<color=white>" tag is TextMeshPro rich text that
		// shows the "TRY AGAIN." line in white.
		if ( null == p_error )
			m_errorLabel.text = string.Format("UNKNOWN ERROR: {0}", "???" );
        else if( p_error.Error == PlayFabErrorCode.EmailAddressNotAvailable )
            m_errorLabel.text = "EMAIL ADDRESS NOT AVAILABLE.\n<color=white>TRY AGAIN.";
        else if( p_error.Error == PlayFabErrorCode.InvalidEmailAddress )
            m_errorLabel.text = "EMAIL ADDRESS NOT AVAILABLE.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.InvalidPassword )
			m_errorLabel.text = "NOT A VALID PASSWORD.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.InvalidUsername )
			m_errorLabel.text = "USERNAME NOT AVAILABLE.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.NameNotAvailable )
			m_errorLabel.text = "USERNAME NOT AVAILABLE.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.ProfaneDisplayName )
			m_errorLabel.text = "USERNAME NOT AVAILABLE.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.UsernameNotAvailable )
			m_errorLabel.text = "USERNAME NOT AVAILABLE.\n<color=white>TRY AGAIN.";
		else if( p_error.Error == PlayFabErrorCode.InvalidParams )
			m_errorLabel.text = "ALL FIELDS ARE REQUIRED.\n<color=white>TRY AGAIN.";
		else
			m_errorLabel.text = string.Format("UNKNOWN ERROR: {0}", p_error.Error );

		// The error is cast to object so both branches of the conditional have the same type.
		DebugConsole.LogFormat( "Error = {0}", null != p_error ? (object)p_error.Error : "???" );
		// Play shake animation
        m_container.anchoredPosition = Vector2.zero;
        // The strength is 32 on x only and randomness is 0, so the container shakes horizontally
        // for 0.5 s with vibrato 10.
        m_errorShake = m_container.DOShakeAnchorPos(0.5f, Vector2.right * 32, 10, 0, false, false);

		// display input field errors
		m_userNameField.showError();
		m_emailField.showError();
		m_passwordField.showError();

		// display error label
		TomUtils.SetActive(m_errorLabel, true);
	}

	/*============================================================================*/
	/* PRIVATE                                                                    */
	/*============================================================================*/

	private void OnLabelSelected() 
	{
		m_userNameField.setToNormal();
		m_emailField.setToNormal();
		m_passwordField.setToNormal();

		// hide error label
		TomUtils.SetActive(m_errorLabel, false);
	}

	/*============================================================================*/
	/* EVENTS                                                                     */
	/*============================================================================*/

	private void OnHasAccount() 
    {
        HasAccount();
    }

	private void OnCreateAccount() 
    {
        CreateAccount();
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

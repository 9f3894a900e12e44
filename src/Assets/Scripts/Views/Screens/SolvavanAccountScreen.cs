/*
 * Runs the account screen that holds three sub-views: create account, login and forgot password.
 * It keeps exactly one of them active at a time and turns their button events into PlayFab calls
 * or data-controller calls. Registration and password recovery call PlayFabClientAPI directly.
 * Login goes through the data controller's LoginSolvavanAccount, with this screen briefly
 * subscribed to LoadComplete and Error. Results go out through the RegisterPlayFabUser, Error and
 * Exit events. initialize must run before any sub-view raises an event, because that is where the
 * handlers are connected.
 */
using UnityEngine;
using UnityEngine.UI;

using PlayFab;
using PlayFab.ClientModels;

public class SolvavanAccountScreen : CnCView
{
    public SolvavanAccountLoginView m_login;
    public SolvavanCreateAccountView m_createAccount;
    public SolvavanAccountForgotPassword m_forgotPassword;

    /// <summary>
    /// The events start with empty delegates so they can be raised without null checks even when
    /// nobody has subscribed.
    /// </summary>
    public event System.Action<RegisterPlayFabUserResult> RegisterPlayFabUser = delegate { };
    public event System.Action<PlayFabError> Error = delegate { };

    public event System.Action Exit = delegate { };

    /// <summary>
    /// Each sub-view is initialized before its events are hooked up, so the subscriptions are made
    /// on views that are ready.
    /// </summary>
    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        m_createAccount.Initialize();
        m_login.Initialize();
        m_forgotPassword.Initialize();

        m_createAccount.Exit += OnExit;
        m_createAccount.HasAccount += OnHasAccount;
        m_createAccount.PrivacyPolicy += OnPrivacyPolicy;
        m_createAccount.CreateAccount += OnCreateAccount;

        m_login.Exit += OnExit;
        m_login.Login += OnLogin;
        m_login.PrivacyPolicy += OnPrivacyPolicy;
        m_login.SwitchToCreateAccount += SwitchToCreateAccount;
        m_login.ForgotPassword += OnForgotPassword;

        // Leaving the forgot-password view returns to the login dialogue instead of closing the
        // whole screen.
        m_forgotPassword.Exit += OnHasAccount;
        m_forgotPassword.PrivacyPolicy += OnPrivacyPolicy;
        m_forgotPassword.ResetPassword += OnResetPassword;
    }

    /// <summary>
    /// Both branches set the same state, so either value of p_animate leaves only the
    /// create-account view active.
    /// </summary>
    public void showCreateAccountDialogue(bool p_animate)
    {
        if (!p_animate)
        {
            TomUtils.SetActive(m_createAccount, true);
            TomUtils.SetActive(m_login, false);
            TomUtils.SetActive(m_forgotPassword, false);
        }
        else
        {
            TomUtils.SetActive(m_createAccount, true);
            TomUtils.SetActive(m_login, false);
            TomUtils.SetActive(m_forgotPassword, false);
        }
    }

    public void showLoginDialogue(bool p_animate)
    {
        if (!p_animate)
        {
            TomUtils.SetActive(m_createAccount, false);
            TomUtils.SetActive(m_login, true);
            TomUtils.SetActive(m_forgotPassword, false);
        }
        else
        {
            TomUtils.SetActive(m_createAccount, false);
            TomUtils.SetActive(m_login, true);
            TomUtils.SetActive(m_forgotPassword, false);
        }
    }

    public void showForgotPassword(bool p_animate)
    {
        if (!p_animate)
        {
            TomUtils.SetActive(m_createAccount, false);
            TomUtils.SetActive(m_login, false);
            TomUtils.SetActive(m_forgotPassword, true);
        }
        else
        {
            TomUtils.SetActive(m_createAccount, false);
            TomUtils.SetActive(m_login, false);
            TomUtils.SetActive(m_forgotPassword, true);
        }
    }

    /// <summary>
    /// The typed username, email and password are first stored in the player data, so the request
    /// and the data controller read the same values.
    /// </summary>
    public void OnCreateAccount()
    {
        m_dataController.playerData.solvavanAccountData.username = m_createAccount.m_userNameField.m_inputField.text;
        m_dataController.playerData.solvavanAccountData.email = m_createAccount.m_emailField.m_inputField.text;
        m_dataController.playerData.solvavanAccountData.password = m_createAccount.m_passwordField.m_inputField.text;

        var request = new RegisterPlayFabUserRequest
        {
            DisplayName = m_dataController.playerData.solvavanAccountData.username,
            Username = m_dataController.playerData.solvavanAccountData.username,
            Email = m_dataController.playerData.solvavanAccountData.email,
            Password = m_dataController.playerData.solvavanAccountData.password,
            TitleId = "YOUR_PLAYFAB_TITLE_ID",
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
        };

        // Asks PlayFab to return the player's user data together with the registration result.
        request.InfoRequestParameters.GetUserData = true;

        PlayFabClientAPI.RegisterPlayFabUser(request, OnRegisterPlayFabUserSuccess, OnPlayFabError);
    }

    private void OnLogin()
    {
        m_dataController.playerData.solvavanAccountData.email = m_login.m_emailField.m_inputField.text;
        m_dataController.playerData.solvavanAccountData.password = m_login.m_passwordField.m_inputField.text;

        // Removing the handlers before adding them keeps repeated login taps from stacking
        // duplicate subscriptions. This matters because a failed login leaves them attached.
        m_dataController.LoadComplete -= OnLoginSuccessful;
        m_dataController.Error -= OnPlayFabError;
        m_dataController.LoadComplete += OnLoginSuccessful;
        m_dataController.Error += OnPlayFabError;
        m_dataController.LoginSolvavanAccount();
    }

    private void OnResetPassword()
    {
        var request = new SendAccountRecoveryEmailRequest
        {
            Email = m_forgotPassword.m_emailField.m_inputField.text,
            TitleId = "YOUR_PLAYFAB_TITLE_ID"
        };

        PlayFabClientAPI.SendAccountRecoveryEmail(request, OnResetSuccessful, OnPlayFabError);
    }

    private void OnResetSuccessful(SendAccountRecoveryEmailResult p_result)
    {
        GenericPopupChoice popup = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        popup.setPopupInfo("RECOVERY EMAIL SENT", "PLEASE FOLLOW THE STEPS IN THE EMAIL TO RESET YOUR PASSWORD.", false);
        showLoginDialogue(true);
    }

    /// <summary>
    /// Unsubscribes at once, so a later LoadComplete from the data controller does not close this
    /// screen again.
    /// </summary>
    private void OnLoginSuccessful()
    {
        m_dataController.LoadComplete -= OnLoginSuccessful;
        m_dataController.Error -= OnPlayFabError;

        m_dataController.playerData.solvavanAccountData.email = m_login.m_emailField.m_inputField.text;
        m_dataController.playerData.solvavanAccountData.password = m_login.m_passwordField.m_inputField.text;

        OnExit();
    }

    /// <summary>
    /// Shows a confirmation popup, raises RegisterPlayFabUser, passes the result to the data
    /// controller and then closes the screen through OnExit.
    /// </summary>
    private void OnRegisterPlayFabUserSuccess(RegisterPlayFabUserResult p_result)
    {
        GenericPopupChoice popup = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        popup.setPopupInfo("SOLVAVAN ACCOUNT CREATED", "YOUR SAVE FILES WILL NOW BE BACKED UP ACROSS ALL DEVICES.", false);
        RegisterPlayFabUser(p_result);
        m_dataController.CreatedAccount(p_result);

        OnExit();
    }

    /// <summary>
    /// Every PlayFab or data-controller failure is raised to outside listeners and also passed to
    /// each sub-view so it can show the error.
    /// </summary>
    private void OnPlayFabError(PlayFabError p_error)
    {
        Error(p_error);

        // The double negation turns each view reference into a bool, and only views that test true
        // receive the error.
        if (!!m_createAccount)
        {
            m_createAccount.OnError(p_error);
        }

        if (!!m_login)
        {
            m_login.OnError(p_error);
        }

        if (!!m_forgotPassword)
        {
            m_forgotPassword.OnError(p_error);
        }
    }

    /// <summary>
    /// Exit is raised before the view closes, so listeners such as the sign-up and recovery popups
    /// can set their wait flags first.
    /// </summary>
    private void OnExit()
    {
        Exit();
        m_viewController.close(ViewDefinition.VALROVEL_ACCOUNT_SCREEN);
    }

    /// <summary>
    /// This is used both for the create view's already-have-an-account link and for leaving the
    /// forgot-password view.
    /// </summary>
    private void OnHasAccount()
    {
        showLoginDialogue(true);
    }

    private void SwitchToCreateAccount()
    {
        showCreateAccountDialogue(true);
    }

    private void OnPrivacyPolicy()
    {
        Application.OpenURL("http://www.studio.example/#policy");
    }

    private void OnForgotPassword()
    {
        showForgotPassword(true);
    }
}

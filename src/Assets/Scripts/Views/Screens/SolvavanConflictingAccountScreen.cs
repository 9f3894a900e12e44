/*
 * Lists one account view per PlayerData and lets the player pick which save to load. The list
 * starts with the first entry selected. Each account view's select button is hidden while that
 * account is the active one. The load button opens a confirmation popup and locks the buttons
 * while it is showing. Confirming raises LoadedSolvavanAccount with the chosen data, and
 * cancelling unlocks the buttons.
 */
using System.Collections.Generic;

using UnityEngine;

public class SolvavanConflictingAccountScreen : View
{
    public UnityEngine.UI.Button m_loadButton;
    public List<SolvavanAccountView> m_accounts;

    /// <summary>
    /// Together with the first entry being chosen, this decides which overwrite warning the load
    /// popup shows.
    /// </summary>
    protected bool cloudSaveFirst;
    protected SolvavanAccountView m_activeAccount;
    public event System.Action<PlayerData> LoadedSolvavanAccount = delegate { };

    public override void open()
    {
        base.open();

        m_loadButton.onClick.AddListener(OnLoadButton);
    }

    /// <summary>
    /// m_playerDatas is read by the same index as m_accounts, so it needs at least as many entries
    /// as there are account views.
    /// </summary>
    public void setAccounts(List<PlayerData> m_playerDatas, bool _cloudSaveFirst)
    {
        cloudSaveFirst = _cloudSaveFirst;
        for (int i = 0; i < m_accounts.Count; i++)
        {
            m_accounts[i].Initialize();
            m_accounts[i].Selected += OnSelected;
            m_accounts[i].setPlayerData(m_playerDatas[i]);
        }
        m_activeAccount = m_accounts[0];
        resetAccountButtons();
    }

    /// <summary>
    /// The active account's select button is hidden, and every other account's select button is
    /// shown.
    /// </summary>
    public void resetAccountButtons()
    {
        for (int i = 0; i < m_accounts.Count; i++)
        {
            m_accounts[i].setSelectButtonActive(m_activeAccount != m_accounts[i]);
        }
    }

    private void OnSelected(SolvavanAccountView p_solvavanAccount)
    {
        m_activeAccount = p_solvavanAccount;
        resetAccountButtons();
    }

    private void OnLoadButton()
    {
        // Unusable states still open a popup whose continue action is OnLoadConfirm, so confirming
        // the error falls back to a default account.
        if (m_accounts == null || m_accounts.Count <= 1 || m_activeAccount == null)
        {
            GenericPopupChoice popup1 = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);

            popup1.continueAction += OnLoadConfirm;
            popup1.closeAction += OnLoadCancel;

            string s1 = string.Empty;

            if (m_accounts == null)
            {
                s1 = "ACCOUNTS LIST IS NULL. PLEASE SEND ERROR MESSAGE TO SUPPORT@STUDIO.EXAMPLE TO FIX.";
            }
            else if (m_accounts.Count <= 1)
            {
                s1 = "ONLY 1 ACCOUNT ON RECORD. PLEASE SEND ERROR MESSAGE TO SUPPORT@STUDIO.EXAMPLE TO FIX.";
            }
            else if (m_activeAccount == null)
            {
                s1 = "PLEASE SELECT AN ACCOUNT TO LOAD.";
            }

            popup1.setPopupInfo("ERROR", s1, true);

            return;
        }

        GenericPopupChoice popup = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);

        popup.continueAction += OnLoadConfirm;
        popup.closeAction += OnLoadCancel;

        // Only the first entry with cloudSaveFirst false warns that the cloud save will be
        // replaced by the local file; every other choice warns that the local file will be
        // replaced.
        string s = m_activeAccount == m_accounts[0] && !cloudSaveFirst ? "OVERRIDING CLOUD SAVE" : "LOADING CLOUD SAVE";
        string s2 = m_activeAccount == m_accounts[0] && !cloudSaveFirst ? "YOUR SOLVAVAN ACCOUNT DATA WILL BE OVERRIDDEN WITH YOUR LOCAL SAVE FILE.\nIS THIS OKAY?" : "YOUR LOCAL SAVE FILE WILL BE OVERRIDDEN BY YOUR SOLVAVAN ACCOUNT CLOUD SAVE.\nIS THIS OKAY?";

        popup.setPopupInfo(s, 
            s2,
            true);

        // Every account button and the load button stay disabled until OnLoadCancel turns them
        // back on.
        for (int i = 0; i < m_accounts.Count; i++)
        {
            m_accounts[i].m_button.interactable = false;
        }

        m_loadButton.interactable = false;
    }

    private void OnLoadConfirm()
    {
        // When nothing is selected, the second account is used if there is one, otherwise the
        // first.
        if(m_activeAccount == null)
        {
            if(m_accounts.Count > 1)
            {
                m_activeAccount = m_accounts[1];
            } else
            {
                m_activeAccount = m_accounts[0];
            }
        }

        if (m_activeAccount == null)
        {
            DebugConsole.LogErrorFormat("Soemthing went wrong with loading accounts!");
            return;
        }
        LoadedSolvavanAccount(m_activeAccount.playerData);
    }

    private void OnLoadCancel()
    {
        for (int i = 0; i < m_accounts.Count; i++)
        {
            m_accounts[i].m_button.interactable = true;
        }

        m_loadButton.interactable = true;
    }
}

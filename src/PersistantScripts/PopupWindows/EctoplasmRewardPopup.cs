/*
 * Popup that announces an ectoplasm reward. setEctoplasmIncrease stores the amount and fills the
 * labels. giveEctoplasm later grants the amount, animates it into whichever ectoplasm counter is
 * found, and saves.
 */
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
public class EctoplasmRewardPopup : ViewComponent
{
    public TextMeshProUGUI rewardTitle;
    public RectTransform m_ectoplasmRect;
    public Image icon;
    public TextMeshProUGUI ectplasmTitleLabel;
    public TextMeshProUGUI m_ectoplasmDescriptionLabel;

    private int m_ectoplasmToGive;

    public void setEctoplasmIncrease(int p_increase)
    {
        m_ectoplasmToGive = p_increase;
        ectplasmTitleLabel.text = string.Format("+{0} ECTOPLASM", m_ectoplasmToGive);
        // The description and title labels are optional and are filled only when assigned.
        if (m_ectoplasmDescriptionLabel)
        {
            m_ectoplasmDescriptionLabel.text = "Ectoplasm can be used to upgrade flashlights and charms in the main menu.";
        }
        if (rewardTitle)
        {
            rewardTitle.text = "ECTOPLASM RECIEVED!";
        }
    }


    public void giveEctoplasm()
    {

        // Unless setEctoplasmIncrease has stored a positive amount, the amount is 0 and nothing is
        // granted.
        if (m_ectoplasmToGive <= 0)
        {
            return;
        }

        m_economyController.giveEcoplasmCurrency(m_ectoplasmToGive, "Reward");

        EctoplasmCounterView ectoplasmCounter = null;
        var gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        var mainMenuHud = m_viewController.getView<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);
        

        // Counters are searched in this order: the in-game HUD, then the main menu HUD, then any
        // counter in the scene.
        if (gameHud != null)
        {
            ectoplasmCounter = gameHud.m_playerCounterView.GetComponentInChildren<EctoplasmCounterView>();
        }
        else if (mainMenuHud != null)
        {
            ectoplasmCounter = mainMenuHud.m_ectoplasmCounterView;
        }
        else
        {
            ectoplasmCounter = FindObjectOfType<EctoplasmCounterView>();
        }

        if (ectoplasmCounter != null && TomUtils.isActive(ectoplasmCounter))
        {
            // The flow starts at m_ectoplasmRect, or at rect when m_ectoplasmRect is not assigned.
            ectoplasmCounter.createRewardFlow(m_ectoplasmToGive, m_dataController.playerData.ectoplasm, m_ectoplasmRect == null ? rect : m_ectoplasmRect, true);
        }

        m_dataController.Save();
    }
}

/*
 * Popup that announces a soul reward. setSoulIncrease stores the amount and fills the labels.
 * giveSouls grants the amount through the economy controller, animates it into a soul counter when
 * one is found and active, and saves.
 */
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
public class SoulRewardPopup : ViewComponent
{
    public TextMeshProUGUI rewardTitle;
    public RectTransform m_soulRect;
    public Image icon;
    public TextMeshProUGUI m_soulTitleLabel; // soul counter
    public TextMeshProUGUI m_soulDescriptionLabel;

    private int m_soulsToGive;

    public void setSoulIncrease(int p_increase)
    {
        m_soulsToGive = p_increase;
        m_soulTitleLabel.text = string.Format("+{0} SOULS", m_soulsToGive);
        // The description and title labels are optional and are filled only when assigned.
        if (m_soulDescriptionLabel)
        {
            m_soulDescriptionLabel.text = "Souls can be used to buy flashlights and charms in the main menu.";
        }
        if (rewardTitle)
        {
            rewardTitle.text = "SOULS RECIEVED!";
        }
    }


    public void giveSouls()
    {

        // Nothing is granted unless setSoulIncrease has stored a positive amount.
        if (m_soulsToGive <= 0)
        {
            return;
        }

        m_economyController.giveSoulCurrency(m_soulsToGive, "Soul Reward Popup");

        SoulCounterView counter = null;
        var gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        var mainMenuHud = m_viewController.getView<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);

        // Counters are searched in this order: the in-game HUD, then the main menu HUD, then any
        // counter in the scene.
        if (gameHud != null)
        {
            counter = gameHud.m_playerCounterView.GetComponentInChildren<SoulCounterView>();
        }
        else if (mainMenuHud != null)
        {
            counter = mainMenuHud.m_soulCounterView;
        }
        else
        {
            counter = FindObjectOfType<SoulCounterView>();
        }

        if (counter != null && TomUtils.isActive(counter))
        {
            // The flow starts at m_soulRect, or at rect when m_soulRect is not assigned.
            counter.createRewardFlow(m_soulsToGive, m_dataController.playerData.souls, m_soulRect == null ? rect : m_soulRect, true);
        }

        m_dataController.Save();
    }
}

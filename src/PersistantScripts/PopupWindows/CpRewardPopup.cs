using TMPro;
using GameDataEditor;

public class CpRewardPopup : ViewComponent
{
    public TextMeshProUGUI m_cpTitleLabel; // +4 CP

    // increase the player's charm point by this "p_increase" 
    public void setCpIncrease(int p_increase)
    {
        // Adds to the stored cp and saves at once, so each call grants the increase again.
        m_cpTitleLabel.text = string.Format("+{0} CHARM POINTS", p_increase);
        PlayerData playerData = m_dataController.playerData; // set increased total
        playerData.charmData.cp += p_increase;
        m_dataController.Save();
    }
}

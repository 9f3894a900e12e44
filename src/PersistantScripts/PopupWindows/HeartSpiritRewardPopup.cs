/*
 * Popup for a heart spirit reward. It adds the increase to the pending heart spirit count, shows
 * the increase, explains progress toward a threshold of 3, and saves.
 */
using TMPro;

public class HeartSpiritRewardPopup: ViewComponent
{
    public TextMeshProUGUI m_heartSpiritTitle; // receive a number
    public TextMeshProUGUI m_heartSpiritDescription; // heart spirit description

    public void setHeartSpiritIncrease(int p_increase)
    {
        m_dataController.playerData.heartData.heartSpiritsToBeAdded += p_increase;

        m_heartSpiritTitle.text = string.Format("+{0} HEART SPIRITS", p_increase);

       
        int toBeObtained = 3;
        // The shown total is the saved heartSpirits plus this increase. For example, 1 + 1 gives
        // 2, which shows 2 of 3 and 1 more; 2 + 1 gives 3, which shows the permanent-increase
        // text.
        int cloudTotal = m_dataController.playerData.heartData.heartSpirits + p_increase;
        if (cloudTotal >= toBeObtained)
        {
            m_heartSpiritDescription.text = string.Format("You've collected <color=white>{0} Heart Spirits</color>! Your heart total will be <color=white>permenently increased!</color>", cloudTotal);
        }
        else
        {
            m_heartSpiritDescription.text = string.Format("You've collected <color=white>{0} of {1} Heart Spirits</color>! Collect <color=white>{2} more</color> to gain an extra heart.", cloudTotal, toBeObtained, toBeObtained - cloudTotal);
        }
        
        m_dataController.Save();
    }
}

/*
 * Shows one day of a login bonus calendar. setRewardState loads the day's GDE reward data by the
 * state's id and picks a single reward display. setStatus sets the day label and the claimed or
 * unclaimed styling. The two calls touch separate state and can run in either order.
 */
using GameDataEditor;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusRewardItem : ViewComponent
{
    public Image           m_rewardContainer;
    public Image           m_dayContainer;
    public Image           m_rewardIcon;
    public GameObject      m_ectoplasmReward;
    public GameObject      m_soulReward;
    public GameObject      m_mysteryGift;
    public GameObject      m_claimedBanner;
    public TextMeshProUGUI m_dayLabel;
    public TextMeshProUGUI m_ectoplasmLabel;
    public TextMeshProUGUI m_soulLabel;
    public Sprite          m_soulIconSprite;
    public Sprite          m_ectoplasmIconSprite;
    public Sprite          m_presentIconSprite;
    public Sprite          m_rewardUncollectedContainerSprite;
    public Sprite          m_rewardCollectedContainerSprite;
    public Sprite          m_dayUncollectedContainerSprite;
    public Sprite          m_dayCollectedContainerSprite;

    /// <summary>
    /// Null until setRewardState runs, and exposed read-only through loginBonus.
    /// </summary>
    protected GDELoginBonusRewardData m_loginBonus;
    public    GDELoginBonusRewardData loginBonus => m_loginBonus;

    /// <summary>
    /// A collected day swaps both containers to their collected sprites, tints all three labels
    /// with one fixed hex colour and shows the claimed banner. An uncollected day restores the
    /// other sprites and white labels, and hides the banner.
    /// </summary>
    public void setStatus(bool p_collected, int p_day)
    {
        m_dayLabel.text = $"Day {p_day}";

        if (p_collected)
        {
            m_rewardContainer.sprite = m_rewardCollectedContainerSprite;
            m_dayContainer.sprite    = m_dayCollectedContainerSprite;

            m_dayLabel.color      = ColorUtils.ToColor("#fd87b8");
            m_ectoplasmLabel.color = ColorUtils.ToColor("#fd87b8");
            m_soulLabel.color      = ColorUtils.ToColor("#fd87b8");

            m_claimedBanner.gameObject.SetActive(true);
        }
        else
        {
            m_rewardContainer.sprite = m_rewardUncollectedContainerSprite;
            m_dayContainer.sprite    = m_dayUncollectedContainerSprite;

            m_dayLabel.color       = Color.white;
            m_ectoplasmLabel.color = Color.white;
            m_soulLabel.color      = Color.white;

            m_claimedBanner.gameObject.SetActive(false);
        }
    }

    public void setRewardState(LoginBonusRewardState p_state)
    {
        m_loginBonus = new GDELoginBonusRewardData(p_state.id);

        // All three reward displays are hidden first, so at most one is left showing.
        m_ectoplasmReward.SetActive(false);
        m_soulReward.SetActive(false);
        m_mysteryGift.SetActive(false);

        // The order is fixed. A HIGH tier shows the mystery gift whatever its amounts, then souls
        // win over ectoplasm. With neither, nothing shows and m_rewardIcon keeps its previous
        // sprite. Amounts use group separators, so 1500 shows as "1,500" under an English culture.
        if (m_loginBonus.tier.Equals("HIGH"))
        {
            m_mysteryGift.SetActive(true);
            m_rewardIcon.sprite = m_presentIconSprite;
        }
        else if (m_loginBonus.soulReward > 0)
        {
            m_soulReward.SetActive(true);
            m_soulLabel.text = m_loginBonus.soulReward.ToString("N0");

            m_rewardIcon.sprite = m_soulIconSprite;
        }
        else if (m_loginBonus.ectoplasmReward > 0)
        {
            m_ectoplasmReward.SetActive(true);
            m_ectoplasmLabel.text = m_loginBonus.ectoplasmReward.ToString("N0");

            m_rewardIcon.sprite = m_ectoplasmIconSprite;
        }
    }
}

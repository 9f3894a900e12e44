/*
 * Popup that shows an in-app purchase item. setItem looks the product up by name through
 * EasyMobile's InAppPurchasing to get its name and description, and picks a matching icon.
 */
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class iAPRewardPopup : ViewComponent
{
    public TextMeshProUGUI m_title; // NEW ITEM RECIEVED!
    public Image m_icon;
    public TextMeshProUGUI m_nameLabel;
    public TextMeshProUGUI m_descriptionLabel; 

    [Header("Sprites")]
    public Sprite m_removeAdsIcon;

    public void setItem(string p_iapItem)
    {
        // TITLE TEXT
        m_title.text = "NEW ITEM RECIEVED!";

        // ICON
        m_icon.sprite = getIAPIconSprite(p_iapItem);

        // NAME
        m_nameLabel.text = InAppPurchasing.GetIAPProductByName(p_iapItem).Name;

        // DESCRIPTION
        m_descriptionLabel.text = InAppPurchasing.GetIAPProductByName(p_iapItem).Description;
    }

    public Sprite getIAPIconSprite(string p_iapReward)
    {
        // Only "Remove Ads" has an icon; any other name returns null, which leaves the image with
        // no sprite.
        if (p_iapReward.Equals("Remove Ads"))
        {
            return m_removeAdsIcon;
        }
        return null;
    }
}

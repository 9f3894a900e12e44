/*
 * Popup that reveals a flashlight reward. SetFlashlight unlocks the flashlight in saved player
 * data, marks it purchased when asked, fills the icon, name and description, and picks a title.
 * The info toggle shows or hides a stats display for the same flashlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class FlashlightRewardPopup : ViewComponent
{
    public TextMeshProUGUI m_title;
    public Image m_flashlightIcon;
    public TextMeshProUGUI m_flashlightName;
    public TextMeshProUGUI m_flashlightDescription;
    public Toggle m_infoToggle;
    public FlashlightTv m_flashlightTv;

    private GameDataEditor.GDEFlashlightData m_flashlightData;


    public override void Initialize()
    {
        base.Initialize();
        // Clearing the listeners first keeps repeated Initialize calls from attaching OnInfoToggle
        // more than once.
        m_infoToggle.onValueChanged.RemoveAllListeners();
        m_infoToggle.onValueChanged.AddListener(OnInfoToggle);
        m_flashlightTv.Initialize();
    }

    public void SetFlashlight(string p_flashlightKey, bool p_purchase = false)
    {
        bool isDuplicate = false;
        m_flashlightData = new GameDataEditor.GDEFlashlightData(p_flashlightKey);
        FlashlightState state = m_dataController.playerData.GetFlashlightState(m_flashlightData.Key);
        // The flashlight counts as a duplicate unless it was locked, or was unlocked but not
        // purchased and this call is a purchase. For example, an unlocked, unpurchased flashlight
        // given with p_purchase false is still a duplicate.
        isDuplicate = !state.locked && (state.purchased || !p_purchase);
        state.locked = false;
        state.purchased = state.purchased || p_purchase;

        m_flashlightIcon.sprite = ResourceManager.GetIcon(m_flashlightData.spritePath + "-icon");
        m_flashlightName.text = m_flashlightData.name.ToUpper();
        m_flashlightDescription.text = m_flashlightData.flavorText;

        m_dataController.Save();

        if (m_title)
        {
            if (isDuplicate)
            {
                m_title.text = "DUPLICATE FLASHLIGHT FOUND";
            }
            else
            {
                if (p_purchase)
                {
                    m_title.text = "NEW FLASHLIGHT RECIEVED!";
                }
                else
                {
                    m_title.text = "NEW FLASHLIGHT UNLOCKED!";
                }

            }
        }

    }


    private void OnInfoToggle(bool p_value)
    {
        // m_flashlightData is set by SetFlashlight, so SetFlashlight must run before the toggle is
        // turned on.
        m_flashlightTv.gameObject.SetActive(p_value);
        if (p_value)
        {
            m_flashlightTv.setFlashlight(m_flashlightData, 1); // show non-upgraded stats
        }
    }



}

/*
 * Draws a flashlight's title art and a row of upgrade stars. Initialize resets the remembered
 * flashlight and level. setFlashlight swaps the title sprite, rebuilds one star per upgrade slot
 * and lights one star per level when the flashlight is owned. When it is called again for the same
 * flashlight at a higher level, it pops the newest lit star. The id and level it just drew are
 * stored for that comparison.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameDataEditor;


using DG.Tweening;

public class FlashlightSign : ViewComponent {

    public Image m_flashlightTitleImage;

    public RectTransform m_titleContainer;
    public RectTransform m_upgradeContainer;
    public RectTransform m_upgradeStarPrefab;

    private GDEFlashlightData m_flashlightData;

    private string m_currentFlashlightName;
    private int m_currentUpgradeLevel;


    public override void Initialize() {
        base.Initialize();

        m_currentUpgradeLevel = -1;
        m_currentFlashlightName = string.Empty;

    }

    public void setFlashlight(GDEFlashlightData p_flashlightData) {

        m_flashlightData = p_flashlightData;

        m_flashlightTitleImage.sprite = ResourceManager.GetIcon(string.Format("{0}-title", m_flashlightData.spritePath));

        PlayerData playerData = m_dataController.playerData;

        FlashlightState flashlightState = playerData.GetFlashlightState(m_flashlightData.Key);

        // Without a state only the title sprite changes and the existing stars stay as they are.
        if(flashlightState == null) {
            return;
        }

		if ( flashlightState.IsSecretFlashlight() && flashlightState.locked ) {
			m_flashlightTitleImage.sprite = ResourceManager.GetIcon( "unknown-flashlight" );
		}

        
        // Old stars are destroyed at the end of the frame; the delayed call below runs after that,
        // so child indices then refer only to the new stars.
        for(int i = m_upgradeContainer.childCount - 1; i > - 1; i--) {
            Destroy(m_upgradeContainer.GetChild(i).gameObject);
        }

        m_flashlightTitleImage.SetNativeSize();

        // The container width follows the title's native width: a title wider than 100 gets the
        // 140-wide container, otherwise 111.
        if(m_flashlightTitleImage.rectTransform.sizeDelta.x > 100f) {
            m_titleContainer.sizeDelta = new Vector2(140.0f, 37f);
        } else {
            m_titleContainer.sizeDelta = new Vector2(111.0f, 37f);
        }

        // Builds upgrades + 1 stars, lit where level > i: with upgrades 2 and level 2, stars 0 and
        // 1 are on and star 2 is off.
        for(int i = 0; i < flashlightState.upgrades + 1; i++) {

            RectTransform star = Instantiate(m_upgradeStarPrefab);
            star.SetParent(m_upgradeContainer, false);

            star.name = string.Format("UpgradeStar[{0}]", i);

            Toggle togStar = star.GetComponent<Toggle>();

            // Locked or unbought flashlights show every star unlit.
            if(flashlightState.locked || !flashlightState.purchased) {
                togStar.isOn = false;
                continue;
            }

            togStar.isOn = flashlightState.level > i;


        }

        // Pops only on a redraw of the same flashlight whose level has risen since the last call;
        // the first call after Initialize never matches because the stored name is empty.
        if(!flashlightState.locked && flashlightState.purchased && m_currentFlashlightName.Equals(flashlightState.id) && m_currentUpgradeLevel < flashlightState.level) {

            // The final true makes the delay ignore Time.timeScale.
            DOVirtual.DelayedCall(0.05f, () => {
                // Index level - 1 is the newest lit star; its first child starts at 1.5 scale and
                // bounces back to 1 over ANIMATION_DELAY after ANIMATION_SHORT_DELAY.
                Transform levelContainerTransform = m_upgradeContainer.GetChild(flashlightState.level - 1);
                RectTransform star = levelContainerTransform.GetChild(0) as RectTransform;
             
                float initialScaleFactor = 1.5f;

                star.localScale = new Vector3(initialScaleFactor, initialScaleFactor, initialScaleFactor);

                star.DOScale(Vector3.one, FlashlightInfoWindow.ANIMATION_DELAY).SetEase(Ease.OutBounce).SetDelay(FlashlightInfoWindow.ANIMATION_SHORT_DELAY);
            },true);
        }


        m_currentFlashlightName = flashlightState.id;
        m_currentUpgradeLevel = flashlightState.level;
    }
}

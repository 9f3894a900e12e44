/*
 * Shows one flashlight as a small coloured tab. setFlashlightId initializes the component, loads
 * the record and saved state, and hides the tab when no state exists. refreshView picks a steady
 * colour or sets a flag that makes Update blink the tab. A selected tab always uses selectedColor.
 * A flashlight the player can afford to buy or upgrade blinks. Otherwise the tab is coloured as
 * purchased or locked. OnSelected and OnDeselect resize the tab with a short tween and redraw it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using GameDataEditor;

public class FlashlightTab : ViewComponent {

    public Image m_tabItem;

    [Space]
    public Color purchasedColor;
    public Color lockedColor;
    public Color selectedColor;

    private Color m_upgradeColor;


    private Tweener m_growTweener;
    private Tweener m_shrinkTweener;

    private bool m_canBePurchased;
    private bool m_canBeUpgraded;
    private bool m_selected;

    private GDEFlashlightData m_flashlightData;
    private FlashlightState m_flashlightState;


    public void setFlashlightId(string p_flashlightId) {
        Initialize();

        m_flashlightData = new GDEFlashlightData(p_flashlightId);

        if(m_flashlightData == null) {
            gameObject.SetActive(false);
            return;
        }

        m_flashlightState = m_dataController.playerData.GetFlashlightState(p_flashlightId);

        if(m_flashlightState == null) {
            gameObject.SetActive(false);
            return;
        }

        // Parsed from hex with ColorUtils.ToColor.
        m_upgradeColor = ColorUtils.ToColor("#99ffa6");

        m_selected = false;

        refreshView();
    }

    public void refreshView() {

        if(m_flashlightState == null) {
            return;
        }

        // The flags are cleared on every refresh, so a tab stops blinking once the player can no
        // longer afford it.
        m_canBePurchased = false;
        m_canBeUpgraded = false;

        if(m_selected) {
            m_tabItem.color = selectedColor;
        } else {
            if(m_flashlightState.purchased) {
                // Upgradable means a slot is left (level <= upgrades) and ectoplasm covers
                // getUpgradePrice(); for example upgrades 3, level 2, enough ectoplasm sets the
                // blink flag.
                if(m_flashlightState.level <= m_flashlightState.upgrades && m_dataController.playerData.ectoplasm >= m_flashlightState.getUpgradePrice()) {
                    m_canBeUpgraded = true;
                } else {
                    m_tabItem.color = purchasedColor;
                }
            } else {
                // Locked tabs return early, without checking souls against the cost.
                if(m_flashlightState.locked) {
                    m_tabItem.color = lockedColor;
                    return;
                }

                if(m_flashlightData.cost <= m_dataController.playerData.souls) {
                    m_canBePurchased = true;
                } else {
                    m_tabItem.color = lockedColor;
                }
            }
        }
    }

    private void Update() {
        if(m_canBePurchased || m_canBeUpgraded) {
            if(m_selected == false) {
                // Blinks on a 60-frame cycle: frames 31 to 59 show the highlight and frames 0 to
                // 30 show lockedColor. The selected tab is skipped, so it keeps selectedColor.
                if(Time.frameCount % 60 > 30) {
                    m_tabItem.color = m_canBePurchased ? purchasedColor : m_upgradeColor;
                } else {
                    m_tabItem.color = lockedColor;
                }
            }
        }
    }

    public void OnSelected() {

        if(m_shrinkTweener != null && m_shrinkTweener.IsActive()) {
            // Kill(true) jumps the shrink to its end size before the grow starts, so the two
            // tweens never fight.
            m_shrinkTweener.Kill(true);
        }

        m_selected = true;
        // The selected tab grows to 2 by 4 in a quarter second; OnDeselect returns it to 2 by 2.
        m_growTweener = m_tabItem.rectTransform.DOSizeDelta(new Vector2(2.0f, 4.0f), 0.25f).SetEase(Ease.OutBack);

        refreshView();
    }

    public void OnDeselect() {

        if(m_growTweener != null && m_growTweener.IsActive()) {
            m_growTweener.Kill(true);
        }

        m_selected = false;
        m_shrinkTweener = m_tabItem.rectTransform.DOSizeDelta(new Vector2(2.0f, 2.0f), 0.25f).SetEase(Ease.OutBack);

        refreshView();
    }
}

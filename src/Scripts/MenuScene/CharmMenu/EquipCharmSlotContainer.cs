/*
 * Controls the row of charm slots equipped to one flashlight. setFlashlight reads the player's
 * state for that flashlight, fills the slots and sets their locked and blocked flags from upgrade
 * data. It also sums the charms' CP against the player's cap and flashes the counter and outline
 * while over the cap. The equip toggle opens or closes the charm menu through OnEquipButton, which
 * is debounced by Update, and announces the change through equipAction. Slot selection opens
 * either the menu's charm view or a quick-view popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameDataEditor;
using TMPro;

public class EquipCharmSlotContainer : ViewComponent
{
    // Delay time to call onValueChanged each time its getting off or on
    public const float ON_VALUE_CHANGE_DELAY_TO_CALL_AGAIN = 0.06f;

    // References
    public CharmMenu m_charmMenu;
    public CharmQuickViewPopup m_charmQuickViewPopup;
    public RectTransform m_charmSlotHolder;
    public Toggle m_equipToggle;

    public TextMeshProUGUI m_cpCount;
    public Image m_outline;
    public RectTransform m_dragArea;
    public CharmDragContainer m_dragContainer;

    // Local
    bool m_charmMenuOpen;
    /// <summary>
    /// True when the equipped charms' CP exceeds the player's CP cap; setFlashlight recomputes it.
    /// </summary>
    bool m_charmsOverloaded;

    GDEFlashlightData m_flashlightData;
    FlashlightState m_flashlightState;

    Tweener m_cpCountFlashTween;
    Tweener m_outlineFlashTween;

    Vector2 m_origin;

    /// <summary>
    /// Stops onValueChanged to be called again so we don't have 2 at time.
    /// </summary>
    bool valueCanBeChanged;
    /// <summary>
    /// Counts time while valueCanBeChanged is false. Update clears it and re-enables changes once
    /// it reaches 0.06 seconds.
    /// </summary>
    float m_valueChangeTimer;

    // Use this object if you want to get a bang on charm menu open and close.
    public Action<bool, GDEFlashlightData, FlashlightState> equipAction = (a, b, c) => { };

    public bool charmsOverloaded {
        get {
            return m_charmsOverloaded;
        }
    }

    public bool charmMenuOpen {
        get {
            return m_charmMenuOpen;
        }
    }

    public FlashlightState flashlightState {
        get {
            return m_flashlightState;
        }
    }

    public bool equippedToggleInteractable {
        get {
            return m_equipToggle.interactable;
        }
        set {
            m_equipToggle.interactable = value;
        }
    }

    Tweener m_punch;

    /// <summary>
    /// Must run before setFlashlight, since it initializes every child CharmSlot. Handlers are
    /// removed before being added so a second Initialize does not register them twice.
    /// </summary>
    public override void Initialize ()
    {
        base.Initialize ();

        // The menu is looked up in the scene, replacing any reference assigned in the inspector,
        // and is then handed to the drag container and every draggable.
        m_charmMenu = FindObjectOfType<CharmMenu> ();

        m_charmQuickViewPopup.Initialize ();
        // The quick view starts hidden; OnSelectCharm shows it only while a slot is selected with
        // the menu closed.
        m_charmQuickViewPopup.gameObject.SetActive (false);

        m_dragContainer.m_charmMenu = m_charmMenu;
        m_dragContainer.Initialize ();

        for (int i = 0; i < m_charmSlotHolder.childCount; i++) {
            Transform child = m_charmSlotHolder.GetChild (i);
            CharmSlot charmSlot = child.GetComponent<CharmSlot> ();
            charmSlot.Initialize ();
            // Setup add the action
            charmSlot.SelectCharm -= OnSelectCharm;
            charmSlot.SelectCharm += OnSelectCharm;

            // Setup draggable
            DraggableCharm draggableCharm = charmSlot.GetComponent<DraggableCharm> ();
            draggableCharm.Initialize ();
            draggableCharm.m_charmMenu = m_charmMenu;
            // Every slot's draggable gets the same single drop container, so all slots share one
            // drop target.
            draggableCharm.setDragElements (m_dragArea, new List<CharmDragContainer> () {
                m_dragContainer
            });
        }

        m_equipToggle.onValueChanged.RemoveListener (OnEquipButton);
        m_equipToggle.onValueChanged.AddListener (OnEquipButton);

        // Stored so that doPunchPosition can restore the exact position after shaking.
        m_origin = rect.anchoredPosition;
        valueCanBeChanged = true;
    }

    void Update ()
    {
        // Re-opens OnEquipButton 0.06 seconds after it last accepted a toggle change.
        if (!valueCanBeChanged) {
            m_valueChangeTimer += Time.deltaTime;
            if (m_valueChangeTimer >= ON_VALUE_CHANGE_DELAY_TO_CALL_AGAIN) {
                valueCanBeChanged = true;
                m_valueChangeTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Reapplies the last flashlight passed to setFlashlight, so setFlashlight must have been
    /// called at least once.
    /// </summary>
    public void refresh ()
    {
        setFlashlight (m_flashlightData);
    }

    public void setFlashlight (GDEFlashlightData p_flashlightData)
    {
        PlayerData playerData = m_dataController.playerData;

        m_flashlightData = p_flashlightData;
        m_flashlightState = playerData.GetFlashlightState (m_flashlightData.Key);

        // The upgrade at the current level gives the unlocked slot count. The upgrade at a fixed
        // level gives how many slots exist at all: level 1 for OllysFlashlight, level 4 for
        // others.
        GDEFlashlightUpgradesData flashlightUpgrade = FlashlightUtils.getFlashlightUpgrade (m_flashlightData.Key, m_flashlightState.level);
        GDEFlashlightUpgradesData correctFlashlightUpgrade = null;
        // Hacky way to check if this is the quest flashlight,
        // we always need to unlock the charm slot for ollys flashlight
        // because of the custom charm bonuses
        if (m_flashlightData.Key == GDEItemKeys.Flashlight_OllysFlashlight) {
            correctFlashlightUpgrade = FlashlightUtils.getFlashlightUpgrade (m_flashlightData.Key, 1);
        } else {
            correctFlashlightUpgrade = FlashlightUtils.getFlashlightUpgrade (m_flashlightData.Key, 4);
        }
        int usedCP = 0;
        int cpMax = playerData.charmData.cp;

        m_charmsOverloaded = false;

        for (int i = 0; i < m_charmSlotHolder.childCount; i++) {
            Transform child = m_charmSlotHolder.GetChild (i);
            CharmSlot charmSlot = child.GetComponent<CharmSlot> ();

            // Show charms, according to the charms equipped to the flashlight state
            if (m_flashlightState.charms.Count > i && !string.IsNullOrEmpty (m_flashlightState.charms [i])) {
                GDECharmData charmData = new GDECharmData (m_flashlightState.charms [i]);
                charmSlot.setActive (true);
                charmSlot.setCharm (charmData);
                usedCP += charmData.cp;
            } else if (charmSlot) {
                charmSlot.setActive (false);
            }

            // Setup empty slot listener
            if (charmSlot) {
                charmSlot.emptySlotPressed -= OnEmptySlotPressed;
                charmSlot.emptySlotPressed += OnEmptySlotPressed;

                // Set lock states of slot
                charmSlot.setLocked (i >= flashlightUpgrade.charmSlots);
                charmSlot.setBlocked (i >= correctFlashlightUpgrade.charmSlots);
                // Selection is cleared on every refresh so a stale selection does not survive a
                // flashlight change.
                if (charmSlot.selectToggle.isOn) {
                    charmSlot.selectToggle.isOn = false;
                }
            }
        }
        // Killing with completion stops the old infinite flash loops before new ones are started
        // below.
        if (m_cpCountFlashTween != null && m_cpCountFlashTween.IsActive ()) {
            m_cpCountFlashTween.Kill (true);
        }
        if (m_outlineFlashTween != null && m_outlineFlashTween.IsActive ()) {
            m_outlineFlashTween.Kill (true);
        }

        // Setup cp overload
        m_cpCount.text = string.Format("{0}/{1}", usedCP, cpMax);
        // For example, using 7 CP with a cap of 6 shows "7/6". The text and outline then flash
        // between yellow and red every 0.1 seconds, looping until the next setFlashlight kills
        // them.
        if (usedCP > cpMax) {
            m_charmsOverloaded = true;
            m_cpCount.color = ColorUtils.ToColor ("#ffee6b");
            m_cpCountFlashTween = m_cpCount.DOColor (ColorUtils.ToColor ("#e14141"), 0.1f).SetEase (Ease.Flash).SetLoops (-1, LoopType.Yoyo);

            m_outline.gameObject.SetActive (true);
            m_outline.color = ColorUtils.ToColor ("#ffee6b");
            m_outlineFlashTween = m_outline.DOColor (ColorUtils.ToColor ("#e14141"), 0.1f).SetEase (Ease.Flash).SetLoops (-1, LoopType.Yoyo);
        } else {
            m_cpCount.color = Color.white;
            m_charmsOverloaded = false;
            m_outline.gameObject.SetActive (false);
        }
    }

    public void doPunchPosition ()
    {
        TweenUtility.Kill(m_punch, true);
        // Shakes horizontally for one second with strength 6, vibrato 10, no randomness, no
        // snapping and no fade-out, then snaps back to m_origin.
        m_punch = rect.DOShakeAnchorPos (1.0f, Vector2.right * 6, 10, 0f, false, false).OnComplete (
            () => {
                rect.anchoredPosition = m_origin;
            }
        );
    }

    void OnEmptySlotPressed ()
    {
        // Activate menu for user if he presses an empty slot
        if (!m_charmMenu.charmMenuActive) {
            // Turning the toggle on raises onValueChanged, which runs OnEquipButton and opens the
            // menu.
            m_equipToggle.isOn = true;
        }

        AudioController.Play("UI-ClickDrop");
    }

    /// <summary>
    /// With the menu open, selecting a slot shows that charm in the menu and deselecting does
    /// nothing. With it closed, the quick view shows the charm above the slot's X position while
    /// selected and hides when deselected.
    /// </summary>
    void OnSelectCharm (CharmSlot p_charmSlot, bool p_isOn)
    {
        // Select new charm to look at if menu is open
        if (m_charmMenu.charmMenuActive) {
            if (p_isOn) {
                m_charmMenu.SetEquippedCharmView (p_charmSlot);
            }
        } else {
            if (p_isOn) {
                m_charmQuickViewPopup.setCharm (p_charmSlot.charmData);
                m_charmQuickViewPopup.setPointerPosition (p_charmSlot.transform.position.x);
            }

            // Show quick view popup
            m_charmQuickViewPopup.gameObject.SetActive (p_isOn);
        }
    }

    void OnEquipButton (bool p_isOn)
    {
        // return here if something is currently interacting with this function,
        // Avoid conflict
        if (!valueCanBeChanged) {
            return;
        }

        valueCanBeChanged = false;
        m_valueChangeTimer = 0f;
        
        m_charmMenuOpen = p_isOn;

        m_charmMenu.m_flashlightScreen.refresh();

        // Clear toggle slots
        for (int i = 0; i < m_charmSlotHolder.childCount; i++) {
            Transform child = m_charmSlotHolder.GetChild (i);
            CharmSlot charmSlot = child.GetComponent<CharmSlot> ();
            if (charmSlot.selectToggle.isOn) {
                charmSlot.selectToggle.isOn = false;
            }
        }

        // Notify others
        equipAction (p_isOn, m_flashlightData, m_flashlightState);
    }

    void OnCloseButton ()
    {
    }
}

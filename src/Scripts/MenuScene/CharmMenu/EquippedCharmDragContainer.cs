/*
 * Drop target for an equipped-charm slot. While a charm is being dragged it pulses an overlay. On
 * a drop with the menu open, it writes the dragged charm's key into the flashlight's charm list at
 * this container's sibling index, then refreshes the charm pages, the slot row and the HUD, and
 * saves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class EquippedCharmDragContainer : CharmDragContainer {
    public EquipCharmSlotContainer m_equipCharmSlotContainer;

    public CanvasGroup m_overlayCanvas;

	Tweener m_overlayTween;

	public override void Initialize ()
	{
		base.Initialize ();

		m_overlayCanvas.gameObject.SetActive (false);
	}

	public override void activate (DraggableCharm p_draggableCharm)
	{
		base.activate (p_draggableCharm);
		// Killing with completion before restarting keeps only one fade loop running on the
		// overlay.
		if (m_overlayTween != null && m_overlayTween.IsActive ()) {
			m_overlayTween.Kill (true);
		}

		m_overlayCanvas.alpha = 0.0f;
		m_overlayCanvas.gameObject.SetActive (true);
		// Fades from 0 to 1 over half a second and back, looping until deactivate kills it.
		m_overlayTween = m_overlayCanvas.DOFade (1.0f, 0.5f).SetLoops (-1, LoopType.Yoyo);
	}

	public override void deactivate ()
	{
		base.deactivate ();
		if (m_overlayTween != null && m_overlayTween.IsActive ()) {
			m_overlayTween.Kill (true);
		}

		m_overlayCanvas.alpha = 0.0f;
		m_overlayCanvas.gameObject.SetActive (false);
	}
        
    public override void OnDrop (PointerEventData p_eventData)
    {
	    // Toggle and paging are re-enabled on every drop, even when no charm is equipped.
	    m_charmMenu.m_equippedCharmContainer.equippedToggleInteractable = true;
        m_charmMenu.CanGoToNextPage = true;
        // Drop a draggable into CharmSlot
        if (m_draggableCharm) {
            // Add it to the charm flashlight equip data
            if (m_charmMenu.m_equippedCharmContainer.charmMenuOpen) {
                FlashlightState flashlightState = m_equipCharmSlotContainer.flashlightState;
                // The container's sibling index picks the slot. If the list already has that
                // index, the entry is overwritten. Otherwise the key is appended, landing at the
                // list's end: with one entry and index 2, it becomes charms[1].
                int siblingIndex = transform.GetSiblingIndex ();
                if (flashlightState.charms.Count > siblingIndex) {
                    flashlightState.charms [siblingIndex] = m_draggableCharm.m_charmSlot.charmData.Key;
                } else {
                    flashlightState.charms.Add (m_draggableCharm.m_charmSlot.charmData.Key);
                }
                m_charmMenu.refreshCharmPages (flashlightState);
                m_equipCharmSlotContainer.refresh ();
                m_mainMenuHud.refresh ();
                // Saved only after the pages, slot row and HUD have been refreshed from the
                // changed state.
                m_dataController.Save ();

                AudioController.Play("UI-EquipCharm");
			}

            // Very important, destroy the floating charm that's our drag data
            m_draggableCharm.destroyFloatingIcon ();	
		}
	}
}

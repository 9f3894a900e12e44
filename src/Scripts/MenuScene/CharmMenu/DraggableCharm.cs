using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using GameDataEditor;
using com.ootii.Messages;

/// <summary>
/// Draggable charm.
/// This script is required to be placed on the CharmSlot prefab that has the DND functionality.
///
/// This places it's current CharmSlot transform in a dragging area.
/// This dragging area is the canvase.
/// This is so that the charm doesn't get hidden behind other UI elements.
/// Once it's been placed back to it's CharmSlot, the parent of the transform is then reverted to it's original
/// CharmSlot parent, so it functions as if it's now in another CharmSlot.
/// </summary>
public class DraggableCharm : ViewComponent, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public CharmMenu m_charmMenu;
	public CharmSlot m_charmSlot;

	protected RectTransform m_dragArea;
	protected List<CharmDragContainer> m_dragContainers;

	/// <summary>
	/// Saved in OnBeginDrag so the icon can be returned to its exact spot and draw order in the
	/// slot.
	/// </summary>
	protected int m_iconSiblingIndex;
	protected RectTransform m_currentCharm;
	protected Vector2 m_iconOriginPosition;

	public override void Initialize ()
	{
		base.Initialize ();

		m_charmSlot = GetComponent<CharmSlot> ();
	}

	/// <summary>
	/// Destroys the slot's own icon, which was reparented into the drag area. The drop container
	/// calls this after a drop.
	/// </summary>
	public void destroyFloatingIcon ()
	{
		if (m_currentCharm) {
			Destroy (m_currentCharm.gameObject);
		}
	}

	public void setDragElements (RectTransform p_dragArea, List<CharmDragContainer> p_dragContainers)
	{
		m_dragArea = p_dragArea;
		m_dragContainers = p_dragContainers;
	}

	public void OnBeginDrag (PointerEventData p_eventData)
	{
		// If charm menu is not open do thing
		// Or if current charm is dragging do nothing cancel
		if (!m_charmMenu.charmMenuActive || m_charmMenu.currentDraggingCharm != null) {
			return;
		}

		// Is not empty and is purchased
		if (m_charmSlot.active && m_charmSlot.charmState.purchased) {
			// Disabled for the whole drag. They are re-enabled in OnEndDrag, when OnDrag cancels
			// the drag, and on drop.
			m_charmMenu.m_equippedCharmContainer.equippedToggleInteractable = false;
            m_charmMenu.CanGoToNextPage = false;

			// Handle charm display area
			m_charmSlot.stopIconBobble ();
			m_currentCharm = m_charmSlot.charmIconRect;
			m_iconOriginPosition = m_currentCharm.position;
			m_iconSiblingIndex = m_currentCharm.GetSiblingIndex ();
			// Keeping the world position means the icon does not jump when it moves under the drag
			// area.
			m_currentCharm.SetParent (m_dragArea, true);
			// Tell menu that we have a charm being dragged
			m_charmMenu.currentDraggingCharm = m_currentCharm;

			// Handle container UI
			// light up area that dragging charm can be dropped in
			for (int i = 0; i < m_dragContainers.Count; i++) {
				// Empty and unlocked containers are highlighted. A locked container is only
				// opened, through activateSilent, for the photograph charm while Olly's flashlight
				// is current.
				if (m_dragContainers [i].m_charmSlot == null) {
					m_dragContainers [i].activate (this);
				} else {
					if (!m_dragContainers [i].m_charmSlot.locked) {
						m_dragContainers [i].activate (this);
					} else {
						if (m_charmMenu.m_flashlightScreen.currentFlashlight.flashlightState.id.Equals (GDEItemKeys.Flashlight_OllysFlashlight)) {
							if (m_charmSlot.charmState.id.Equals (GDEItemKeys.Charm_photograph)) {
								m_dragContainers [i].activateSilent (this);
							}
						}
					}
				}
			}

			AudioController.Play ("UI-ClickGrab");
		} else {
			// If not purchased, give bobble feedback
			m_charmSlot.startLockedJiggle ();
		}
	}

	public void OnDrag (PointerEventData p_eventData)
	{
		// If something happens that the charm menu is closed or whatever
		// then destroy the charm being dragged
		if (!m_charmMenu.charmMenuActive || m_charmMenu.currentDraggingCharm != m_currentCharm) {
			// m_currentCharm is cleared so OnEndDrag skips the ease-back for an icon that no
			// longer exists.
			destroyFloatingIcon ();
			m_currentCharm = null;
			m_charmMenu.m_equippedCharmContainer.equippedToggleInteractable = true;
            m_charmMenu.CanGoToNextPage = true;
		}

		if (m_currentCharm) {
			// Follows the raw mouse position through the game screen camera rather than the event
			// data.
			Vector2 mousePositionWorld = m_gameScreen.cam.ScreenToWorldPoint (Input.mousePosition);
			m_currentCharm.position = mousePositionWorld;
		}
	}

	public void OnEndDrag (PointerEventData p_eventData)
	{
		// Re-enabled unconditionally so a cancelled or refused drag cannot leave them disabled.
		m_charmMenu.m_equippedCharmContainer.equippedToggleInteractable = true;
		m_charmMenu.CanGoToNextPage = true;
        // When drag is over, then is functioning in another CharmSlot for sure
        if (m_currentCharm) {
			// Ease back the charm
			m_currentCharm.DOMove(m_iconOriginPosition, 0.25f).OnComplete (() => {
				// The icon is reparented with its world position kept and then its sibling index
				// restored, so the slot looks as it did before the drag.
				m_currentCharm.SetParent (m_charmSlot.transform, true);
                // Reset sibling index
                m_currentCharm.SetSiblingIndex(m_iconSiblingIndex);
                // If it's the selected one, then bobble
                if (m_charmSlot.selectToggle.isOn) {
					m_charmSlot.startIconBobble ();
				}
                m_currentCharm = null;
				// Cleared only after the 0.25 s ease-back, so OnBeginDrag refuses every new drag
				// until the icon is home.
				m_charmMenu.currentDraggingCharm = null;
            });

			// Deactivate containers
			for (int i = 0; i < m_dragContainers.Count; i++) {
				// Same filter as activation for empty and unlocked containers.
				if (m_dragContainers [i].m_charmSlot == null) {
					m_dragContainers [i].deactivate ();
				} else {
					if (!m_dragContainers [i].m_charmSlot.locked) {
						m_dragContainers [i].deactivate ();
					}
				}
			}

			AudioController.Play ("UI-ClickDrop");
		}
	}
}

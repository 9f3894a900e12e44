/*
 * Base drop target for a dragged charm: activate and activateSilent store the charm being dragged
 * and deactivate clears it, while the pointer enter, drop and exit handlers are empty virtual
 * hooks for subclasses to fill.
 */
using GameDataEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharmDragContainer : ViewComponent, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	[HideInInspector]
	public CharmMenu m_charmMenu;

	[HideInInspector]
	public CharmSlot m_charmSlot;

	protected DraggableCharm m_draggableCharm;

	protected MainMenuHud m_mainMenuHud;

	public override void Initialize()
	{
		base.Initialize();
		// Initialize must run before use; CharmMenu calls it before wiring each container.
		m_charmSlot = GetComponent<CharmSlot>();
		m_mainMenuHud = m_viewController.getView<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);
	}

	public virtual void activate(DraggableCharm p_draggableCharm)
	{
		m_draggableCharm = p_draggableCharm;
	}

	public virtual void activateSilent(DraggableCharm p_draggableCharm)
	{
		m_draggableCharm = p_draggableCharm;
	}

	public virtual void deactivate()
	{
		m_draggableCharm = null;
	}

	public virtual void OnPointerEnter(PointerEventData p_eventData)
	{
	}

	public virtual void OnDrop(PointerEventData p_eventData)
	{
	}

	public virtual void OnPointerExit(PointerEventData p_eventData)
	{
	}
}

/*
 * Drop target that unequips a charm. When a dragged equipped charm lands here, its key is removed
 * from the linked slot container's flashlight state. The slots, charm pages and HUD then refresh,
 * and the player data is saved. A CanvasGroup on the same GameObject fades in when a drag
 * activates the container and fades out on deactivate, then disables itself.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class RemoveEquippedChamDragContainer : CharmDragContainer
{
    public EquipCharmSlotContainer m_equipCharmSlotContainer;

    protected CanvasGroup m_overlay;
    protected Tweener     m_overlayTween;

    public override void Initialize()
    {
        base.Initialize();

        // Falls back to a scene search when no CharmMenu was assigned.
        if (m_charmMenu == null)
        {
            m_charmMenu = FindObjectOfType<CharmMenu>();
        }

        m_overlay = GetComponent<CanvasGroup>();
        m_overlay.gameObject.SetActive(false);
    }

    public override void activate(DraggableCharm p_draggableCharm)
    {
        base.activate(p_draggableCharm);
        // Kill(true) finishes any running fade, so the new fade always starts from alpha 0.
        if (m_overlayTween != null && m_overlayTween.IsActive())
        {
            m_overlayTween.Kill(true);
        }

        m_overlay.alpha = 0f;
        m_overlay.gameObject.SetActive(true);
        m_overlayTween = m_overlay.DOFade(1f, 0.25f);
    }

    public override void deactivate()
    {
        base.deactivate();
        if (m_overlayTween != null && m_overlayTween.IsActive())
        {
            m_overlayTween.Kill(true);
        }

        m_overlay.alpha = 1f;
        m_overlay.DOFade(0f, 0.25f).OnComplete(() => { m_overlay.gameObject.SetActive(false); });
    }

    public override void OnDrop(PointerEventData p_eventData)
    {
        // Does nothing when no charm is being dragged.
        if (m_draggableCharm)
        {
            FlashlightState flashlightState = m_equipCharmSlotContainer.flashlightState;

            flashlightState.charms.Remove(m_draggableCharm.m_charmSlot.charmData.Key);

            m_equipCharmSlotContainer.refresh();
            m_charmMenu.refreshCharmPages(flashlightState);
            m_mainMenuHud.refresh();
            m_dataController.Save();
        }
    }
}

/*
 * Builds a paged strip of charm slots, four per page, inside a panel that slides in when the equip
 * toggle turns on. That toggle calls refreshCharmPages, which rebuilds the slots from active charm
 * data minus the flashlight's own charms and then calls animateToCurrentPage. Page and in-page
 * charm index are kept in the player's charm menu data, so they survive rebuilds. Selected slots,
 * paged or equipped, pass their charm data to the menu container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharmMenu : ViewComponent
{
	/// <summary>
	/// Page math below repeats 4 as a literal, so changing this alone does not change page size.
	/// </summary>
	public const int SLOTS_PER_PAGE = 4;

	public FlashlightScreen m_flashlightScreen;

	public CharmSlot m_charmSlotPrefab;

	public RectTransform m_charmSpacingPrefab;

	public RectTransform m_charmMenuContainerRect;

	public CharmMenuContainer m_charmMenuContainer;

	public ToggleGroup m_charmToggleGroup;

	public CanvasGroup m_background;

	public CanvasGroup m_hintLabel;

	public EquipCharmSlotContainer m_equippedCharmContainer;

	public RectTransform m_charmSlider;

	public RectTransform m_charmSliderNob;

	public TextMeshProUGUI m_priceLabel;

	public RectTransform m_charmSlotHolder;

	public Button m_nextButton;

	public Button m_previousButton;

	[Header("Buttons")]
	public Button m_purchaseButton;

	public Button m_upgradeActiveButton;

	public Button m_upgradeConfirmButton;

	[Header("Charm Drag System")]
	public RectTransform m_charmDragArea;

	[Header("Tutorial")]
	public Vector2 m_tutorialFingerOffset;

	public RectTransform m_tutorialFinger;

	private bool m_tutorialOn;

	private float m_pageWidth;

	private int m_pages;

	private CharmSlot m_currentSelectedSlot;

	private Vector2 m_equipContainerOpenPosition;

	private Vector2 m_equipContainerClosePosition;

	private Vector2 m_charmMenuContainerOpenPosition;

	private Vector2 m_charmMenuContainerClosePosition;

	private Sequence m_equipOpenSequence;

	private Sequence m_equipCloseSequence;

	private GridLayoutGroup m_layout;

	private float m_charmSlotHolderXOffset;

	private List<CharmSlot> m_charmSlots;

	private bool m_charmMenuActive;

	private RectTransform m_currentDraggingCharm;

	public bool charmMenuActive
	{
		get
		{
			return m_charmMenuActive;
		}
	}

	public CharmSlot currentSelectedSlot
	{
		get
		{
			return m_currentSelectedSlot;
		}
	}

	public RectTransform currentDraggingCharm
	{
		get
		{
			return m_currentDraggingCharm;
		}
		set
		{
			m_currentDraggingCharm = value;
		}
	}

	public bool CanGoToNextPage
	{
		get
		{
			// True only when both buttons are interactable; the setter changes both.
			return m_nextButton.interactable && m_previousButton.interactable;
		}
		set
		{
			m_nextButton.interactable = value;
			m_previousButton.interactable = value;
		}
	}

	/// <summary>
	/// The empty handler lets it be raised without a null check.
	/// </summary>
	public event Action finishedTutorial = delegate
	{
	};

	public override void Initialize()
	{
		base.Initialize();
		if (iPhoneX)
		{
			TomUtils.SetBottom(rect, 10f);
		}
		m_background.alpha = 0f;
		m_background.blocksRaycasts = false;
		m_background.interactable = false;
		m_hintLabel.alpha = 0f;
		m_charmSlots = new List<CharmSlot>();
		// Closed, the menu container sits its own height below its anchor (10 more on iPhoneX) and
		// the equip container rests at y 41; open, the equip container rises by that height to sit
		// above the menu.
		m_equipContainerClosePosition = new Vector2(-5f, 41f);
		m_equipContainerOpenPosition = new Vector2(-5f, m_charmMenuContainerRect.sizeDelta.y);
		m_equippedCharmContainer.rect.anchoredPosition = m_equipContainerClosePosition;
		m_charmMenuContainerOpenPosition = new Vector2(6f, 1f);
		m_charmMenuContainerClosePosition = new Vector2(6f, 0f - m_charmMenuContainerRect.sizeDelta.y - (float)(iPhoneX ? 10 : 0));
		m_charmMenuContainerRect.anchoredPosition = m_charmMenuContainerClosePosition;
		m_charmMenuContainer.Initialize();
		m_charmMenuContainerRect.gameObject.SetActive(true);
		// Removing before adding keeps a repeated Initialize from subscribing twice.
		m_equippedCharmContainer.equipAction -= OnEquipToggle;
		m_nextButton.onClick.RemoveListener(OnNextButton);
		m_previousButton.onClick.RemoveListener(OnPreviousButton);
		m_equippedCharmContainer.equipAction += OnEquipToggle;
		m_nextButton.onClick.AddListener(OnNextButton);
		m_previousButton.onClick.AddListener(OnPreviousButton);
		m_charmSlotHolderXOffset = 3f;
	}

	public void startTutorial()
	{
		// Needs slots built by refreshCharmPages. The finger is parked on the first equipped slot
		// only to read that spot as an anchored tween target.
		Vector2 fingerTarget = m_equippedCharmContainer.m_charmSlotHolder.GetChild(0).position;
		m_tutorialFinger.position = fingerTarget;
		fingerTarget = m_tutorialFinger.anchoredPosition + m_tutorialFingerOffset;
		// It then starts on the first charm slot and loops toward the equipped slot, miming the
		// drag.
		m_tutorialFinger.position = m_charmSlotHolder.GetChild(0).position;
		m_tutorialFinger.anchoredPosition += m_tutorialFingerOffset;
		m_tutorialFinger.GetComponent<CanvasGroup>().alpha = 1f;
		m_tutorialFinger.DOAnchorPos(fingerTarget, 0.5f).SetLoops(-1);
		m_equippedCharmContainer.m_equipToggle.interactable = false;
		m_tutorialOn = true;
	}

	public void refreshCharmPages(FlashlightState p_flashlightState)
	{
		// Destroy is deferred to end of frame, so the old slots stay in the hierarchy this frame.
		for (int childIndex = m_charmSlotHolder.childCount - 1; childIndex > -1; childIndex--)
		{
			UnityEngine.Object.Destroy(m_charmSlotHolder.GetChild(childIndex).gameObject);
		}
		// A rebuild ends any running tutorial and re-enables the equip toggle.
		if (m_tutorialOn)
		{
			m_tutorialFinger.GetComponent<CanvasGroup>().alpha = 0f;
			m_tutorialOn = false;
			m_equippedCharmContainer.m_equipToggle.interactable = true;
			this.finishedTutorial();
		}
		List<CharmDragContainer> dragContainers = new List<CharmDragContainer>();
		// Every equipped slot's drag container becomes a drop target for each new draggable charm.
		for (int i = 0; i < m_equippedCharmContainer.m_charmSlotHolder.childCount; i++)
		{
			Transform child = m_equippedCharmContainer.m_charmSlotHolder.GetChild(i);
			CharmDragContainer dragContainer = child.GetComponent<CharmDragContainer>();
			dragContainer.Initialize();
			dragContainer.m_charmMenu = this;
			dragContainers.Add(dragContainer);
		}
		PlayerData playerData = m_dataController.playerData;
		List<GDECharmData> allItems = GDEDataManager.GetAllItems<GDECharmData>();
		// A null flashlight state or charm list removes nothing.
		allItems = allItems.FindAll((GDECharmData x) => x.active);
		if (p_flashlightState != null && p_flashlightState.charms != null)
		{
			allItems.RemoveAll((GDECharmData x) => p_flashlightState.charms.Contains(x.Key));
		}
		// Order: purchased visible charms, then unpurchased, then hidden; OrderBy is stable, so
		// data order holds within groups.
		allItems = (from x in allItems
		orderby playerData.charmData.GetCharmState(x.Key).hidden ? 2 : (!playerData.charmData.GetCharmState(x.Key).purchased ? 1 : 0)
		select x).ToList();
		// Ceiling division: 10 charms give 2 full pages plus 1 for the remainder, so 3.
		m_pages = Mathf.RoundToInt(allItems.Count / 4);
		CharmMenu charmMenu = this;
		int pages = m_pages;
		int extraPage;
		if (allItems.Count % 4 != 0)
		{
			extraPage = 1;
		}
		else
		{
			extraPage = 0;
		}
		charmMenu.m_pages = pages + extraPage;
		m_layout = m_charmSlotHolder.GetComponent<GridLayoutGroup>();
		m_pageWidth = m_layout.cellSize.x * 4f;
		// Each page is four cells plus a spacer cell: 100-wide cells and 3 pages give 400*3 +
		// 100*3 = 1500.
		float holderWidth = m_pageWidth * (float)m_pages + m_layout.cellSize.x * (float)m_pages;
		m_charmSlotHolder.sizeDelta = new Vector2(holderWidth, m_charmSlotHolder.sizeDelta.y);
		int slotsInPage = 0;
		m_charmSlots.Clear();
		for (int j = 0; j < allItems.Count; j++)
		{
			if (!allItems[j].active)
			{
				continue;
			}
			// A spacing element after every fourth slot fills the spacer cell counted in the
			// width.
			if (slotsInPage == 4)
			{
				RectTransform spacing = UnityEngine.Object.Instantiate(m_charmSpacingPrefab);
				spacing.SetParent(m_charmSlotHolder, false);
				slotsInPage = 0;
			}
			RectTransform slotRect = UnityEngine.Object.Instantiate(m_charmSlotPrefab.transform as RectTransform);
			slotRect.SetParent(m_charmSlotHolder, false);
			CharmSlot charmSlot = slotRect.GetComponent<CharmSlot>();
			charmSlot.Initialize();
			charmSlot.setCharm(allItems[j]);
			charmSlot.selectToggle.group = m_charmToggleGroup;
			charmSlot.SelectCharm -= OnCharmSlotSelected;
			charmSlot.SelectCharm += OnCharmSlotSelected;
			m_charmSlots.Add(charmSlot);
			DraggableCharm draggableCharm = charmSlot.GetComponent<DraggableCharm>();
			draggableCharm.Initialize();
			draggableCharm.m_charmMenu = this;
			draggableCharm.setDragElements(m_charmDragArea, dragContainers);
			slotsInPage++;
		}
		animateToCurrentPage();
	}

	private void animateToCurrentPage()
	{
		PlayerData playerData = m_dataController.playerData;
		// Clamps the stored page to 0 through m_pages - 1, as the page buttons step it unchecked
		// and the charm count can shrink.
		if (playerData.charmMenuData.currentPage < 0)
		{
			playerData.charmMenuData.currentPage = 0;
		}
		if (playerData.charmMenuData.currentPage >= m_pages)
		{
			playerData.charmMenuData.currentPage = m_pages - 1;
		}
		int currentPage = playerData.charmMenuData.currentPage;
		// Page 2 with 100-wide cells targets -800 - 200 + 3 = -997.
		float targetX = (0f - m_pageWidth) * (float)currentPage - m_layout.cellSize.x * (float)currentPage + m_charmSlotHolderXOffset;
		Vector2 targetPosition = new Vector2(targetX, m_charmSlotHolder.anchoredPosition.y);
		m_charmSlotHolder.DOAnchorPos(targetPosition, 0.25f).SetEase(Ease.InQuad).OnComplete(delegate
		{
			// After the slide, the page's slot at the stored in-page index is switched on, firing
			// OnCharmSlotSelected; an index past the last slot falls back to the page's first
			// slot.
			if (currentPage * 4 < m_charmSlots.Count)
			{
				int slotIndex = currentPage * 4 + playerData.charmMenuData.currentCharmIndex;
				if (slotIndex >= m_charmSlots.Count)
				{
					playerData.charmMenuData.currentCharmIndex = 0;
					slotIndex = currentPage * 4;
				}
				if (slotIndex >= m_charmSlots.Count || slotIndex < 0)
				{
					slotIndex = 0;
				}
				CharmSlot charmSlot = m_charmSlots[slotIndex];
				if (charmSlot.selectToggle)
				{
					charmSlot.selectToggle.isOn = true;
				}
			}
		});
		// A 300 slider and 50 nob leave 250 of travel, so page 1 of 3 sits at 125; one page stays
		// at 0.
		float sliderRange = m_charmSlider.sizeDelta.x - m_charmSliderNob.sizeDelta.x;
		float nobX = (m_pages > 1) ? sliderRange * ((float)currentPage / (float)(m_pages - 1)) : 0f;
		Vector2 nobPosition = new Vector2(nobX, m_charmSliderNob.anchoredPosition.y);
		m_charmSliderNob.DOAnchorPos(nobPosition, 0.25f).SetEase(Ease.InQuad);
		// Next hides on the last page and Previous on the first.
		if (currentPage >= m_pages - 1)
		{
			m_nextButton.gameObject.SetActive(false);
		}
		else
		{
			m_nextButton.gameObject.SetActive(true);
		}
		if (currentPage < 1)
		{
			m_previousButton.gameObject.SetActive(false);
		}
		else
		{
			m_previousButton.gameObject.SetActive(true);
		}
	}

	private void OnEquipToggle(bool p_isOn, GDEFlashlightData p_flashlightData, FlashlightState p_flashlightState)
	{
		if (p_isOn)
		{
			m_charmMenuActive = true;
			refreshCharmPages(p_flashlightState);
			// The opposite sequence is killed so the two do not pull the panels both ways; the
			// close branch mirrors this.
			if (m_equipCloseSequence != null && m_equipCloseSequence.IsActive())
			{
				m_equipCloseSequence.Kill();
			}
			m_background.DOFade(1f, 0.5f);
			m_background.blocksRaycasts = true;
			m_background.interactable = true;
			m_hintLabel.DOFade(1f, 0.5f);
			float duration = 0.5f;
			// Join runs both slides together.
			m_equipOpenSequence = DOTween.Sequence();
			m_equipOpenSequence.Append(m_charmMenuContainerRect.DOAnchorPos(m_charmMenuContainerOpenPosition, duration));
			m_equipOpenSequence.Join(m_equippedCharmContainer.rect.DOAnchorPos(m_equipContainerOpenPosition, duration));
			AudioController.Play("UI-EquipMenuOpen");
		}
		else
		{
			m_charmMenuActive = false;
			if (m_equipOpenSequence != null && m_equipOpenSequence.IsActive())
			{
				m_equipOpenSequence.Kill();
			}
			m_background.DOFade(0f, 0.5f);
			m_background.blocksRaycasts = false;
			m_background.interactable = false;
			m_hintLabel.DOFade(0f, 0.5f);
			float duration2 = 0.5f;
			m_equipCloseSequence = DOTween.Sequence();
			m_equipCloseSequence.Append(m_charmMenuContainerRect.DOAnchorPos(m_charmMenuContainerClosePosition, duration2));
			m_equipCloseSequence.Join(m_equippedCharmContainer.rect.DOAnchorPos(m_equipContainerClosePosition, duration2));
			AudioController.Play("UI-EquipMenuClose");
		}
	}

	private void OnNextButton()
	{
		// Turns off upgrade mode and resets the in-page charm to the first.
		m_charmMenuContainer.setUpgradeActive(false);
		PlayerData playerData = m_dataController.playerData;
		playerData.charmMenuData.currentPage++;
		playerData.charmMenuData.currentCharmIndex = 0;
		animateToCurrentPage();
	}

	private void OnPreviousButton()
	{
		m_charmMenuContainer.setUpgradeActive(false);
		PlayerData playerData = m_dataController.playerData;
		playerData.charmMenuData.currentPage--;
		playerData.charmMenuData.currentCharmIndex = 0;
		animateToCurrentPage();
	}

	public void OnCharmSlotSelected(CharmSlot p_slot, bool p_isOn)
	{
		// Toggle-off events are ignored.
		if (!p_isOn)
		{
			return;
		}
		// A current slot not in the paged list, as set by SetEquippedCharmView, is switched off
		// and stopped by hand.
		int previousIndex = m_charmSlots.IndexOf(m_currentSelectedSlot);
		if (previousIndex < 0 && (bool)m_currentSelectedSlot)
		{
			m_currentSelectedSlot.selectToggle.isOn = false;
			m_currentSelectedSlot.forceStopAll();
		}
		// Disallowing switch-off keeps one paged slot on.
		m_charmToggleGroup.allowSwitchOff = false;
		int slotIndex = m_charmSlots.IndexOf(p_slot);
		PlayerData playerData = m_dataController.playerData;
		if (slotIndex > -1)
		{
			// Slot 6 is stored as index 2, its place on page 1.
			playerData.charmMenuData.currentCharmIndex = slotIndex % 4;
		}
		else
		{
			playerData.charmMenuData.currentCharmIndex = 0;
		}
		m_currentSelectedSlot = p_slot;
		m_priceLabel.text = p_slot.charmData.price.ToString();
		m_charmMenuContainer.setCharm(p_slot.charmData);
	}

	public void SetEquippedCharmView(CharmSlot p_slot)
	{
		// Re-showing the current slot does nothing.
		if (m_currentSelectedSlot == p_slot)
		{
			return;
		}
		// Allowing switch-off lets every paged toggle be off while an equipped slot is shown; the
		// price label is left as is.
		m_charmToggleGroup.allowSwitchOff = true;
		if ((bool)m_currentSelectedSlot)
		{
			m_currentSelectedSlot.forceStopAll();
		}
		m_currentSelectedSlot = p_slot;
		m_charmMenuContainer.setCharm(p_slot.charmData);
	}
}

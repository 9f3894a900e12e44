/*
 * One charm slot in the charm UI. It holds a charm's data and the player's state for it, and
 * mirrors the selection Toggle with a bracket, a bobbing icon and a sound. It reports selection
 * through SelectCharm and empty-slot clicks through emptySlotPressed. Other methods show or hide
 * parts of the slot for the active, locked and blocked states and play a DOTween jiggle on the
 * icon. Initialize must run first, since it caches the icon's RectTransform and the starting
 * position the tweens reset to.
 */
using DG.Tweening;
using GameDataEditor;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharmSlot : ViewComponent
{
	public GDECharmData charmData
	{
		get
		{
			return m_charmData;
		}
	}

	public CharmState charmState
	{
		get
		{
			return m_charmState;
		}
	}

	public RectTransform charmIconRect
	{
		get
		{
			return m_charmIconRect;
		}
	}

	public Vector2 iconOriginPosition
	{
		get
		{
			return m_iconOriginPos;
		}
	}

	public Toggle selectToggle
	{
		get
		{
			return m_selectToggle;
		}
	}

	public bool active
	{
		get
		{
			return m_active;
		}
	}

	public bool locked
	{
		get
		{
			return m_locked;
		}
	}

	public bool Draggable
	{
		get
		{
			return draggable;
		}
		set
		{
			draggable = value;
		}
	}

	public override void Initialize()
	{
		base.Initialize();
		m_active = true;
		m_locked = false;
		m_charmView.Initialize();
		m_selectBracket.gameObject.SetActive(false);
		// Removing the listener before adding it keeps repeated Initialize calls from subscribing
		// twice.
		m_selectToggle.onValueChanged.RemoveListener(new UnityEngine.Events.UnityAction<bool>(OnSelectCharm));
		m_selectToggle.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(OnSelectCharm));
		m_charmIconRect = m_charmIcon.GetComponent<RectTransform>();
		// The starting anchored position is cached so the bobble can start from it and snap back
		// to it.
		m_iconOriginPos = m_charmIconRect.anchoredPosition;
		if (m_emptySlotButton)
		{
			m_emptySlotButton.onClick.RemoveListener(OnEmptySlotPressed);
			m_emptySlotButton.onClick.AddListener(OnEmptySlotPressed);
		}
		if (m_blockedView)
		{
			m_blockedView.SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides the icon, the toggle, the cost container and both CP value displays together.
	/// Each reference is checked first, so slots without some of these objects still work.
	/// </summary>
	public void setActive(bool p_active)
	{
		m_active = p_active;
		if (m_charmIcon)
		{
			m_charmIcon.SetActive(m_active);
		}
		if (m_selectToggle)
		{
			m_selectToggle.gameObject.SetActive(m_active);
		}
		if (m_charmCostContainer)
		{
			m_charmCostContainer.SetActive(m_active);
		}
		if (m_charmView)
		{
			m_charmView.m_cpValueDisplay.SetActive(m_active);
			m_charmView.m_rareCpValueDisplay.SetActive(m_active);
		}
	}

	public void setBlocked(bool p_blocked)
	{
		m_blockedView.SetActive(p_blocked);
	}

	public void setLocked(bool p_locked)
	{
		m_locked = p_locked;
		m_lockedIcon.SetActive(m_locked);
	}

	public void setCharm(GDECharmData p_charmData)
	{
		m_charmData = p_charmData;
		m_charmView.setCharm(m_charmData);
		// The state is looked up in player data by the charm's key, so the data controller must be
		// ready before this is called.
		m_charmState = m_dataController.playerData.charmData.GetCharmState(m_charmData.Key);
	}

	public void OnEmptySlotPressed()
	{
		emptySlotPressed();
	}

	public void startLockedJiggle()
	{
		if (m_lockedJiggle != null && m_lockedJiggle.IsActive())
		{
			m_lockedJiggle.Kill(true);
		}
		// Kills any running jiggle first, at its end state, so shakes do not stack. The new punch
		// moves the icon 2 units to the right over 1 second with 10 vibrations.
		m_lockedJiggle = m_charmIcon.transform.DOPunchPosition(Vector2.right * 2f, 1f, 10, 1f, false);
	}

	public void startIconBobble()
	{
		if (m_charmIconRect)
		{
			m_charmIconRect.anchoredPosition = m_iconOriginPos;
			// The icon moves 3 units up over 0.5 seconds and back again forever, as a yoyo with -1
			// loops, starting from the cached origin.
			m_iconBobble = m_charmIconRect.DOAnchorPos(m_charmIconRect.anchoredPosition + Vector2.up * 3f, 0.5f, false).SetLoops(-1, LoopType.Yoyo);
		}
	}

	public void stopIconBobble()
	{
		if (m_iconBobble != null && m_iconBobble.IsActive() && m_charmIconRect)
		{
			m_charmIconRect.anchoredPosition = m_iconOriginPos;
			m_iconBobble.Kill(true);
		}
	}

	public void forceStopAll()
	{
		if (m_selectBracketTween != null && m_selectBracketTween.IsActive())
		{
			m_selectBracketTween.Kill(true);
		}
		stopIconBobble();
		m_selectBracket.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs on every toggle change. It stops the running tweens and sets the bracket to the new
	/// value. Only when the slot is selected does it restart the bobble and play the preview sound.
	/// It always raises SelectCharm.
	/// </summary>
	private void OnSelectCharm(bool p_value)
	{
		if (m_selectBracketTween != null && m_selectBracketTween.IsActive())
		{
			m_selectBracketTween.Kill(true);
		}
		stopIconBobble();
		m_selectBracket.gameObject.SetActive(p_value);
		if (p_value)
		{
			startIconBobble();
			AudioController.Play("UI-SelectCharm-Preview");
		}
		SelectCharm(this, p_value);
	}

	public CharmView m_charmView;

	public GameObject m_charmIcon;

	public GameObject m_charmCostContainer;

	public RectTransform m_selectBracket;

	public Toggle m_selectToggle;

	public GameObject m_lockedIcon;

	public Button m_emptySlotButton;

	public GameObject m_blockedView;

	/// <summary>
	/// Both events start as empty delegates, so they can be raised without a null check.
	/// </summary>
	public System.Action emptySlotPressed = delegate
	{
	};

	public System.Action<CharmSlot, bool> SelectCharm = delegate(CharmSlot p_slot, bool p_selected)
	{
	};

	protected bool m_active;

	private bool draggable;

	protected bool m_locked;

	protected RectTransform m_charmIconRect;

	protected GDECharmData m_charmData;

	protected CharmState m_charmState;

	protected Tweener m_selectBracketTween;

	protected Tweener m_iconBobble;

	protected Tweener m_lockedJiggle;

	protected Vector2 m_iconOriginPos;
}

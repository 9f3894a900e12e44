/*
 * Drives the charm menu's detail panel. setCharm shows the chosen charm in the attached CharmView
 * and in the menu's selected slot, then decides which of the purchase, upgrade and confirm buttons
 * and the secondary label are visible, based on the charm's hidden, purchased, level and upgrade
 * state. Pressing upgrade enters an upgrade mode: it swaps the background sprite, previews the
 * next level's description with changed values highlighted, and blinks an upgrade star from
 * Update. Purchases spend souls and upgrades spend ectoplasm through the economy controller, and
 * afterwards refresh re-runs setCharm so the buttons match the new state. Initialize must run
 * first, because it fetches the CharmView everything else reads.
 */
using GameDataEditor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharmMenuContainer : ViewComponent
{
	public override void Initialize()
	{
		base.Initialize();
		// The CharmView must sit on the same GameObject, and the rest of the class reads charm
		// data and state through it.
		m_charmView = base.GetComponent<CharmView>();
		m_charmView.Initialize();
		// Each handler is removed before it is added, so a repeated Initialize call cannot
		// register the same click handler twice.
		m_purchaseButton.onClick.RemoveListener(OnPurchaseButton);
		m_upgradeActiveButton.onClick.RemoveListener(OnUpgradeActive);
		m_upgradeConfirmButton.onClick.RemoveListener(OnUpgradeConfirm);
		m_purchaseButton.onClick.AddListener(OnPurchaseButton);
		m_upgradeActiveButton.onClick.AddListener(OnUpgradeActive);
		m_upgradeConfirmButton.onClick.AddListener(OnUpgradeConfirm);
		TomUtils.SetActive(secondaryLabel, false);
		// Overrides the click sound of the confirm button only.
		m_upgradeConfirmButton.GetComponent<UIButtonEvents>().buttonSoundKey = "UI-CurrencyPopUp";
	}

	/// <summary>
	/// Updates both this panel's CharmView and the menu's selected slot and leaves upgrade mode. It
	/// then shows one of the purchase button, the upgrade button or the secondary label, or none of
	/// them. Each branch sets all three buttons and the label explicitly, so nothing left over from
	/// a previously shown charm stays visible.
	/// </summary>
	public void setCharm(GDECharmData p_charmData)
	{
		m_charmView.setCharm(p_charmData);
		m_charmMenu.currentSelectedSlot.setCharm(p_charmData);
		// This runs before the visibility checks. The inactive path restores the normal background
		// and stops the star blink, and the branches below set the buttons again.
		setUpgradeActive(false);
		if (m_charmView.charmState.hidden)
		{
			m_purchaseButton.gameObject.SetActive(false);
			m_upgradeActiveButton.gameObject.SetActive(false);
			m_upgradeConfirmButton.gameObject.SetActive(false);
			TomUtils.SetActive(secondaryLabel, false);
			return;
		}
		if (!m_charmView.charmState.purchased)
		{
			// These two charm ids cannot be bought with souls, so a notice replaces the purchase
			// button.
			if (m_charmView.charmState.id.Equals(GDEItemKeys.Charm_solvavanCharm) || m_charmView.charmState.id.Equals(GDEItemKeys.Charm_goldenSolvavanCharm))
			{
				m_purchaseButton.gameObject.SetActive(false);
				m_upgradeActiveButton.gameObject.SetActive(false);
				m_upgradeConfirmButton.gameObject.SetActive(false);
				TomUtils.SetActive(secondaryLabel, true);
				secondaryLabel.text = "Can only be obtained through leaderboard weekly challenges.";
				return;
			}
			m_purchaseButton.gameObject.SetActive(true);
			m_upgradeActiveButton.gameObject.SetActive(false);
			m_upgradeConfirmButton.gameObject.SetActive(false);
			TomUtils.SetActive(secondaryLabel, false);
			return;
		}
		else
		{
			// An upgrade is offered while level minus one is below the upgrade count. For example,
			// level 1 with 3 upgrades gives 0 < 3 and shows the upgrade button, while level 4
			// gives 3 < 3 and falls through to hiding every button.
			if (m_charmView.charmState.level - 1 < m_charmView.charmState.upgrades)
			{
				m_purchaseButton.gameObject.SetActive(false);
				m_upgradeConfirmButton.gameObject.SetActive(false);
				// For this charm id, only a notice is shown in place of the upgrade button, even
				// though upgrades remain.
				if (this.m_charmView.charmState.id.Equals(GDEItemKeys.Charm_peppermintOfSouls))
				{
					TomUtils.SetActive(secondaryLabel, true);
					secondaryLabel.text = "Upgraded only by absorbing cursed fragments.";
					m_upgradeActiveButton.gameObject.SetActive(false);
					return;
				}
				TomUtils.SetActive(secondaryLabel, false);
				m_upgradeActiveButton.gameObject.SetActive(true);
				return;
			}
			else
			{
				m_purchaseButton.gameObject.SetActive(false);
				m_upgradeActiveButton.gameObject.SetActive(false);
				m_upgradeConfirmButton.gameObject.SetActive(false);
				TomUtils.SetActive(secondaryLabel, false);
			}
			return;
		}
	}

	/// <summary>
	/// Re-runs setCharm with the view's current data. This rereads the charm state and also leaves
	/// upgrade mode.
	/// </summary>
	public void refresh()
	{
		this.setCharm(this.m_charmView.charmData);
	}

	/// <summary>
	/// Stores the mode flag and dispatches to the private overloads that restyle the panel.
	/// </summary>
	public void setUpgradeActive(bool p_active)
	{
		this.m_upgradeActive = p_active;
		if (this.m_upgradeActive)
		{
			this.setUpgradeActive();
			return;
		}
		this.setUpgradeInactive();
	}

	/// <summary>
	/// Enters the upgrade preview. It shows only the confirm button, puts the upgrade price in the
	/// cost label, and rebuilds the description from the next level's values. Upgrade data is
	/// fetched for both the current level and level + 1 so that each stat can be compared.
	/// </summary>
	private void setUpgradeActive()
	{
		this.m_charmMenuBackground.sprite = this.m_charmMenuUpgradeSprite;
		this.m_purchaseButton.gameObject.SetActive(false);
		this.m_upgradeActiveButton.gameObject.SetActive(false);
		this.m_upgradeConfirmButton.gameObject.SetActive(true);
		GDECharmUpgradesData charmUpgradeData = CharmUtils.getCharmUpgradeData(this.m_charmView.charmData.Key, (int)this.m_charmView.charmState.level);
		GDECharmUpgradesData charmUpgradeData2 = CharmUtils.getCharmUpgradeData(this.m_charmView.charmData.Key, (int)(this.m_charmView.charmState.level + 1));
		// The N0 format gives whole numbers with the current culture's thousands separators.
		this.m_upgradeCost.text = this.m_charmView.charmState.getUpgradePrice().ToString("N0");
		string text = this.m_charmView.charmData.description;
		// Each check wraps a placeholder in color and side-to-side animation tags when that stat
		// differs between the two levels, and the threshold is the smallest positive float. The
		// placeholders must still be raw at this point because replacePropertiesWithValues below
		// substitutes them. The tags keep the placeholder inside them, so it is still found there.
		if (Mathf.Abs(charmUpgradeData.heartsModifier - charmUpgradeData2.heartsModifier) > 1.4E-45f)
		{
			text = text.Replace("{heartsModifier}", "<color=#99ffa6><anim=side-to-side>{heartsModifier}</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.soulHeartModifier - charmUpgradeData2.soulHeartModifier) > 1.4E-45f)
		{
			text = text.Replace("{soulHeartModifier}", "<color=#99ffa6><anim=side-to-side>{soulHeartModifier}</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.heartDropMultiplier - charmUpgradeData2.heartDropMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{heartDropMultiplier}x", "<color=#99ffa6><anim=side-to-side>{heartDropMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.ectoplasmDropMultiplier - charmUpgradeData2.ectoplasmDropMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{ectoplasmDropMultiplier}x", "<color=#99ffa6><anim=side-to-side>{ectoplasmDropMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.healAfterRoomAmount - charmUpgradeData2.healAfterRoomAmount) > 1.4E-45f)
		{
			text = text.Replace("{healAfterRoomAmount}", "<color=#99ffa6><anim=side-to-side>{healAfterRoomAmount}</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.invincibilityTimeMultiplier - charmUpgradeData2.invincibilityTimeMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{invincibilityTimeMultiplier}x", "<color=#99ffa6><anim=side-to-side>{invincibilityTimeMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.invincibilityTimeMultiplier - charmUpgradeData2.invincibilityTimeMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{invincibilityTimeMultiplier}x", "<color=#99ffa6><anim=side-to-side>{invincibilityTimeMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.soulHeartDropMultiplier - charmUpgradeData2.soulHeartDropMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{soulHeartDropMultiplier}x", "<color=#99ffa6><anim=side-to-side>{soulHeartDropMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.magnetAttractDistance - charmUpgradeData2.magnetAttractDistance) > 1.4E-45f)
		{
			text = text.Replace("{magnetAttractDistance}M", "<color=#99ffa6><anim=side-to-side>{magnetAttractDistance}M</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.soulDropMultiplier - charmUpgradeData2.soulDropMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{soulDropMultiplier}x", "<color=#99ffa6><anim=side-to-side>{soulDropMultiplier}%</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.chainDrainMultiplier - charmUpgradeData2.chainDrainMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{chainDrainMultiplier}x", "<color=#99ffa6><anim=side-to-side>{chainDrainMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.fireDamageMultiplier - charmUpgradeData2.fireDamageMultiplier) > 1.4E-45f)
		{
			// A negative next-level value is matched against the percent form of the placeholder
			// and any other value against the x form. The poison check below uses the same rule.
			if (charmUpgradeData2.fireDamageMultiplier < 0f)
			{
				text = text.Replace("{fireDamageMultiplier}%", "<color=#99ffa6><anim=side-to-side>{fireDamageMultiplier}%</anim></color>");
			}
			else
			{
				text = text.Replace("{fireDamageMultiplier}x", "<color=#99ffa6><anim=side-to-side>{fireDamageMultiplier}x</anim></color>");
			}
		}
		if (Mathf.Abs(charmUpgradeData.poisonDamageMultiplier - charmUpgradeData2.poisonDamageMultiplier) > 1.4E-45f)
		{
			if (charmUpgradeData2.poisonDamageMultiplier < 0f)
			{
				text = text.Replace("{poisonDamageMultiplier}%", "<color=#99ffa6><anim=side-to-side>{poisonDamageMultiplier}%</anim></color>");
			}
			else
			{
				text = text.Replace("{poisonDamageMultiplier}x", "<color=#99ffa6><anim=side-to-side>{poisonDamageMultiplier}x</anim></color>");
			}
		}
		if (Mathf.Abs(charmUpgradeData.physicalDamageMultiplier - charmUpgradeData2.physicalDamageMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{physicalDamageMultiplier}x", "<color=#99ffa6><anim=side-to-side>{physicalDamageMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.projectileDamageMultiplier - charmUpgradeData2.projectileDamageMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{projectileDamageMultiplier}x", "<color=#99ffa6><anim=side-to-side>{projectileDamageMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.speedMultiplier - charmUpgradeData2.speedMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{speedMultiplier}x", "<color=#99ffa6><anim=side-to-side>{speedMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.bossHealthMultiplier - charmUpgradeData2.bossHealthMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{bossHealthMultiplier}x", "<color=#99ffa6><anim=side-to-side>{bossHealthMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.heartCollectedMultiplier - charmUpgradeData2.heartCollectedMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{heartCollectedMultiplier}x", "<color=#99ffa6><anim=side-to-side>{heartCollectedMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.noDamagePercentChance - charmUpgradeData2.noDamagePercentChance) > 1.4E-45f)
		{
			text = text.Replace("{noDamagePercentChance}%", "<color=#99ffa6><anim=side-to-side>{noDamagePercentChance}%</anim></color>");
		}
		// These fields are compared with != rather than with a tolerance.
		if (charmUpgradeData.soulRemovalAfterRoom != charmUpgradeData2.soulRemovalAfterRoom)
		{
			text = text.Replace("{soulRemovalAfterRoom}", "<color=#99ffa6><anim=side-to-side>{soulRemovalAfterRoom}</anim></color>");
		}
		if (charmUpgradeData.soulGainFromEating != charmUpgradeData2.soulGainFromEating)
		{
			text = text.Replace("{soulGainFromEating}", "<color=#99ffa6><anim=side-to-side>{soulGainFromEating}</anim></color>");
		}
		if (charmUpgradeData.dropEmberStepCount != charmUpgradeData2.dropEmberStepCount)
		{
			text = text.Replace("{dropEmberStepCount}", "<color=#99ffa6><anim=side-to-side>{dropEmberStepCount}</anim></color>");
		}
		if (charmUpgradeData.bubbleGumShieldHealth != charmUpgradeData2.bubbleGumShieldHealth)
		{
			text = text.Replace("{bubbleGumShieldHealth}", "<color=#99ffa6><anim=side-to-side>{bubbleGumShieldHealth}</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.ectoplasmDropMultiplier - charmUpgradeData2.ectoplasmDropMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{ectoplasmDropMultiplier}x", "<color=#99ffa6><anim=side-to-side>{ectoplasmDropMultiplier}x</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.heartDrainMultiplier - charmUpgradeData2.heartDrainMultiplier) > 1.4E-45f)
		{
			text = text.Replace("{heartDrainMultiplier}x", "<color=#99ffa6><anim=side-to-side>{heartDrainMultiplier}x</anim></color>");
		}
		if (charmUpgradeData.enemyDestroyCount != charmUpgradeData2.enemyDestroyCount)
		{
			text = text.Replace("{enemyDestroyCount}", "<color=#99ffa6><anim=side-to-side>{enemyDestroyCount}</anim></color>");
		}
		if (charmUpgradeData.ectoplasmNumber != charmUpgradeData2.ectoplasmNumber)
		{
			text = text.Replace("{ectoplasmNumber}", "<color=#99ffa6><anim=side-to-side>{ectoplasmNumber}</anim></color>");
		}
		if (charmUpgradeData.soulNumber != charmUpgradeData2.soulNumber)
		{
			text = text.Replace("{soulNumber}", "<color=#99ffa6><anim=side-to-side>{soulNumber}</anim></color>");
		}
		if (Mathf.Abs(charmUpgradeData.xpPercentBonus - charmUpgradeData2.xpPercentBonus) > 1.4E-45f)
		{
			text = text.Replace("{xpPercentBonus}%", "<color=#99ffa6><anim=side-to-side>{xpPercentBonus}%</anim></color>");
		}
		// Fills the placeholders with the level + 1 values, so the text previews the upgraded
		// stats. For example, a charm at level 2 shows its level 3 numbers.
		text = CharmUtils.replacePropertiesWithValues(text, this.m_charmView.charmData.Key, (int)(this.m_charmView.charmState.level + 1));
		TextAnimation component = this.m_charmView.m_descriptionLabel.GetComponent<TextAnimation>();
		component.SetText(text, true);
		// Starts the star blink that Update carries out.
		this.m_animateUpgradeStar = true;
	}

	/// <summary>
	/// In upgrade mode, this blinks the first child of the star whose index equals the current
	/// level. In each 30-frame cycle the child is on while frameCount mod 30 is 16 to 29 and off
	/// for 0 to 15. If no star exists at that index, blinking stops.
	/// </summary>
	private void Update()
	{
		if (this.m_animateUpgradeStar)
		{
			RectTransform m_upgradeStarView = this.m_charmView.m_upgradeStarView;
			if ((int)this.m_charmView.charmState.level >= m_upgradeStarView.childCount)
			{
				this.m_animateUpgradeStar = false;
				return;
			}
			Transform child = m_upgradeStarView.GetChild((int)this.m_charmView.charmState.level);
			if (Time.frameCount % 30 > 15)
			{
				TomUtils.SetActive(child.GetChild(0), true);
				return;
			}
			TomUtils.SetActive(child.GetChild(0), false);
		}
	}

	/// <summary>
	/// Leaves upgrade mode. It hides the blinking star child when the view, the state and that star
	/// all exist, then always restores the normal background, stops the blink and clears the
	/// description's text animation.
	/// </summary>
	private void setUpgradeInactive()
	{
		if (this.m_charmView && this.m_charmView.m_upgradeStarView && this.m_charmView.charmState != null)
		{
			RectTransform m_upgradeStarView = this.m_charmView.m_upgradeStarView;
			if ((int)this.m_charmView.charmState.level < m_upgradeStarView.childCount)
			{
				Transform child = m_upgradeStarView.GetChild((int)this.m_charmView.charmState.level);
				if (child && child.GetChild(0))
				{
					TomUtils.SetActive(child.GetChild(0), false);
				}
			}
		}
		this.m_charmMenuBackground.sprite = this.m_charmMenuNormalSprite;
		this.m_animateUpgradeStar = false;
		TextAnimation component = this.m_charmView.m_descriptionLabel.GetComponent<TextAnimation>();
		component.cleanup();
	}

	/// <summary>
	/// Buys the selected slot's charm with souls when the price, compared as long, is at most the
	/// balance; for example, a price of 300 with 300 souls buys it. Otherwise it refreshes the
	/// flashlight screen and switches to the store state. Nothing happens when no slot is selected
	/// or the charm is already purchased.
	/// </summary>
	private void OnPurchaseButton()
	{
		CharmSlot currentSelectedSlot = m_charmMenu.currentSelectedSlot;
		if(currentSelectedSlot)
		{
			GDECharmData charmData = currentSelectedSlot.charmData;
			PlayerData playerData = this.m_dataController.playerData;
			CharmState charmState = playerData.charmData.GetCharmState(charmData.Key);
			if (!charmState.purchased)
			{
				if ((long)charmData.price <= (long)playerData.souls)
				{
					this.m_economyController.purchaseUsingSouls(charmData.price, "charm", charmData.Key);
					charmState.purchased = true;
					// The pages and this panel are refreshed after the charm is marked purchased,
					// so both show the new state before the controllers are notified.
					this.m_charmMenu.refreshCharmPages(this.m_equippedCharmContainer.flashlightState);
					this.refresh();
					this.m_dailyChallengeController.OnPurchaseCharm();
					this.m_achievementsController.OnPurchaseCharm();
					journalController.OnPurchasedCharm(charmData.Key);
					return;
				}
				this.m_charmMenu.m_flashlightScreen.refresh();
				this.m_stateController.changeState(StateDefinition.STORE);
				return;
			}
		}
	}

	private void OnUpgradeActive()
	{
		this.setUpgradeActive(true);
	}

	/// <summary>
	/// Upgrades the shown charm if the ectoplasm balance covers getUpgradePrice. Otherwise it opens
	/// the currency conversion popup with the shortfall; for example, a price of 500 with 320
	/// ectoplasm asks for 180. The popup's PurchasedMissingEctoplasm event is wired back to this
	/// method, so the upgrade is tried again after the missing ectoplasm is bought.
	/// </summary>
	private void OnUpgradeConfirm()
	{
		if (m_charmView == null)
		{
			return;
		}
		PlayerData playerData = m_dataController.playerData;
		if ((long)playerData.ectoplasm >= (long)m_charmView.charmState.getUpgradePrice())
		{
			m_economyController.purchaseUsingEctoplasm(m_charmView.charmState.getUpgradePrice(), "charm_upgrade", m_charmView.charmData.Key);
			CharmState charmState = playerData.charmData.GetCharmState(m_charmView.charmData.Key);
			// The upgrade is applied to the state fetched from player data by key, and refresh
			// then rebuilds the buttons from it.
			charmState.upgrade();
			refresh();
			m_dailyChallengeController.OnUpgradeCharm();
			m_achievementsController.OnUpgradedCharm();
			return;
		}
		m_currencyConversionPopup = m_viewController.open<CurrencyConversionPopup>(ViewDefinition.CURRENCY_CONVERSION_POPUP);
		m_currencyConversionPopup.PurchasedMissingEctoplasm += OnUpgradeConfirm;
		m_currencyConversionPopup.setEcoplasmNeeded(m_charmView.charmState.getUpgradePrice() - playerData.ectoplasm);
	}

	public CharmMenu m_charmMenu;

	public EquipCharmSlotContainer m_equippedCharmContainer;

	protected CharmView m_charmView;

	public Button m_purchaseButton;

	public Button m_upgradeActiveButton;

	public Button m_upgradeConfirmButton;

	public TextMeshProUGUI m_upgradeCost;

	public Image m_charmMenuBackground;

	public Sprite m_charmMenuNormalSprite;

	public Sprite m_charmMenuUpgradeSprite;

	/// <summary>
	/// Set while upgrade mode is on, and Update blinks the star only while it is true.
	/// </summary>
	public bool m_animateUpgradeStar;

	public TextMeshProUGUI secondaryLabel;

	private bool m_upgradeActive;

	/// <summary>
	/// Holds the popup opened when ectoplasm is short.
	/// </summary>
	private CurrencyConversionPopup m_currencyConversionPopup;
}

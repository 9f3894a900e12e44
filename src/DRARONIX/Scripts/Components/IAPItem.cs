/*
 * Shows one store product and runs its purchase. setItemId loads the product by id, shows either
 * sold-out or the price, label and a live button, and sets the "Soul Doubler" visuals.
 * purchaseProduct checks availability again, subscribes to the IAP controller's completed and
 * failed events, then starts the store purchase. The handler that fires unsubscribes both, clears
 * the grant-visual flag and forwards to this item's own events. With m_fake set, it skips the
 * store and only raises Pressed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using EasyMobile;
using UnityEngine.Purchasing;

public class IAPItem : ViewComponent {
	public event Action Pressed = delegate { };
	public event Action<string> purchaseStartedHandler = delegate { };
	public event Action<IAPProduct> purchaseCompleteHandler = delegate { };
	public event Action<IAPProduct> purchaseFailureHandler = delegate { };

	public string id {get{return m_id;}}

	public bool m_fake;
	public Button m_purchaseButton;
	public TextMeshProUGUI m_descriptionLabel;
	public TextMeshProUGUI m_price;
	public GameObject m_soldOutView;
	private string m_id;
	private Product m_product;

	public Animator m_iconAnimator;
	public GameObject m_description1;
	public GameObject m_description2;

	public void setItemId(string p_id) {
		Initialize();
		m_id = p_id;
		m_product = InAppPurchasing.GetProduct(m_id);
		// Listeners are cleared on every call, so repeated setup leaves at most one purchase
		// listener.
		m_purchaseButton.onClick.RemoveAllListeners();
		if (!canBePurchased()) {
			if (m_soldOutView != null)
				m_soldOutView.SetActive(true);
			if (m_purchaseButton)
				m_purchaseButton.interactable = false;
		} else if (m_product != null && m_product.metadata != null) {
			if (m_soldOutView)
				m_soldOutView.SetActive(false);
			if (m_purchaseButton)
				m_purchaseButton.interactable = true;
			if (m_price != null)
				m_price.text = m_product.metadata.localizedPriceString;
			if (m_descriptionLabel != null)
				m_descriptionLabel.text = getLabelForItem(m_id);
			m_purchaseButton.onClick.AddListener(purchaseProduct);
		}

		// Update repeats this so the icon and text follow adsRemoved if it changes while the item
		// is shown.
		if (m_id.Equals("Soul Doubler") && m_iconAnimator) {
			if (m_dataController.playerData.adsRemoved) {
				m_iconAnimator.SetTrigger("x4");
				m_description1.SetActive(false);
				m_description2.SetActive(true);
			} else {
				m_description1.SetActive(true);
				m_description2.SetActive(false);
			}
		}
	}

	public void Update() {
		if (string.IsNullOrEmpty(m_id)) return;
		if (m_id.Equals("Soul Doubler") && m_iconAnimator) {
			if (m_dataController.playerData.adsRemoved) {
				m_iconAnimator.SetTrigger("x4");
				m_description1.SetActive(false);
				m_description2.SetActive(true);
			} else {
				m_description1.SetActive(true);
				m_description2.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Checks run in this order: id, product and price string, network reachability, the
	/// controller's purchase switch on iPhone, then the owned flags of the one-time products. Ids
	/// not listed in the switch pass.
	/// </summary>
	public bool canBePurchased() {
		if (string.IsNullOrEmpty(m_id)) return false;
		if (m_product == null || m_product.metadata == null || string.IsNullOrEmpty(m_product.metadata.localizedPriceString)) return false;
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;
		if (Application.platform == RuntimePlatform.IPhonePlayer && !m_iapController.purchasesEnabled) return false;
		bool l_canPurchase = true;
		switch (m_id) {
			case "Remove Ads":
				l_canPurchase = !m_dataController.playerData.adsRemoved;
				break;
			case "Soul Doubler":
				l_canPurchase = !m_dataController.playerData.soulDoublerObtained;
				break;
			case "Ads Free Pack":
				l_canPurchase = !m_dataController.playerData.launchSaleData.purchased;
				break;
			case "Ghost Key":
				l_canPurchase = !m_dataController.playerData.ghostGiftData.keyObtained;
				break;
		}
		return l_canPurchase;
	}

	public void purchaseProduct() {
		if (!canBePurchased()) {
			// A null product reports failure without contacting the store.
			purchaseFailureHandler(null);
			return;
		}
		if (m_fake) {
			Pressed();
			return;
		}

		purchaseStartedHandler(m_id);
		// Stays true for the length of this purchase and is cleared in both handlers.
		m_iapController.m_grantItemsVisual = true;
		m_iapController.PurchaseCompleted += OnPurchaseComplete;
		m_iapController.PurchaseFailed += OnPurchaseFailed;
		InAppPurchasing.Purchase(m_id);
	}

	private void OnPurchaseComplete (IAPProduct p_product) {
		// Runs setup again so a one-time product now shows as sold out.
		setItemId(m_id);
		m_iapController.m_grantItemsVisual = false;
		m_iapController.PurchaseCompleted -= OnPurchaseComplete;
		m_iapController.PurchaseFailed -= OnPurchaseFailed;
		purchaseCompleteHandler(p_product);
	}

	private void OnPurchaseFailed (IAPProduct p_product) {
		m_iapController.m_grantItemsVisual = false;
		m_iapController.PurchaseCompleted -= OnPurchaseComplete;
		m_iapController.PurchaseFailed -= OnPurchaseFailed;
		purchaseFailureHandler(p_product);
	}

	public static string getLabelForItem(string p_id) {
		string l_retValue = string.Empty;
		switch (p_id) {
			// Soul bags show their amount with group separators in the current culture, for
			// example 50,000. Unlisted ids return an empty string.
			case "Teeny Soul Bag": l_retValue = 50000.ToString("N0"); break;
			case "Small Soul Bag": l_retValue = 100000.ToString("N0"); break;
			case "Medium Soul Bag": l_retValue = 250000.ToString("N0"); break;
			case "Large Soul Bag": l_retValue = 700000.ToString("N0"); break;
			case "Remove Ads": l_retValue = "REMOVE ADS"; break;
			case "Soul Doubler": l_retValue = "MULTIPLIER"; break;
			case "Launch Sale - Ads Free Pack": l_retValue = "ADS PACK"; break;
			case "Ads Free Pack": l_retValue = "ADS PACK"; break;
		}
		return l_retValue;
	}
}

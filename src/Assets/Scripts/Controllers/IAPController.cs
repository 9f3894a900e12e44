/*
 * Turns store purchase events into in-game rewards. Initialize subscribes to the EasyMobile
 * purchase events, and OnDisable removes those handlers. When a purchase completes, a Google Play
 * receipt is sent to PlayFab for validation if the client is logged in. The product is then
 * granted by its exact name into the shared player data, which is saved before PurchaseCompleted
 * is raised for listeners.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using EasyMobile;
using SimpleJSON;
using PlayFab;
using PlayFab.ClientModels;

public class IAPController: CnCController {

	private static Dictionary<string, int> stockMap;

	public bool purchasesEnabled;

	/// <summary>
	/// When false, the ads-free packs directly mark the pup charm and the lamp flashlight as
	/// purchased and unlocked. When true, the packs leave those two items untouched. Initialize
	/// resets this flag to false.
	/// </summary>
	public bool m_grantItemsVisual;

	/// <summary>
	/// PlayFab receives these no-op callbacks, so the result of receipt validation never affects
	/// what is granted below.
	/// </summary>
	private static Action<ValidateGooglePlayPurchaseResult> onValidateSuccess = x => {/*do nothing*/};
	private static Action<PlayFabError> onValidateFail = x => {/*do nothing*/};

	/// <summary>
	/// Both events start with an empty handler, so raising them with no subscribers does not throw.
	/// </summary>
	public event Action<IAPProduct> PurchaseCompleted = a => {/*do nothing*/};
	public event Action<IAPProduct> PurchaseFailed= a => {};

	/// <summary>
	/// The base initialization runs first, and the store handlers are attached after it. Purchases
	/// that complete before this call reach no handler here.
	/// </summary>
	public override void Initialize(){
		base.Initialize ();
		m_grantItemsVisual = false;

		InAppPurchasing.PurchaseCompleted += OnPurchaseCompleted;
		InAppPurchasing.PurchaseFailed += OnPurchaseFailed;
	}

	/// <summary>
	/// Rewards are chosen by matching the product name exactly. An unlisted name grants nothing but
	/// is still saved and reported as completed.
	/// </summary>
	private void OnPurchaseCompleted(IAPProduct p_product){
		PlayerData playerData = m_dataController.playerData;
		Product vProduct = InAppPurchasing.GetProduct (p_product.Name);
		// The receipt is a JSON wrapper whose Payload field is itself a JSON string carrying the
		// purchase data and the signature that PlayFab checks.
		if (vProduct != null && vProduct.hasReceipt) {
			// Validate the receipt with PlayFab
			JSONNode wrapper = JSON.Parse (vProduct.receipt);
			if (PlayFabClientAPI.IsClientLoggedIn ()) {
				JSONNode receipt = JSON.Parse (wrapper ["Payload"].Value);
				// The price is sent in hundredths of the currency unit: 4.99 becomes 499.
				// decimal.ToUInt32 truncates, so 0.995 becomes 99.
				ValidateGooglePlayPurchaseRequest validateReceiptRequest = new ValidateGooglePlayPurchaseRequest {
					CurrencyCode = vProduct.metadata.isoCurrencyCode,
					PurchasePrice = decimal.ToUInt32 (vProduct.metadata.localizedPrice * 100),
					ReceiptJson = receipt ["json"].Value,
					Signature = receipt ["signature"].Value
				};

				// Validation is asynchronous and does not block: the grant below always runs,
				// whether or not the client is logged in or validation succeeds.
				PlayFabClientAPI.ValidateGooglePlayPurchase (validateReceiptRequest, onValidateSuccess, onValidateFail);
			}
		}
		switch (p_product.Name) {
		case "Remove Ads":
			{
				playerData.adsRemoved = true;
				break;
			}
		case "Soul Doubler":
			{
				playerData.soulDoublerObtained = true;
				break;
			}
		case "Teeny Soul Bag":
			{
				// Each soul bag passes a fixed soul amount to the economy controller: 50000,
				// 100000, 250000 or 700000.
				m_economyController.realMoneyPurchaseSouls (50000);
				break;
			}
		case "Small Soul Bag":
			{
				m_economyController.realMoneyPurchaseSouls (100000);
				break;
			}
			case "Medium Soul Bag":
			{
				m_economyController.realMoneyPurchaseSouls (250000);
				break;
			}
		case "Large Soul Bag":
			{
				m_economyController.realMoneyPurchaseSouls (700000);
				break;
			}
		// This case and the launch-sale case below perform identical grants. Both also mark the
		// launch sale purchased and disabled, which stops prepareLaunchSaleNotification from
		// scheduling its reminder.
		case "Ads Free Pack":
			{
				playerData.adsRemoved = true;
				if (!m_grantItemsVisual) {
					CharmState charmState = playerData.charmData.GetCharmState (GameDataEditor.GDEItemKeys.Charm_pupCharm);
					charmState.purchased = true;
					charmState.hidden = false;

					FlashlightState flashlightState = playerData.GetFlashlightState (GameDataEditor.GDEItemKeys.Flashlight_GorgersLamp);
					flashlightState.purchased = true;
					flashlightState.locked = false;
				}
				LaunchSaleData launchSaleState = m_dataController.playerData.launchSaleData;
				launchSaleState.purchased = true;
				launchSaleState.disabled = true;
				break;
			}
		case "Launch Sale - Ads Free Pack":
			{
				playerData.adsRemoved = true;
				if (!m_grantItemsVisual) {
					CharmState charmState = playerData.charmData.GetCharmState (GameDataEditor.GDEItemKeys.Charm_pupCharm);
					charmState.purchased = true;
					charmState.hidden = false;

					FlashlightState flashlightState = playerData.GetFlashlightState (GameDataEditor.GDEItemKeys.Flashlight_GorgersLamp);
					flashlightState.purchased = true;
					flashlightState.locked = false;
				}
				LaunchSaleData launchSaleState = m_dataController.playerData.launchSaleData;
				launchSaleState.purchased = true;
				launchSaleState.disabled = true;
				break;
			}
		case "Ghost Key":
			{
				playerData.ghostGiftData.keyObtained = true;
				break;
			}
		}
		// The grant is saved before listeners are notified, so any handler that reads player data
		// sees the new state.
		m_dataController.Save ();
		PurchaseCompleted (p_product);
	}

	/// <summary>
	/// Store failures are passed on unchanged, and no player data is touched.
	/// </summary>
	private void OnPurchaseFailed(IAPProduct p_product){
		PurchaseFailed (p_product);
	}

	/// <summary>
	/// Removes the handlers that Initialize attached, so a disabled controller stops granting
	/// purchases.
	/// </summary>
	void OnDisable(){
		InAppPurchasing.PurchaseCompleted -= OnPurchaseCompleted;
		InAppPurchasing.PurchaseFailed -= OnPurchaseFailed;
	}
}

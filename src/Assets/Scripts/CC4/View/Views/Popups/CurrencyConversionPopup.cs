/*
 * Offers to convert souls into a set amount of ectoplasm at five souls each, with a pop-in scale,
 * a background fade and a delayed slide of the head graphic. The caller sets the amount through
 * setEcoplasmNeeded. Confirming spends the souls, grants the ectoplasm, raises
 * PurchasedMissingEctoplasm and closes the popup; a short balance sends the game to the store
 * state instead. close raises closeAction, detaches the buttons and lets base.close run when the
 * head tween ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CurrencyConversionPopup : CnCView
{
    public RectTransform m_molliHead;
    public RectTransform m_popupContent;
    public CanvasGroup m_background;
    public TextMeshProUGUI m_soulCount;
    public TextMeshProUGUI m_ectoplasmCount;
    public Button m_confirmButton;
    public Button m_exitButton;

    public event Action PurchasedMissingEctoplasm = () => { };
    public event Action closeAction = () => { };

    int m_ecoplasmNeeded;
    int m_soulCost;

    public override void open()
    {
        Vector3 originalScale = m_popupContent.localScale;
        m_popupContent.localScale = originalScale * 0.5f;
        m_popupContent.DOScale(originalScale, 0.5f).SetEase(Ease.OutElastic);

        m_background.alpha = 0;
        m_background.DOFade(1, 0.5f);

        float originalY = m_molliHead.anchoredPosition.y;
        // The head starts at the anchor origin and waits one second before a two-second slide back
        // to its laid-out height.
        m_molliHead.anchoredPosition = Vector2.zero;
        m_molliHead.DOAnchorPosY(originalY, 2).SetDelay(1f);

        m_confirmButton.onClick.AddListener(OnConfirmButton);
        m_exitButton.onClick.AddListener(OnExitButton);
    }

    public override void update(float p_delta)
    {
        if (backButtonPressed)
        {
            OnExitButton();
        }
    }

    public override void close()
    {
        closeAction();
        m_confirmButton.onClick.RemoveListener(OnConfirmButton);
        m_exitButton.onClick.RemoveListener(OnExitButton);
        m_popupContent.DOScale(m_popupContent.localScale * 0.5f, 0.5f).SetEase(Ease.InBack);
        m_molliHead.DOMoveY(0, 0.5f).OnComplete(base.close);

        m_background.interactable = false;
        m_background.blocksRaycasts = false;
        m_background.DOFade(0, 0.5f);
    }

    public void setEcoplasmNeeded(int p_ecoplasmNeeded)
    {
        m_ecoplasmNeeded = p_ecoplasmNeeded;
        // Five souls per ectoplasm: 30 needed shows 30 and 150, formatted with group separators.
        m_soulCost = m_ecoplasmNeeded * 5;
        m_ectoplasmCount.text = m_ecoplasmNeeded.ToString("N0");
        m_soulCount.text = m_soulCost.ToString("N0");
    }

    private void OnConfirmButton()
    {
        // Checks the stored balance against the cost from the last setEcoplasmNeeded call.
        if (m_dataController.playerData.souls >= m_soulCost)
        {
            m_economyController.purchaseUsingSouls(m_soulCost, "ectoplasm", m_ecoplasmNeeded + "ectoplasm");
            m_economyController.giveEcoplasmCurrency(m_ecoplasmNeeded, "exchange");

            PurchasedMissingEctoplasm();

            m_viewController.close(ViewDefinition.CURRENCY_CONVERSION_POPUP);
        }
        else
        {
            m_stateController.changeState(StateDefinition.STORE);
        }

        // Saves in both branches.
        m_dataController.Save();
    }

    private void OnExitButton()
    {
        m_viewController.close(ViewDefinition.CURRENCY_CONVERSION_POPUP);
    }
}

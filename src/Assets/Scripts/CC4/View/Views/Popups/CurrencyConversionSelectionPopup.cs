/*
 * Lets the player choose how much ectoplasm to buy with souls, in steps of INCREMENT_AMOUNT at
 * five souls per ectoplasm, and buy repeatedly without leaving. open resets the choice to one
 * step. Each add, subtract or purchase reruns EvaluateButtons, which tints an unaffordable cost
 * red and shows the add button only when the next step is affordable. Confirming with too few
 * souls switches to the store state. Closing raises closeAction, plays the exit tweens and
 * destroys the object after half a second.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CurrencyConversionSelectionPopup : CnCView
{
    /// <summary>
    /// The add and subtract buttons and open set the amount to this value times currentIncrement.
    /// </summary>
    public const int INCREMENT_AMOUNT = 50;
    
    public event Action closeAction = () => { };

    public RectTransform m_molliHead;
    public RectTransform m_popupContent;
    public CanvasGroup m_background;
    public RectTransform ectoplasmContainer;
    public TextMeshProUGUI m_soulCount;
    public TextMeshProUGUI m_ectoplasmCount;
    public Button m_confirmButton;
    public Button m_exitButton;
    public Button m_addButton;
    public Button m_subtractButton;

    private int currentEctoplasm;
    private int currentSoulCost;
    /// <summary>
    /// Step count, set to 1 on open; the buttons keep it at 1 or more because subtract is shown
    /// only above 1.
    /// </summary>
    private int currentIncrement;


    public override void open()
    {
        Vector3 originalScale = m_popupContent.localScale;
        m_popupContent.localScale = originalScale * 0.5f;
        m_popupContent.DOScale(originalScale, 0.5f).SetEase(Ease.OutElastic);

        m_background.alpha = 0;
        m_background.DOFade(1, 0.5f);

        float originalY = m_molliHead.anchoredPosition.y;
        m_molliHead.anchoredPosition = Vector2.zero;
        m_molliHead.DOAnchorPosY(originalY, 2).SetDelay(1f);

        m_confirmButton.onClick.AddListener(OnConfirmButton);
        m_addButton.onClick.AddListener(OnAddButton);
        m_subtractButton.onClick.AddListener(OnSubtractButton);
        m_exitButton.onClick.AddListener(OnExitButton);

        currentIncrement = 1;
        SetEctoplasmExchange(INCREMENT_AMOUNT);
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
        m_molliHead.DOMoveY(0, 0.5f);

        m_background.interactable = false;
        m_background.blocksRaycasts = false;
        m_background.DOFade(0, 0.5f);

        // The delayed call ignores time scale and destroys the object once the half-second tweens
        // finish, rather than going through base.close.
        DOVirtual.DelayedCall(0.5f, () => { Destroy(gameObject); }, true);
    }

    public void SetEctoplasmExchange(int ectoplasm)
    {
        currentEctoplasm = ectoplasm;
        // Five souls per ectoplasm: 150 ectoplasm costs 750 souls.
        currentSoulCost = currentEctoplasm * 5;
        m_ectoplasmCount.text = currentEctoplasm.ToString("N0");
        EvaluateButtons();
    }

    public void EvaluateButtons()
    {
        m_soulCount.text = HasEnoughSouls(currentEctoplasm) ? currentSoulCost.ToString("N0") : $"<color=#F86262>{currentSoulCost.ToString("N0")}</color>";

        // Looks one step ahead: at step 2 (100 ectoplasm) the add button stays only if the player
        // holds at least 750 souls, the cost of 150.
        if (HasEnoughSouls(INCREMENT_AMOUNT * (currentIncrement + 1)))
        {
            m_addButton.SetActive(true);
        }
        else
        {
            m_addButton.SetActive(false);
        }

        
        if (currentIncrement > 1)
        {
            m_subtractButton.SetActive(true);
        }
        else
        {
            m_subtractButton.SetActive(false);
        }
    }

    public bool HasEnoughSouls(int ectoplasm)
    {
        int soulCost = ectoplasm * 5;
        return m_dataController.playerData.souls >= soulCost;
    }

    public void OnAddButton()
    {
        currentIncrement++;
        SetEctoplasmExchange(INCREMENT_AMOUNT * currentIncrement);
    }

    public void OnSubtractButton()
    {
        currentIncrement--;
        SetEctoplasmExchange(INCREMENT_AMOUNT * currentIncrement);
    }

    private void OnConfirmButton()
    {
        if (m_dataController.playerData.souls >= currentSoulCost)
        {
            m_economyController.purchaseUsingSouls(currentSoulCost, "ectoplasm", currentEctoplasm + "ectoplasm");
            m_economyController.giveEcoplasmCurrency(currentEctoplasm, "exchange");
            // A missing counter only logs a warning, because the purchase has already been
            // applied.
            var counter = GameObject.FindObjectOfType<EctoplasmCounterView>();
            if (counter)
            {
                counter.createRewardFlow(currentEctoplasm, m_dataController.playerData.ectoplasm, ectoplasmContainer);
            }
            else
            {
                DebugConsole.LogWarning("Couldn't find Ectoplasm Counter");
            }


            // The popup stays open after a purchase, so the buttons and the red tint are rechecked
            // against the reduced balance while the chosen amount is kept.
            EvaluateButtons();
            m_dataController.Save();
        }
        else
        {
            m_stateController.changeState(StateDefinition.STORE);
        }
    }

    private void OnExitButton()
    {
        m_confirmButton.onClick.RemoveListener(OnConfirmButton);
        m_addButton.onClick.RemoveListener(OnAddButton);
        m_subtractButton.onClick.RemoveListener(OnSubtractButton);
        m_exitButton.onClick.RemoveListener(OnExitButton);
        m_viewController.close(ViewDefinition.CURRENCY_CONVERSION_SELECT_POPUP);
    }
}

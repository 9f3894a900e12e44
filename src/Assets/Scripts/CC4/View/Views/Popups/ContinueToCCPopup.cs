/*
 * Shows a two-choice popup that slides up from below the screen and reports the player's answer
 * through the Confirm or Deny event. It also has a toggle that shows or hides an info panel and
 * its backdrop. Listeners are attached in open and detached by whichever answer button is pressed
 * first, so each opening delivers at most one answer. close plays the reverse slide before the
 * base view closes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ContinueToCCPopup : CnCView
{
    public UIBackground background;
    public RectTransform contentPopup;
    public Button confirmButton;
    public Button denyButton;
    public Toggle infoToggle;
    public GameObject infoBackground;
    public GameObject infoPanel;
    
    /// <summary>
    /// Empty default handlers let Confirm and Deny be raised with no subscribers.
    /// </summary>
    public event Action Confirm = () => { };
    public event Action Deny = () => { };

    public override void open()
    {
        background.fade(0, 1, 1);
        Vector2 anchoredPos = contentPopup.anchoredPosition;
        // Parks the content one content-height below its laid-out spot, keeping x, so the tween
        // rises back to the stored position.
        contentPopup.anchoredPosition = new Vector2(anchoredPos.x, -contentPopup.sizeDelta.y);
        contentPopup.DOAnchorPos(anchoredPos, 1).SetEase(Ease.OutBack);
        AddListeners();
    }

    public override void close()
    {
        background.fade(1, 0, 1);
        Vector2 anchoredPos = new Vector2(contentPopup.anchoredPosition.x, -contentPopup.sizeDelta.y);
        contentPopup.DOAnchorPos(anchoredPos, 1).SetEase(Ease.InBack).OnComplete(base.close);
    }

    private void AddListeners()
    {
        confirmButton.onClick.AddListener(OnConfirmButton);
        denyButton.onClick.AddListener(OnDenyButton);
        infoToggle.onValueChanged.AddListener(OnInfoToggle);
    }

    private void RemoveListeners()
    {
        confirmButton.onClick.RemoveListener(OnConfirmButton);
        denyButton.onClick.RemoveListener(OnDenyButton);
        infoToggle.onValueChanged.RemoveListener(OnInfoToggle);
    }

    private void OnConfirmButton()
    {
        RemoveListeners();
        Confirm();
    }

    private void OnDenyButton()
    {
        RemoveListeners();
        Deny();
    }

    private void OnInfoToggle(bool isOn)
    {
        infoBackground.SetActive(isOn);
        infoPanel.SetActive(isOn);
    }
}

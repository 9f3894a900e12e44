/*
 * Moves a daily-challenge loot box between locked, unlocked and claimed looks, with each method
 * setting the lock, sprite, open button and reroll button together. animateUnlock fades an overlay
 * in and the lock out before switching to the unlocked state, which starts a jump tween. Claiming
 * or relocking kills that tween and restores the icon's recorded position and size. The open
 * button raises openAction, and the reroll button opens the reroll popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeLootBox : ViewComponent
{
    public          Image           m_lootBoxIcon;
    public          CanvasGroup     m_lootBoxGroup;
    public          CanvasGroup     m_lootBoxInstructions;
    public          Button          m_openButton;
    public          CanvasGroup     m_lock;
    public          CanvasGroup     m_lockOverlay;
    public          Button          m_rerollButton;
    public          RerollChallengePopup m_rerollPopup;
    public          Sprite          m_prizeSprite;
    public          Sprite          m_claimedLootBoxIcon;

    /// <summary>
    /// Captured in Initialize. The icon's position and size undo the jump tween, and m_originPoint
    /// lets setToOriginPosition put the whole view back.
    /// </summary>
    protected       Vector2         m_originPoint;
    protected       Vector2         m_originalLootBoxPosition;
    protected       Vector2         m_originLootBoxScale;

    private         Sequence        m_jumpSequence;

    public event Action openAction = delegate { };

    public override void Initialize()
    {
        base.Initialize();

        m_lootBoxIcon.sprite = m_prizeSprite;
        m_originPoint = rect.anchoredPosition;

        // Removing before adding keeps a second Initialize from registering the handler twice. The
        // button stays non-interactive until setToUnlocked.
        m_openButton.onClick.RemoveListener(OnOpen);
        m_openButton.onClick.AddListener(OnOpen);
        m_openButton.interactable = false;

        m_originalLootBoxPosition = m_lootBoxIcon.rectTransform.anchoredPosition;
        m_originLootBoxScale = m_lootBoxIcon.rectTransform.sizeDelta;

        m_rerollButton.onClick.RemoveListener( OnRerollDailyChallenges );
        m_rerollButton.onClick.AddListener( OnRerollDailyChallenges );
        m_rerollButton.gameObject.SetActive( false );
    }

    public void setToUnlocked()
    {
        m_lootBoxIcon.sprite = m_prizeSprite;
        m_lock.alpha = 0;
        m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxIcon.rectTransform, 0.2f, 1.52f, 10.0f);
        m_openButton.interactable = true;
        m_rerollButton.gameObject.SetActive( false );
    }

    public void setToClaimed()
    {
        if (m_jumpSequence != null && m_jumpSequence.IsActive())
        {
            // Kill(true) completes the tween before killing it, and the icon's position and size
            // are then reset to the values recorded in Initialize.
            m_jumpSequence.Kill(true);
        }
        m_lock.alpha = 0;
        m_openButton.interactable = false;
        m_lootBoxIcon.sprite = m_claimedLootBoxIcon;
        m_lootBoxIcon.rectTransform.anchoredPosition = m_originalLootBoxPosition;
        m_lootBoxIcon.rectTransform.sizeDelta = m_originLootBoxScale;
        m_rerollButton.gameObject.SetActive( true );
    }

    public void SetLocked()
    {
        if (m_jumpSequence != null && m_jumpSequence.IsActive())
        {
            m_jumpSequence.Kill(true);
        }

        m_lootBoxIcon.sprite = m_prizeSprite;
        m_openButton.interactable = false;
        m_lock.alpha = 1;
        m_lockOverlay.alpha = 0;
        m_lootBoxIcon.rectTransform.anchoredPosition = m_originalLootBoxPosition;
        m_lootBoxIcon.rectTransform.sizeDelta = m_originLootBoxScale;
        m_rerollButton.gameObject.SetActive( false );
    }

    public void animateUnlock()
    {
        Sequence seq = DOTween.Sequence();
        // The overlay fades in over 1 s, then the lock fades out over 1 s, so setToUnlocked runs
        // about 2 s after the call.
        seq.Append(m_lockOverlay.DOFade(1, 1));
        seq.Append(m_lock.DOFade(0,1));
        seq.AppendCallback(setToUnlocked);
    }

    public void setLoopBoxGroupAlpha( float p_alpha )
    {
        m_lootBoxGroup.alpha = p_alpha;
    }

    public void setToOriginPosition()
    {
        rect.anchoredPosition = m_originPoint;
    }

    private void OnOpen()
    {
        openAction();
    }

    private void OnRerollDailyChallenges()
    {
        m_rerollPopup.open( true );
    }
}

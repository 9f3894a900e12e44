/*
 * DOTween helpers: a guarded kill and an endlessly looping hop for UI elements.
 */
using DG.Tweening;
using UnityEngine;

public static class TweenUtility
{
    /// <summary>
    /// Null and inactive tweens are skipped, so this can be called on a tween that is missing or
    /// already killed.
    /// </summary>
    public static void Kill(Tween p_tween, bool p_complete = false)
    {
        if (p_tween != null && p_tween.IsActive())
            p_tween.Kill(p_complete);
    }

    public static Sequence DoJumpSequence(RectTransform p_rect, float p_jumpDuration, float p_interval, float p_jumpHeight, TweenCallback p_onJump = null)
    {
        // The rest height is read once, so each loop returns to the height the rect had at
        // creation. The sequence loops forever (-1) until the caller kills it.
        float y = p_rect.anchoredPosition.y;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(p_rect.DOAnchorPosY(y + p_jumpHeight, p_jumpDuration * 0.5f).SetEase(Ease.OutQuad));
        sequence.Append(p_rect.DOAnchorPosY(y, p_jumpDuration * 0.5f).SetEase(Ease.InQuad));
        if (p_onJump != null)
            sequence.AppendCallback(p_onJump);
        sequence.AppendInterval(p_interval);
        sequence.SetLoops(-1);
        return sequence;
    }
}

using DG.Tweening;
using UnityEngine;

/// <summary>
/// A dark full-screen overlay with a cutout whose size is tweened to close onto a point or open
/// from it.
/// </summary>
public class DarkOverlayController : Controller {
    public Canvas m_canvas;
    public RectTransform m_cutout;
    public RectTransform m_overlay;
    /// <summary>
    /// Fully open cutout size for open and close. reveal grows to twice the screen height instead.
    /// </summary>
    float m_maxSize= 568;

    #region create cutouts and open and close the menu
    /// <summary>
    /// Setups the overlay for transitions
    /// </summary>
    public void setupOverlay()
    {
        m_overlay.gameObject.SetActive(true);
        m_cutout.gameObject.SetActive(true);
        // Reset to zero, so a cutout whose size is not set afterwards starts fully closed.
        m_cutout.sizeDelta = Vector2.zero;
    }

    public void setCanvasOrder(int p_order)
    {
        m_canvas.sortingOrder = p_order;
    }

    /// <summary>
    /// animates the UI element closed instead of defaulting to the middle of the screen
    /// </summary>
    /// <param name="p_uiPoint">P UI point.</param>
    /// <param name="duration">Duration.</param>
    public void animateCloseOnUIElement(Vector2 p_uiPoint, float duration, float p_radius = 0)
    {
        setupOverlay();
        // The world-space point is converted into the view controller canvas before the cutout is
        // placed.
        m_cutout.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_uiPoint);
        // Starts fully open, then shrinks to p_radius. With radius 0 the screen ends fully dark,
        // and the overlay stays active.
        m_cutout.sizeDelta = new Vector2(m_maxSize, m_maxSize);
        m_cutout.DOSizeDelta(new Vector2(p_radius, p_radius), duration);
    }

    /// <summary>
    /// closes the menu
    /// </summary>
    public void close(Vector2 p_point, float p_duration, float p_radius = 0)
    {
        setupOverlay();
        m_cutout.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_point);
        m_cutout.sizeDelta = new Vector2(m_maxSize, m_maxSize);
        m_cutout.DOSizeDelta(new Vector2(p_radius, p_radius), p_duration);
    }

    public void closeNoReset (Vector2 p_point, float p_duration, float p_radius = 0, Ease ease = Ease.Linear)
    {
        // Tweens from the current size and leaves the position and active state unchanged.
        m_cutout.DOSizeDelta(new Vector2(p_radius, p_radius), p_duration).SetEase(ease);
    }

    /// <summary>
    /// opens a circle on a point
    /// </summary>
    public void openCircleInRadius(Vector2 p_point, float p_duration, float p_radius)
    {
        setupOverlay();
        m_cutout.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_point);
        // Starts at zero, and OutBack overshoots a little before settling at p_radius.
        m_cutout.sizeDelta = Vector2.zero;
        m_cutout.DOSizeDelta(new Vector2(p_radius, p_radius), p_duration).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// opens a circle on a point
    /// </summary>
    /// <param name="p_point">P point.</param>
    /// <param name="p_duration">P duration.</param>
    public void open(Vector2 p_point, float p_duration)
    {
        setupOverlay();
        openNoReset(p_point, p_duration);
    }

    public void openNoReset(Vector2 p_point, float p_duration, Ease ease = Ease.Linear)
    {
        Vector2 expandSize = new Vector2(m_maxSize, m_maxSize);
        m_cutout.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_point);
        // The overlay is hidden only once the tween completes, through deactivateOverlay.
        m_cutout.DOSizeDelta(expandSize, p_duration).SetEase(ease).OnComplete(deactivateOverlay);
    }

    /// <summary>
    /// opens the silhouette to the main menu
    /// </summary>
    public void reveal(Vector2 p_point, float p_duration, Ease ease = Ease.Linear)
    {
        m_cutout.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_point);
        // Grows to twice the screen height rather than to m_maxSize.
        Vector2 expandSize = Screen.height * 2 * Vector2.one;
        m_cutout.DOSizeDelta(expandSize, p_duration).SetEase(ease).OnComplete(deactivateOverlay);
    }

    /// <summary>
    /// Called after animation complete to hide the dark overlay, so the transitions are correct
    /// </summary>
    public void deactivateOverlay()
    {
        m_overlay.gameObject.SetActive(false);
        m_cutout.gameObject.SetActive(false);
        // The size goes back to zero, so the next opening starts from closed.
        m_cutout.sizeDelta = Vector2.zero;
    }
    #endregion
}

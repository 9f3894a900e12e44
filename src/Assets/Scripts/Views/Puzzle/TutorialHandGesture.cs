/*
 * Plays a looping tutorial gesture in which a hand sprite fades in, presses down, slides from a
 * start point to an end point and fades out, leaving a trail of short-lived arrow pointers behind
 * it. playHandGesture works out one travel direction from the two points and builds a DOTween
 * sequence. Callbacks in that sequence switch the m_spawnPointers flag on and off. Update reads
 * that flag and the direction flags, and drops a rotated pointer each time the hand has moved far
 * enough. killGesture stops the sequence and hides the hand.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class TutorialHandGesture : ViewComponent
{
    /// <summary>
    /// Passed to DOAnchorPos as a duration, so every slide takes one second whatever its length; a
    /// longer gesture therefore moves faster and leaves pointers further apart in time.
    /// </summary>
    public const float GESTURE_SPEED = 1.0f;
    /// <summary>
    /// Distance in anchored units that the hand must travel after the last pointer before Update
    /// spawns the next one.
    /// </summary>
    public const float MAX_DISTANCE_BEFORE_SPAWN_POINTER = 16f;

    public RectTransform m_hand;
    public Image m_handImage;
    public CanvasGroup m_handCanvasGroup;
    public Sprite m_handFingerUp;
    public Sprite m_handFingerDown;
    public RectTransform m_pointerPrefab;
    
    /// <summary>
    /// Turned on by the sequence callback when the finger presses down and off in OnComplete;
    /// Update spawns pointers only while it is true.
    /// </summary>
    private bool m_spawnPointers;

    /// <summary>
    /// playHandGesture clears all four flags and then sets at most one of them; Update uses that
    /// one to pick the pointer's offset and rotation.
    /// </summary>
    public bool m_isMovingUp;
    public bool m_isMovingDown;
    public bool m_isMovingRight;
    public bool m_isMovingLeft;

    /// <summary>
    /// Anchored position of the hand when the last pointer was spawned; Update measures travel from
    /// here.
    /// </summary>
    private Vector2 m_handPointerLastPosition;

    private Sequence m_handSequence;

    /// <summary>
    /// Leaves the hand invisible and showing the finger-up sprite, which is the same look a new
    /// gesture starts from.
    /// </summary>
    public void killGesture ()
    {
        if(m_handSequence != null && m_handSequence.IsActive ())
        {
            m_handSequence.Kill (true);
        }

        m_handImage.sprite = m_handFingerUp;
        m_handCanvasGroup.alpha = 0f;
    }

    public void playHandGesture (Vector2 p_startPos, Vector2 p_endPos, bool p_loop = true)
    {
        // A running sequence is killed first so that two sequences never drive the hand at the
        // same time.
        if(m_handSequence != null && m_handSequence.IsActive ())
        {
            m_handSequence.Kill (true);
        }

        m_isMovingUp = false;
        m_isMovingDown = false;
        m_isMovingRight = false;
        m_isMovingLeft = false;
        m_spawnPointers = false;

        // Horizontal movement takes priority: from (0,0) to (100,-50) only m_isMovingRight is set,
        // and up or down is chosen only when both x values are equal.
        if(p_startPos.x > p_endPos.x)
        {
            m_isMovingLeft = true;
        }
        else if (p_startPos.x < p_endPos.x)
        {
            m_isMovingRight = true;
        }
        else if (p_startPos.y < p_endPos.y)
        {
            m_isMovingUp = true;
        }
        else if (p_startPos.y > p_endPos.y)
        {
            m_isMovingDown = true;
        }

        // The hand is placed at the start point, transparent and finger up, before the sequence
        // fades it in.
        m_hand.anchoredPosition = p_startPos;
        m_handImage.sprite = m_handFingerUp;
        m_handCanvasGroup.alpha = 0f;

        // One pass takes two seconds: a 0.5 s fade-in, the press callback, the 1 s slide and a 0.5
        // s fade-out.
        m_handSequence = DOTween.Sequence ();
        m_handSequence.Append (m_handCanvasGroup.DOFade (1f, 0.5f));
        m_handSequence.AppendCallback (() =>
        {
            m_spawnPointers = true;
            // This far-off value makes the first Update after the press spawn a pointer at the
            // start point at once, unless the hand happens to sit near (1000, 1000).
            m_handPointerLastPosition = new Vector2 (1000f, 1000f);
            m_handImage.sprite = m_handFingerDown;
        });
        m_handSequence.Append (m_hand.DOAnchorPos (p_endPos, GESTURE_SPEED));
        m_handSequence.Append (m_handCanvasGroup.DOFade (0f, 0.5f));
        // Runs when the whole sequence ends. It stops the trail and records the hand's position,
        // so no extra pointer appears when the gesture is next played.
        m_handSequence.OnComplete (() =>
        {
            m_spawnPointers = false;
            m_handPointerLastPosition = m_hand.getRect ().anchoredPosition;
            m_handImage.sprite = m_handFingerUp;
        });
        
        if(p_loop)
        {
            // Minus one loops forever, and Restart sends the hand back to the start of the
            // timeline on each pass until the sequence is killed.
            m_handSequence.SetLoops (-1, LoopType.Restart);
        }
    }

    private void Update ()
    {
        // A slide of 160 units spawns about ten pointers, one every 16 units, in addition to the
        // one placed at the press.
        if(Vector2.Distance(m_handPointerLastPosition, m_hand.getRect ().anchoredPosition) >= MAX_DISTANCE_BEFORE_SPAWN_POINTER && m_spawnPointers)
        {
            // The pointer is parented to the hand's own parent rather than to the hand, so it
            // stays where it was dropped while the hand moves on.
            RectTransform pointer = Instantiate (m_pointerPrefab);

            // Each direction rotates the pointer to face along the motion (90 up, 270 down, 180
            // left, 0 right) and shifts it off the fingertip by a fixed amount.
            if(m_isMovingUp)
            {
                // cool animation going up!
                pointer.SetParent (transform.parent, false);
                pointer.anchoredPosition = m_hand.getRect ().anchoredPosition + new Vector2 (-32f, 8f);
                pointer.eulerAngles = new Vector3 (0f, 0f, 90f);
            }
            else if (m_isMovingDown)
            {
                // cool animation going down!
                pointer.SetParent (transform.parent, false);
                pointer.anchoredPosition = m_hand.getRect ().anchoredPosition + new Vector2 (-32f, 8f);
                pointer.eulerAngles = new Vector3 (0f, 0f, 270f);
            }
            else if(m_isMovingLeft)
            {
                // cool animation going left!
                pointer.SetParent (transform.parent, false);
                pointer.anchoredPosition = m_hand.getRect ().anchoredPosition + new Vector2 (32f, MAX_DISTANCE_BEFORE_SPAWN_POINTER);
                pointer.eulerAngles = new Vector3 (0f, 0f, 180f);
            }
            else if (m_isMovingRight)
            {
                // cool animation going right!
                pointer.SetParent (transform.parent, false);
                pointer.anchoredPosition = m_hand.getRect ().anchoredPosition + new Vector2 (-32f, MAX_DISTANCE_BEFORE_SPAWN_POINTER);
                pointer.eulerAngles = new Vector3 (0f, 0f, 0f);
            }

            // Each pointer destroys itself after 0.813 s, so only a short trail stays visible
            // behind the hand.
            Destroy (pointer.gameObject, 0.813f);
            // The reference is reset to the current position so the next pointer needs another
            // full 16 units of travel.
            m_handPointerLastPosition = m_hand.getRect ().anchoredPosition;
        }
    }
}

/*
 * Shows a notification icon when the journal controller reports a new entry, and blinks the shine
 * overlay from Update while one is pending.
 */
using DG.Tweening;
using UnityEngine;

public class DailyChallengeButton : ViewComponent
{
    public GameObject   notificationIcon;
    public RectTransform shineOverlay;

    private bool hasNotification;
    private CanvasGroup shineCanvas;

    public override void Initialize()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so the
        // method returns early in that case.
        if(this == null)
        {
            return;
        }

        base.Initialize();
        shineCanvas = shineOverlay.GetComponent<CanvasGroup>();
        shineCanvas.alpha = 0;
        notificationIcon.SetActive( false );
        CheckForNotification();
    }


    public void Update()
    {
        if (hasNotification)
        {
            // The shine is visible on frames whose count modulo 60 is 31 to 59, giving one blink
            // per 60 frames.
            if((int)(Time.frameCount % 60) > 30)
            {
                shineCanvas.alpha = 1;
            }
            else
            {
                shineCanvas.alpha = 0;
            }
        }
    }

    public void CheckForNotification()
    {
        if (this == null)
        {
            return;
        }

        hasNotification = journalController.HasNewJournalEntry();
        notificationIcon.SetActive( hasNotification );
    }
}

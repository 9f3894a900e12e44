// Stand-in for the iOS Haptic Feedback plug-in (a device's vibration motor): a trigger is logged.
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType { SelectionChange, ImpactLight, ImpactMedium, ImpactHeavy, Success, Warning, Failure, None }

    public static readonly iOSHapticFeedback Instance = new iOSHapticFeedback();

    public void Trigger(iOSFeedbackType feedbackType) { Debug.Log("Haptic feedback: " + feedbackType); }
}

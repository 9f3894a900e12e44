/// <summary>
/// Callback that EnemyDetector invokes when an active enemy enters its trigger.
/// </summary>
public interface IEnemyDetectorAttachment
{
	void OnEnemyDetected();
}

// What an EnemyDetector reports to.
public interface IEnemyDetectorAttachment
{
	void OnEnemyDetected();
}

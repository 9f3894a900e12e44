/*
 * Trigger relay that calls the attachment's OnEnemyDetected when an active enemy enters, found
 * through its hit box (which must be active) or a parent EnemyEntity.
 */
using UnityEngine;

public class EnemyDetector : MonoBehaviour
{
	public IEnemyDetectorAttachment attachment;

	void OnTriggerEnter2D(Collider2D p_other)
	{
		if (attachment == null)
		{
			return;
		}
		HitBox hitBox = p_other.GetComponent<HitBox>();
		EnemyEntity enemy = hitBox ? hitBox.entity as EnemyEntity : p_other.GetComponentInParent<EnemyEntity>();
		if (enemy && enemy.active && (!hitBox || hitBox.active))
		{
			attachment.OnEnemyDetected();
		}
	}
}

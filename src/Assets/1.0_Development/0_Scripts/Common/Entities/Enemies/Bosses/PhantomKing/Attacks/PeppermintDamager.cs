/*
 * Spawns a peppermint hazard that only deals damage once its spawn animation ends, and removes
 * itself after explode's animation finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PeppermintDamager : Entity 
{
	public override void initialize()
	{
		base.initialize();

		m_damager.active = false;

		m_animator.Play("spawn-long", OnSpawn);
	}

	private void OnSpawn()
	{
		m_damager.active = true;

		m_animator.Play("idle");
	}

	public void explode()
	{
		m_animator.Play("explode", OnExplode);
	}

	private void OnExplode()
	{
		destroy();
	}
}

/*
 * Makes some of the lantern's orbs fire on a repeating three-phase cycle. In the waiting phase the
 * timer runs for m_shootDelay, and then m_numShots orbs are chosen. The recharge phase waits
 * m_rechargeDelay, and then the chosen orbs play their charging animation. The shooting phase
 * waits m_shootDelay again, and then each chosen orb fires a bullet away from the lantern's center
 * and goes back to idle. Entering or leaving a room restarts the cycle at waiting and clears the
 * selection, and the timers run on GameTime.delta.
 */
using UnityEngine;
using System.Collections.Generic;

using GameDataEditor;

public class TorchflyLantern : FireflyLantern
{
	/// <summary>
	/// Speed of every bullet fired by ShootFromCurrentOrbs.
	/// </summary>
	public const float SHOOT_SPEED = 2;

	public Bullet m_torchShotPrefab;

	private float m_shootDelay;
	private float m_rechargeDelay;
	private int m_numShots;

	/// <summary>
	/// After OnEnterRoom or OnExitRoom exactly one of these is true, and update moves through them
	/// in the order waiting, recharging, shooting.
	/// </summary>
	bool m_waiting;
	bool m_recharging;
	bool m_shooting;

	float m_timer;

	/// <summary>
	/// Orbs chosen for the current volley, taken from m_orbs.
	/// </summary>
	List<Torchfly> m_currentOrbs;

	public override void applyFlashlight(GDEFlashlightData p_flashlightData, int p_upgradeLevel)
	{
		base.applyFlashlight(p_flashlightData, p_upgradeLevel);

		ResetOrbs();

		m_shootDelay = 2;

		// Levels 1 and 2 match, level 3 drops the recharge wait, and any other level also fires
		// two shots. Example: level 1 takes 2 + 1 + 2 = 5 seconds per volley.
		if (m_upgradeLevel == 1)
		{
			m_rechargeDelay = 1;
			m_numShots = 1;
		}
		else if (m_upgradeLevel == 2)
		{
			m_rechargeDelay = 1;
			m_numShots = 1;
		}
		else if (m_upgradeLevel == 3)
		{
			m_rechargeDelay = 0;
			m_numShots = 1;
		}
		else
		{
			m_rechargeDelay = 0;
			m_numShots = 2;
		}
	}

	void ResetOrbs()
	{
		if (m_currentOrbs == null)
		{
			m_currentOrbs = new List<Torchfly>();
		}
		// Chosen orbs go back to the idle animation before the list is emptied; destroyed ones are
		// skipped.
		for (int i = 0; i < m_currentOrbs.Count; i++)
		{
			if (m_currentOrbs[i])
			{
				m_currentOrbs[i].animator.Play("idle");
			}
		}
		m_currentOrbs.Clear();
	}

	void GatherCurrentOrbs()
	{
		// first, we reset previous selections
		ResetOrbs();

		// Each pick differs from the one before it, and the first differs from a random starting
		// index. Example with 5 orbs and 2 shots: the start is 3, the first pick rerolls until it
		// isn't 3, say 1, and the second until it isn't 1.
		int previous = Random.Range(0, m_orbs.Count);
		int oldPrevious = previous;
		for (int i = 0; i < m_numShots; i++)
		{
			while (previous == oldPrevious)
			{
				previous = Random.Range(0, m_orbs.Count);
			}
			m_currentOrbs.Add(m_orbs[previous] as Torchfly);
			oldPrevious = previous;
		}
	}

	void ChargeCurrentOrbs()
	{
		for (int i = 0; i < m_currentOrbs.Count; i++)
		{
			if (m_currentOrbs[i])
			{
				m_currentOrbs[i].animator.Play("charging");
			}
		}
	}

	void ShootFromCurrentOrbs()
	{
		foreach (var orb in m_currentOrbs)
		{
			if (orb == null)
			{
				continue;
			}

			Bullet bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_torchShotPrefab.name, true, true);
			bullet.sortingOrder = sortingOrder + 1;
			bullet.position = orb.position;
			// Each bullet heads straight out from the lantern's center through its orb.
			bullet.shootDefault(SHOOT_SPEED, (bullet.position - center).normalized, false, false);
			AudioController.Play("GhostWorm-Shoot");
		}
	}

	public override void OnEnterRoom()
	{
		base.OnEnterRoom();
		m_timer = m_shootDelay;
		m_waiting = true;
		m_recharging = false;
		m_shooting = false;
		ResetOrbs();
	}

	public override void OnExitRoom()
	{
		base.OnExitRoom();
		m_timer = m_shootDelay;
		m_waiting = true;
		m_recharging = false;
		m_shooting = false;
		ResetOrbs();
	}

	public override void update(float p_deltaTime)
	{
		// With no game controller or room, or with the lantern inactive, the cycle holds where it
		// is.
		if (!m_gameController || !m_gameController.currentRoom)
		{
			return;
		}

		if (!active)
		{
			return;
		}

		if (m_currentOrbs == null)
		{
			m_currentOrbs = new List<Torchfly>();
		}

		if (m_currentOrbs.Count < 0)
		{
			return;
		}
		if (m_waiting)
		{
			// A zero m_rechargeDelay still costs one update, because the recharge phase is only
			// left on the next call.
			m_timer -= GameTime.delta;
			if (m_timer <= 0)
			{
				m_waiting = false;
				m_recharging = true;
				m_shooting = false;
				m_timer = m_rechargeDelay;
				GatherCurrentOrbs();
			}
		}
		else if (m_recharging)
		{
			m_timer -= GameTime.delta;
			if (m_timer <= 0)
			{
				m_waiting = false;
				m_recharging = false;
				m_shooting = true;
				m_timer = m_shootDelay;
				ChargeCurrentOrbs();
			}
		}
		else if (m_shooting)
		{
			m_timer -= GameTime.delta;
			if (m_timer <= 0)
			{
				m_waiting = true;
				m_recharging = false;
				m_shooting = false;
				m_timer = m_shootDelay;
				ShootFromCurrentOrbs();
				ResetOrbs();
			}
		}
	}
}

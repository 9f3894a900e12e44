/*
 * Runs the necro witch boss fight as a set of states; each one sets up in enter(), may advance in
 * update(), and moves on by calling changeState on the witch. The intro places the witch, plays
 * the spawn and laugh animations while the boss health bar and boss music start, then hands off to
 * teleport-out. Teleport-out moves the witch away from the player and picks the next of three
 * attacks in a fixed rotation. Each attack ends in the vulnerable state, which teleports out again
 * after its window, and the damaged state also returns to teleport-out. In these states, the
 * vulnerable state is the only one that clears invincibility and turns the hit box on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NecroWitchBossState : BossState
{
	public NecroWitch m_witch;

	public NecroWitchBossState(BossEntity p_boss) : base(p_boss)
	{
		// Holds the same boss typed as NecroWitch, so derived states can reach the witch-only
		// members.
		m_witch = p_boss as NecroWitch;
	}
}

public class NecroWitchIntroState : NecroWitchBossState
{
	public NecroWitchIntroState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// Contact damage, hit box and damage are all switched off, so nothing can touch the witch
		// during the spawn sequence.
		m_witch.damager.active = false;
		m_witch.hitBox.active = false;
		m_witch.setInvincible(true);
		m_witch.m_darkAura.SetActive(false);
		// The steps run as a coroutine on the witch because each one waits out an animation's
		// length.
		m_witch.StartCoroutine(intro());
	}

	private IEnumerator intro()
	{
		// Uses the first spawn point when any exist; otherwise x 0 at the height that getFloorYPos
		// returns for 2.
		m_witch.position = m_witch.m_spawnPoints.Count > 0 ? m_witch.getSpawnPoint(0) : new Vector2(0f, m_gameController.currentRoom.getFloorYPos(2));

		AudioController.Play("NecroWitch-Spawn");
		m_witch.animator.Play("spawn");
		// Waits for the length of the animation that was just started, so the laugh begins when
		// the spawn animation ends.
		yield return new WaitForSeconds(m_witch.animator.GetCurrentAnimationLength());

		AudioController.Play("NecroWitch-Laugh");
		m_witch.animator.Play("laugh");
		m_witch.gameHud.m_bossHealthView.gameObject.SetActive(true);
		m_witch.gameHud.m_bossHealthView.animateFill();
		m_gameController.currentRoom.PlayBossMusic();
		yield return new WaitForSeconds(m_witch.animator.GetCurrentAnimationLength());

		m_witch.animator.Play("idle");
		m_witch.finishedIntro = true;
		m_witch.changeState(NecroWitch.State.TELEPORT_OUT);
	}
}

public class NecroWitchTeleportOutState : NecroWitchBossState
{
	/// <summary>
	/// The rotation order of the attacks that teleport-out picks from.
	/// </summary>
	private static readonly NecroWitch.State[] ATTACKS =
	{
		NecroWitch.State.CONJURING_UNDEAD_SPIRITS,
		NecroWitch.State.CONJURING_RAIN,
		NecroWitch.State.CONTROLLING_UNDEAD
	};

	/// <summary>
	/// Not reset in enter(), so the rotation carries on across entries for as long as this state
	/// object is reused.
	/// </summary>
	private int m_attackIndex;

	public NecroWitchTeleportOutState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_witch.setInvincible(true);
		m_witch.hitBox.active = false;
		m_witch.damager.active = false;

		AudioController.Play("GhostKing-Disappear");
		m_witch.animator.Play("teleport-out", OnTeleportedOut);
	}

	private void OnTeleportedOut()
	{
		// scaleX is 1 when the new x is right of 0, and -1 otherwise, including exactly 0.
		m_witch.position = m_witch.getFurthestPointFromPlayer(m_witch.position);
		m_witch.scaleX = m_witch.position.x > 0 ? 1 : -1;

		AudioController.Play("GhostKing-Reappear");
		m_witch.animator.Play("teleport-in", OnTeleportedIn);
	}

	private void OnTeleportedIn()
	{
		// Only contact damage comes back on before the attack; the hit box stays off until the
		// vulnerable state.
		m_witch.damager.active = true;
		NecroWitch.State next = ATTACKS[m_attackIndex];
		// Worked example: index 0 picks the spirits attack and stores 1, then rain stores 2, then
		// control stores 0, so the cycle repeats.
		m_attackIndex = (m_attackIndex + 1) % ATTACKS.Length;
		m_witch.changeState(next);
	}
}

public class NecroWitchConjuringUndeadSpiritsState : NecroWitchBossState
{
	public const float WISP_SPEED = 3f;
	public const float WISP_DELAY = 0.4f;
	public const float WAIT_AFTER_CONJURE = 2f;

	/// <summary>
	/// Every floor segment in the current room; each wisp is sent toward one of them at random.
	/// </summary>
	private List<FloorSegmentEntity> m_floorTiles;
	private int m_wispsToSpawn;
	private int m_wispIndex;
	private float m_timer;
	private bool m_conjuring;

	public NecroWitchConjuringUndeadSpiritsState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_witch.conjuredEntities.Clear();
		m_witch.setDarkAuraActive(true);

		m_floorTiles = new List<FloorSegmentEntity>();
		Room room = m_gameController.currentRoom;
		for (int i = 0; i < room.m_floors.Count; i++)
		{
			m_floorTiles.AddRange(room.m_floors[i].floors);
		}

		// Four wisps at or below half health, otherwise three, capped by the number of conjure
		// spawn points because wisp i starts at point i. For example, 50 of 100 health gives 4,
		// but only 3 with three points.
		m_wispsToSpawn = Mathf.Min(m_witch.m_conjureSpawnPoints.Count, m_witch.health.currentHealth <= m_witch.health.maxHealth * 0.5f ? 4 : 3);
		m_wispIndex = 0;
		m_timer = 0f;
		m_conjuring = false;

		AudioController.Play("NecroWitch-Conjure");
		m_witch.animator.Play("conjure-start", () =>
		{
			m_witch.animator.Play("conjure-loop");
			// The update loop stays idle until conjure-start finishes; with m_timer at 0 the first
			// wisp then spawns at once.
			m_conjuring = true;
		});
	}

	public override void update(float p_delta)
	{
		if (!m_conjuring)
			return;

		m_timer -= p_delta;
		if (m_timer > 0f)
			return;

		if (m_wispIndex < m_wispsToSpawn)
		{
			m_timer = WISP_DELAY;
			FloorSegmentEntity floor = m_floorTiles[Random.Range(0, m_floorTiles.Count)];
			NecroWisp wisp = m_gameController.currentRoom.Spawn<NecroWisp>(EntityType.UNDEFINED, string.IsNullOrEmpty(m_witch.m_necroWispKey) ? "NecroWisp" : m_witch.m_necroWispKey);
			wisp.position = m_witch.m_conjureSpawnPoints[m_wispIndex].position;
			wisp.setBoss(m_witch);
			wisp.setTarget(WISP_SPEED, floor);
			m_wispIndex++;

			// Timeline for three wisps: spawns at 0, 0.4 and 0.8 seconds, then a 2 second wait, so
			// conjure-end starts at about 2.8 seconds.
			if (m_wispIndex >= m_wispsToSpawn)
				m_timer = WAIT_AFTER_CONJURE;
		}
		else
		{
			// Cleared before conjure-end plays, so later frames neither replay it nor queue a
			// second state change.
			m_conjuring = false;
			m_witch.animator.Play("conjure-end", () => { m_witch.changeState(NecroWitch.State.VULNERABLE); });
		}
	}
}

public class NecroWitchConjuringRainState : NecroWitchBossState
{
	public const int WAVES = 2;
	public const float SPEED = 2f;

	private NecroWitchRainSkullsAttack m_rain;
	private bool m_raining;

	public NecroWitchConjuringRainState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_raining = false;
		m_witch.setDarkAuraActive(true);

		AudioController.Play("NecroWitch-Conjure");
		m_witch.animator.Play("conjure-start", () =>
		{
			m_witch.animator.Play("conjure-loop");
			m_rain = m_gameController.currentRoom.Spawn<NecroWitchRainSkullsAttack>(EntityType.UNDEFINED, "NecroWitchRainSkullsAttack");
			// Three waves at or below half health, otherwise two.
			int waves = m_witch.health.currentHealth <= m_witch.health.maxHealth * 0.5f ? WAVES + 1 : WAVES;
			m_rain.startRaining(waves, SPEED);
			m_raining = true;
		});
	}

	public override void update(float p_delta)
	{
		// m_raining guards against reading m_rain before the conjure-start callback has spawned
		// it, and against ending twice.
		if (m_raining && !m_rain.raining)
		{
			m_raining = false;
			m_rain.destroy();
			m_witch.animator.Play("conjure-end", () => { m_witch.changeState(NecroWitch.State.VULNERABLE); });
		}
	}

	public override void OnPause()
	{
		// Unity's bool check on m_rain skips a rain object that is missing or destroyed.
		if (m_rain)
			m_rain.OnPause();
	}

	public override void OnUnPause()
	{
		if (m_rain)
			m_rain.OnUnPause();
	}
}

public class NecroWitchControllingUndeadState : NecroWitchBossState
{
	public const float MAX_CONTROL_TIME = 10f;

	private float m_timer;

	public NecroWitchControllingUndeadState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// Hard cap: control ends after 10 seconds even if conjured entities remain.
		m_timer = MAX_CONTROL_TIME;
		m_witch.setDarkAuraActive(true);
		m_witch.setInvincible(true);

		AudioController.Play("NecroWitch-Laugh");
		m_witch.animator.Play("control-loop");
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;

		bool undeadLeft = false;
		// Entries that are destroyed (failing Unity's bool check) or inactive don't count as
		// remaining.
		for (int i = 0; i < m_witch.conjuredEntities.Count; i++)
		{
			if (m_witch.conjuredEntities[i] && m_witch.conjuredEntities[i].active)
			{
				undeadLeft = true;
				break;
			}
		}

		// An empty conjured list ends control on the first update.
		if (!undeadLeft || m_timer <= 0f)
		{
			m_witch.conjuredEntities.Clear();
			m_witch.changeState(NecroWitch.State.VULNERABLE);
		}
	}
}

public class NecroWitchVulnerableState : NecroWitchBossState
{
	public const float VULNERABLE_TIME = 3f;

	private float m_timer;
	private bool m_vulnerable;

	public NecroWitchVulnerableState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_vulnerable = false;
		m_timer = VULNERABLE_TIME;
		m_witch.damager.active = false;
		m_witch.setDarkAuraActive(false);

		AudioController.Play("NecroWitch-Tired");
		// The timer and vulnerability start only after tired-start finishes; until then update
		// returns early.
		m_witch.animator.Play("tired-start", () =>
		{
			m_witch.setInvincible(false);
			m_witch.hitBox.active = true;
			m_vulnerable = true;
			m_witch.animator.Play("tired-loop");
		});
	}

	public override void update(float p_delta)
	{
		if (!m_vulnerable)
			return;

		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			// Hit box and invincibility are restored before tired-end plays, so the witch can't be
			// hit during that animation.
			m_vulnerable = false;
			m_witch.hitBox.active = false;
			m_witch.setInvincible(true);
			m_witch.animator.Play("tired-end", () => { m_witch.changeState(NecroWitch.State.TELEPORT_OUT); });
		}
	}
}

public class NecroWitchDamagedState : NecroWitchBossState
{
	public NecroWitchDamagedState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		AudioController.Play("NecroWitch-Damage");
		// Any hit ends the current action: everything is switched off, and the witch teleports out
		// after the damaged animation.
		m_witch.hitBox.active = false;
		m_witch.damager.active = false;
		m_witch.setInvincible(true);
		m_witch.animator.Play("damaged", () => { m_witch.changeState(NecroWitch.State.TELEPORT_OUT); });
	}
}

public class NecroWitchDeathState : BossKeyDeathState
{
	public NecroWitchDeathState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		((NecroWitch)m_boss).setDarkAuraActive(false);
		// The dark aura is turned off before the shared death sequence runs.
		base.enter();
	}
}

/*
 * States of the NecroScholar boss. Each enter sets the hit box, damager and invincibility, then
 * plays an animation whose end callback, or a timer in update, moves the boss on through
 * m_scholar.changeState. The intro and each vulnerable or damaged phase end in
 * teleportToNextAttack, which stores the attack chosen by getNext and teleports; the attacks
 * summon wisps, skulls or bats and end in VULNERABLE, with necromancy passing through
 * CONTROL_NECROMANCY first. The conjured-entity lists live on the boss and are shared by these
 * states.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

public class NecroScholarBossState : BossState
{
	public NecroScholar m_scholar;

	public NecroScholarBossState(BossEntity p_boss) : base(p_boss)
	{
		m_scholar = p_boss as NecroScholar;
	}

	protected void teleportToNextAttack()
	{
		// The next state is stored before the switch because TELEPORT_OUT_IN reads it on entry to
		// choose where to reappear and again after teleport-in.
		m_scholar.nextStateAfterTeleporting = m_scholar.getNext();
		m_scholar.changeState(NecroScholar.State.TELEPORT_OUT_IN);
	}
}

public class NecroScholarIntroState : NecroScholarBossState
{
	public NecroScholarIntroState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_scholar.damager.active = false;
		m_scholar.hitBox.active = false;
		m_scholar.setInvincible(true);
		m_scholar.darkAura.SetActive(false);
		// The intro creates the conjured lists that later states clear and fill, and sets
		// currentStateIndex to 0.
		m_scholar.conjuredEntities = new List<Entity>();
		m_scholar.allConjuredEntities = new List<Entity>();
		m_scholar.currentStateIndex = 0;
		m_scholar.StartCoroutine(intro());
	}

	private IEnumerator intro()
	{
		// The boss appears at x 0, at the height of floor 2.
		m_scholar.position = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(2));

		AudioController.Play("NecroWitch-Spawn");
		m_scholar.animator.Play("spawn");
		// Each wait lasts as long as the clip just started, so changing a clip's length changes
		// this timing.
		yield return new WaitForSeconds(m_scholar.animator.GetCurrentAnimationLength());

		AudioController.Play("NecroWitch-Laugh");
		m_scholar.animator.Play("laugh");
		m_scholar.gameHud.m_bossHealthView.gameObject.SetActive(true);
		m_scholar.gameHud.m_bossHealthView.animateFill();
		m_gameController.currentRoom.PlayBossMusic();
		yield return new WaitForSeconds(m_scholar.animator.GetCurrentAnimationLength());

		m_scholar.animator.Play("idle");
		m_scholar.finishedIntro = true;
		teleportToNextAttack();
	}
}

public class NecroScholarTeleportOutInState : NecroScholarBossState
{
	public NecroScholarTeleportOutInState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_scholar.setInvincible(true);
		m_scholar.hitBox.active = false;
		m_scholar.damager.active = false;

		// The reappear spot is worked out before teleport-out plays and applied once it ends.
		m_scholar.teleportInPosition = m_scholar.getTeleportInPositionForState(m_scholar.nextStateAfterTeleporting);

		AudioController.Play("GhostKing-Disappear");
		m_scholar.animator.Play("teleport-out", OnTeleportedOut);
	}

	private void OnTeleportedOut()
	{
		m_scholar.position = m_scholar.teleportInPosition;
		// The boss faces by its side of the room: x above 0 gives scaleX 1, and 0 or less gives
		// -1.
		m_scholar.scaleX = m_scholar.position.x > 0 ? 1 : -1;

		AudioController.Play("GhostKing-Reappear");
		m_scholar.animator.Play("teleport-in", OnTeleportedIn);
	}

	private void OnTeleportedIn()
	{
		// Only the damager comes back; hit box and invincibility stay as set until the next state
		// changes them.
		m_scholar.damager.active = true;
		m_scholar.animator.Play("idle");
		m_scholar.changeState(m_scholar.nextStateAfterTeleporting);
	}
}

public class NecroScholarNecromancy : NecroScholarBossState
{
	public const float WISP_SPEED = 3f;
	public const float WISP_DELAY = 0.4f;
	public const int WISPS = 3;

	private List<FloorSegmentEntity> m_floorTiles;
	private int m_wispCount;
	private float m_timer;
	private bool m_conjuring;

	public NecroScholarNecromancy(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_scholar.conjuredEntities.Clear();
		m_scholar.setDarkAuraActive(true);

		// Tiles from all floors are gathered again on each entry, so the pick follows the current
		// room.
		m_floorTiles = new List<FloorSegmentEntity>();
		Room room = m_gameController.currentRoom;
		for (int i = 0; i < room.m_floors.Count; i++)
		{
			m_floorTiles.AddRange(room.m_floors[i].floors);
		}

		m_wispCount = 0;
		// A timer of 0 spawns the first wisp on the first update after conjure-loop starts.
		m_timer = 0f;
		m_conjuring = false;

		AudioController.Play("NecroWitch-Conjure");
		m_scholar.animator.Play("conjure-start", () =>
		{
			m_scholar.animator.Play("conjure-loop");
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

		// The timer is reset rather than added to, so gaps are 0.4 s rounded up to whole frames:
		// at 0.1 s frames, wisps leave at 0, 0.4 and 0.8 s.
		m_timer = WISP_DELAY;
		// The room needs at least one floor tile, or indexing the empty list throws.
		FloorSegmentEntity floor = m_floorTiles[Random.Range(0, m_floorTiles.Count)];
		NecroWisp wisp = m_gameController.currentRoom.Spawn<NecroWisp>(EntityType.UNDEFINED, "BookwormWisp");
		wisp.position = m_scholar.center;
		wisp.setBoss(m_scholar);
		wisp.setTarget(WISP_SPEED, floor);
		m_wispCount++;

		if (m_wispCount >= WISPS)
		{
			m_conjuring = false;
			m_scholar.animator.Play("conjure-end", () => { m_scholar.changeState(NecroScholar.State.CONTROL_NECROMANCY); });
		}
	}
}

public class NecroScholarControlNecromancy : NecroScholarBossState
{
	public const float MAX_CONTROL_TIME = 10f;

	private float m_timer;

	public NecroScholarControlNecromancy(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_timer = MAX_CONTROL_TIME;
		m_scholar.setInvincible(true);
		m_scholar.animator.Play("control-loop");
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;

		// the wisps are still on their way until each has raised its bones
		bool undeadLeft = m_scholar.conjuredEntities.Count < NecroScholarNecromancy.WISPS;
		// An entity that is destroyed or inactive counts as done; one active entity keeps the
		// phase going.
		for (int i = 0; i < m_scholar.conjuredEntities.Count; i++)
		{
			if (m_scholar.conjuredEntities[i] && m_scholar.conjuredEntities[i].active)
			{
				undeadLeft = true;
				break;
			}
		}

		// With all three conjured and none active, or after 10 s, the list is cleared and the boss
		// turns vulnerable; if only two wisps ever raise bones, the count stays below three and
		// only the timer ends the phase.
		if (!undeadLeft || m_timer <= 0f)
		{
			m_scholar.conjuredEntities.Clear();
			m_scholar.changeState(NecroScholar.State.VULNERABLE);
		}
	}
}

public class NecroScholarRainingSkull : NecroScholarBossState
{
	public const int WAVES = 2;
	public const float SPEED = 2f;

	private NecroWitchRainSkullsAttack m_rain;
	private bool m_raining;

	public NecroScholarRainingSkull(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// The rain only exists once conjure-start ends, so update and the pause handlers check for
		// it first.
		m_raining = false;
		m_scholar.setDarkAuraActive(true);

		AudioController.Play("NecroWitch-Conjure");
		m_scholar.animator.Play("conjure-start", () =>
		{
			m_scholar.animator.Play("conjure-loop");
			m_rain = m_gameController.currentRoom.Spawn<NecroWitchRainSkullsAttack>(EntityType.UNDEFINED, "NecroScholarRainSkullsAttack");
			m_rain.isScholarAttack = true;
			m_rain.startRaining(WAVES, SPEED);
			m_raining = true;
		});
	}

	public override void update(float p_delta)
	{
		// The attack ends when the rain object reports it has stopped; it is destroyed before the
		// boss winds down.
		if (m_raining && !m_rain.raining)
		{
			m_raining = false;
			m_rain.destroy();
			m_scholar.animator.Play("conjure-end", () => { m_scholar.changeState(NecroScholar.State.VULNERABLE); });
		}
	}

	public override void OnPause()
	{
		if (m_rain)
			m_rain.OnPause();
	}

	public override void OnUnPause()
	{
		if (m_rain)
			m_rain.OnUnPause();
	}
}

public class NecroScholarBatBrigade : NecroScholarBossState
{
	public const int BATS = 4;
	public const float BRIGADE_TIME = 6f;
	public const float SPACING = 1.1f;

	private float m_timer;
	private bool m_summoned;

	public NecroScholarBatBrigade(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// Until summonBats runs, update does nothing, so the six-second timer starts only after
		// the bats are placed.
		m_summoned = false;
		m_scholar.conjuredEntities.Clear();
		m_scholar.setDarkAuraActive(true);

		AudioController.Play("NecroWitch-Conjure");
		m_scholar.animator.Play("conjure-start", summonBats);
	}

	private void summonBats()
	{
		m_scholar.animator.Play("conjure-loop");
		Room room = m_gameController.currentRoom;
		float y = room.getFloorYPos(2);
		for (int i = 0; i < BATS; i++)
		{
			NecroBat bat = room.Spawn<NecroBat>(EntityType.ENEMY, GDEItemKeys.Bestiary_NecroBat);
			// The bats sit evenly around x 0: with 4 bats and spacing 1.1, i minus 1.5 gives x
			// -1.65, -0.55, 0.55 and 1.65.
			bat.position = new Vector2((i - (BATS - 1) * 0.5f) * SPACING, y);
			bat.useNormalBehaviour = true;
			m_scholar.OnConjuredEntity(bat);
		}

		m_timer = BRIGADE_TIME;
		m_summoned = true;
	}

	public override void update(float p_delta)
	{
		if (!m_summoned)
			return;

		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			m_summoned = false;
			m_scholar.animator.Play("conjure-end", () => { m_scholar.changeState(NecroScholar.State.VULNERABLE); });
		}
	}
}

public class NecroScholarBatCyclone : NecroScholarBossState
{
	public const int BATS = 6;
	public const float BAT_DELAY = 0.3f;
	public const float BAT_SPEED = 3f;

	private int m_batCount;
	private float m_timer;
	private bool m_summoning;

	public NecroScholarBatCyclone(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_batCount = 0;
		// A timer of 0 releases the first bat on the first update after conjure-loop starts; each
		// later one waits BAT_DELAY.
		m_timer = 0f;
		m_summoning = false;
		m_scholar.setDarkAuraActive(true);

		AudioController.Play("NecroWitch-Conjure");
		m_scholar.animator.Play("conjure-start", () =>
		{
			m_scholar.animator.Play("conjure-loop");
			m_summoning = true;
		});
	}

	public override void update(float p_delta)
	{
		if (!m_summoning)
			return;

		m_timer -= p_delta;
		if (m_timer > 0f)
			return;

		m_timer = BAT_DELAY;
		Vector2 center = m_scholar.center;
		// The target is the player's position when each bat spawns, so later bats aim where the
		// player is by then.
		Vector2 target = m_gameController.player.position;

		NecroBat bat = m_gameController.currentRoom.Spawn<NecroBat>(EntityType.ENEMY, GDEItemKeys.Bestiary_NecroBat);
		bat.position = center;
		bat.speed = BAT_SPEED;
		bat.useBatCycloneBehaviour = true;
		bat.targetPoint = target;
		// The first control point circles the boss and the second circles the midpoint to the
		// target; the third argument steps by 60 per bat and the second point adds 180, so bat 2
		// uses 120 and 300.
		bat.controlPoints = new Vector2[]
		{
			TomUtils.GetCirclePointXY(center, 1f, m_batCount * 60f),
			TomUtils.GetCirclePointXY((center + target) * 0.5f, 1f, m_batCount * 60f + 180f)
		};
		m_scholar.OnConjuredEntity(bat);
		m_batCount++;

		if (m_batCount >= BATS)
		{
			m_summoning = false;
			m_scholar.animator.Play("conjure-end", () => { m_scholar.changeState(NecroScholar.State.VULNERABLE); });
		}
	}
}

public class NecroScholarVulnerableState : NecroScholarBossState
{
	public const float VULNERABLE_TIME = 3f;

	private float m_timer;
	private bool m_vulnerable;

	public NecroScholarVulnerableState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// The boss is not yet open to hits; the three-second timer starts only once tired-start
		// ends.
		m_vulnerable = false;
		m_timer = VULNERABLE_TIME;
		m_scholar.damager.active = false;
		m_scholar.setDarkAuraActive(false);

		AudioController.Play("NecroWitch-Tired");
		m_scholar.animator.Play("tired-start", () =>
		{
			// Only here can the boss take damage: invincibility off and hit box on.
			m_scholar.setInvincible(false);
			m_scholar.hitBox.active = true;
			m_vulnerable = true;
			m_scholar.animator.Play("tired-loop");
		});
	}

	public override void update(float p_delta)
	{
		if (!m_vulnerable)
			return;

		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			// After three seconds the boss is closed to hits again before tired-end plays and the
			// next teleport starts.
			m_vulnerable = false;
			m_scholar.hitBox.active = false;
			m_scholar.setInvincible(true);
			m_scholar.animator.Play("tired-end", teleportToNextAttack);
		}
	}
}

public class NecroScholarDamagedState : NecroScholarBossState
{
	public NecroScholarDamagedState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		AudioController.Play("NecroWitch-Damage");
		// A hit shuts the hit box, damager and invincibility at once, so no second hit lands
		// before the damaged clip ends and the boss teleports to its next attack.
		m_scholar.hitBox.active = false;
		m_scholar.damager.active = false;
		m_scholar.setInvincible(true);
		m_scholar.animator.Play("damaged", teleportToNextAttack);
	}
}

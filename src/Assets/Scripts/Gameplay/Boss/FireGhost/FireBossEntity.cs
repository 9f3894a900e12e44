/*
 * Fire ghost boss whose states run INTRO once and then loop FIREBALL_ATTACK, FLAME_PILLAR_ATTACK
 * and VULNERABLE; any damage detours through DAMAGED back to fireballs. The boss is invincible
 * with its hit box off except in VULNERABLE. Fireballs are thrown from the half of the room
 * opposite the player, and pillars rise in a row across the player's floor. The boss becomes
 * vulnerable once no pillar is left active. Death goes to BossKeyDeathState, or, for a CC boss, to
 * the GAME_BOSS_DEAD_CC game state.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireBossEntity : BossEntity
{
	public enum State
	{
		INTRO,
		FIREBALL_ATTACK,
		FLAME_PILLAR_ATTACK,
		VULNERABLE,
		DAMAGED,
		DEATH
	}

	public string m_fireballPrefab = "FireSpiritFireball";
	public string m_flamePillarPrefab = "FlamePillar";
	public int m_fireballs = 3;
	public int m_flamePillars = 4;

	public override void initialize()
	{
		base.initialize();

		healthBarFilledManual = true;

		// The DEATH state exists only for non-CC bosses; a CC boss hands its death to the game
		// state instead.
		m_states.Add(State.INTRO, new FireBossIntroState(this));
		m_states.Add(State.FIREBALL_ATTACK, new FireBossFireballState(this));
		m_states.Add(State.FLAME_PILLAR_ATTACK, new FireBossFlamePillarState(this));
		m_states.Add(State.VULNERABLE, new FireBossVulnerableState(this));
		m_states.Add(State.DAMAGED, new FireBossDamagedState(this));
		if (!isCCBoss)
		{
			m_states.Add(State.DEATH, new BossKeyDeathState(this));
		}

		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		// Pool sizes follow the attack counts: 3 fireballs reserve 6, 4 pillars reserve 4, plus
		// one key.
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency(m_fireballPrefab, m_fireballs * 2),
			new EntityPrefabDependency(m_flamePillarPrefab, m_flamePillars),
			new EntityPrefabDependency("BossKey", 1)
		};
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);
		changeState(State.DAMAGED);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// Ignores further deaths once a boss death game state is running.
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD ||
			m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}

		// The base call marks the death as pending. Switching to GAME_BOSS_DEAD_CC here keeps
		// BossEntity's Update from switching to GAME_BOSS_DEAD.
		base.OnDeath(p_damageInfo, p_entity);

		if (isCCBoss)
		{
			m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
		}
		else
		{
			changeState(State.DEATH);
		}
	}
}

public class FireBossState : BossState
{
	protected FireBossEntity m_fire;

	public FireBossState(BossEntity p_boss) : base(p_boss)
	{
		m_fire = (FireBossEntity)p_boss;
	}
}

public class FireBossIntroState : FireBossState
{
	public FireBossIntroState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_fire.damager.active = false;
		m_fire.hitBox.active = false;
		m_fire.setInvincible(true);
		m_fire.position = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(2));

		AudioController.Play("FireSpirit-SpawnSparks");
		m_fire.animator.Play("spawn", OnSpawned);
	}

	private void OnSpawned()
	{
		// The health bar is shown and filled here because healthBarFilledManual is set.
		m_fire.animator.Play("laugh", OnLaughed);
		m_fire.gameHud.m_bossHealthView.gameObject.SetActive(true);
		m_fire.gameHud.m_bossHealthView.animateFill();
		m_gameController.currentRoom.PlayBossMusic();
	}

	private void OnLaughed()
	{
		m_fire.animator.Play("idle");
		m_fire.damager.active = true;
		m_fire.finishedIntro = true;
		m_fire.changeState(FireBossEntity.State.FIREBALL_ATTACK);
	}
}

public class FireBossFireballState : FireBossState
{
	public const float FIREBALL_SPEED = 2f;
	public const float FIREBALL_DELAY = 0.6f;
	public const float SIDE_X = 1.5f;

	private int m_thrown;
	private float m_timer;
	private bool m_throwing;

	public FireBossFireballState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_thrown = 0;
		m_throwing = false;
		m_fire.setInvincible(true);

		Player player = m_gameController.player;
		// Random.Range excludes its max, so a player on floor 2 or above puts the boss on floor 0
		// or 1; otherwise the boss goes on floor 2 or 3.
		int floor = player.getFloor() >= 2 ? Random.Range(0, 2) : Random.Range(2, 4);
		// The boss takes the side opposite the player; a player at exactly x 0 puts the boss on
		// the right.
		float x = player.position.x > 0 ? -SIDE_X : SIDE_X;
		m_fire.position = new Vector2(x, m_gameController.currentRoom.getFloorYPos(floor));
		m_fire.scaleX = x > 0 ? 1 : -1;

		m_fire.animator.Play("attack-start", () =>
		{
			m_fire.animator.Play("attack-loop");
			// With the timer at 0, the first fireball goes on the next update and then one every
			// FIREBALL_DELAY; 3 fireballs leave at 0, 0.6 and 1.2 seconds.
			m_timer = 0f;
			m_throwing = true;
		});
	}

	public override void update(float p_delta)
	{
		if (!m_throwing)
			return;

		m_timer -= p_delta;
		if (m_timer > 0f)
			return;

		m_timer = FIREBALL_DELAY;
		AudioController.Play("FireSpirit-Shoot");
		Bullet fireball = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_fire.m_fireballPrefab);
		fireball.position = m_fire.position;
		// Aimed at where the player is at the moment of the throw.
		fireball.shootDefault(FIREBALL_SPEED, (m_gameController.player.position - m_fire.position).normalized);
		m_thrown++;

		if (m_thrown >= m_fire.m_fireballs)
		{
			m_throwing = false;
			m_fire.animator.Play("attack-end", () => { m_fire.changeState(FireBossEntity.State.FLAME_PILLAR_ATTACK); });
		}
	}
}

public class FireBossFlamePillarState : FireBossState
{
	public const float PILLAR_DELAY = 0.3f;
	public const float ROOM_HALF_WIDTH = 1.8f;

	private List<FlamePillar> m_pillars;
	private float m_timer;
	private float m_floorY;

	public FireBossFlamePillarState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_pillars = new List<FlamePillar>();
		m_timer = 0f;
		// The pillar floor is fixed when the state is entered.
		m_floorY = m_gameController.currentRoom.getFloorYPos(m_gameController.player.getFloor());

		AudioController.Play("FireSpirit-SpawnSparks");
		m_fire.animator.Play("summon");
	}

	public override void update(float p_delta)
	{
		if (m_pillars.Count < m_fire.m_flamePillars)
		{
			m_timer -= p_delta;
			if (m_timer <= 0f)
			{
				m_timer = PILLAR_DELAY;
				// Pillars are evenly spaced from -1.8 to 1.8: 4 pillars give a step of 1.2 and x
				// values of -1.8, -0.6, 0.6 and 1.8. A single pillar sits at -1.8.
				float step = m_fire.m_flamePillars > 1 ? ROOM_HALF_WIDTH * 2f / (m_fire.m_flamePillars - 1) : 0f;
				FlamePillar pillar = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, m_fire.m_flamePillarPrefab);
				pillar.position = new Vector2(-ROOM_HALF_WIDTH + step * m_pillars.Count, m_floorY);
				pillar.m_deathAfterDespawn = true;
				pillar.activate();
				m_pillars.Add(pillar);
			}
			// The end check waits until every pillar has spawned.
			return;
		}

		// The boss becomes vulnerable once no pillar is both activated and alive.
		if (m_pillars.TrueForAll(x => !x.activated || x.killed))
		{
			m_fire.changeState(FireBossEntity.State.VULNERABLE);
		}
	}
}

public class FireBossVulnerableState : FireBossState
{
	public const float VULNERABLE_TIME = 3f;

	private float m_timer;

	public FireBossVulnerableState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_timer = VULNERABLE_TIME;
		m_fire.damager.active = false;
		m_fire.setInvincible(false);
		m_fire.hitBox.active = true;
		m_fire.position = new Vector2(m_fire.position.x, m_gameController.currentRoom.getFloorYPos(m_fire.getFloor()));
		m_fire.animator.Play("tired-loop");
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			m_fire.changeState(FireBossEntity.State.FIREBALL_ATTACK);
		}
	}

	public override void exit()
	{
		// Runs on any exit, including damage, so invincibility and the damager come back.
		m_fire.hitBox.active = false;
		m_fire.setInvincible(true);
		m_fire.damager.active = true;
	}
}

public class FireBossDamagedState : FireBossState
{
	public FireBossDamagedState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		AudioController.Play("FireSpirit-Damage");
		m_fire.hitBox.active = false;
		m_fire.damager.active = false;
		m_fire.setInvincible(true);
		// The damager comes back on after the damaged animation, and then fireballs resume.
		m_fire.animator.Play("damaged", () => { m_fire.damager.active = true; m_fire.changeState(FireBossEntity.State.FIREBALL_ATTACK); });
	}
}

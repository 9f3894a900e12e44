/*
 * Runs a boss fight built from state objects, plus two sets of laser columns, blue and red, each
 * spawned at x = 1.5, 0 and -1.5. getBlueLaser returns the column nearest the boss; getRedLasers
 * returns the two other red columns. Both respawn the whole set when the first column is missing
 * or inactive. The boss and eye animations freeze while the player is dead and resume on revive.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhantomKing : BossEntity
{
	#region enum
	public enum State
	{
		INTRO,
		FADE_IN_AND_OUT,
		COLUMN_ATTACK,
		EYE_CANDY_ATTACK,
		VULNERABLE,
		DAMAGED,
		DEATH
	}
	#endregion /From enum

	#region public
	public SpriteAnimation m_eyes;
	public Transform m_candyKingPivot;
	public SpriteAnimation m_candyKing;
	public SpriteAnimation m_aura;
	public Bullet m_phantomKingBulletPrefab;
	public GameObject m_soulExpolosion;

	public LaserColumn m_blueLaserPrefab;
	public LaserColumn m_redLaserPrefab;
	/// <summary>
	/// Index 0 is at x 1.5, index 1 at 0 and index 2 at -1.5; both getters depend on this order.
	/// </summary>
	private List<LaserColumn> m_blueLasers;
	private List<LaserColumn> m_redLasers;

	#endregion /From public

	#region hide but public?
	[HideInInspector]
	public bool m_usingBlueAttackNext;
	#endregion /From hide but public?

	#region Custom Methods
	#region Base overrides
	public override void initialize()
	{
		base.initialize();

		// Only player death and revive are hooked here, not the HUD pause events.
		m_player.playerDeath += OnPlayerDeath;
		m_player.playerRevive += OnPlayerRevive;

		// The aura and soul explosion start hidden.
		m_aura.gameObject.SetActive(false);
		m_soulExpolosion.SetActive(false);

		m_states.Add(State.INTRO, new PhantomKingIntroState(this));
		m_states.Add(State.FADE_IN_AND_OUT, new PhantomKingFadeInAndOutState(this));
		m_states.Add(State.COLUMN_ATTACK, new PhantomKingColumnAttackState(this));
		m_states.Add(State.EYE_CANDY_ATTACK, new PhantomKingEyeCandyAttackState(this));
		m_states.Add(State.VULNERABLE, new PhantomKingVulnerableState(this));
		m_states.Add(State.DAMAGED, new PhantomKingDamagedState(this));
		m_states.Add(State.DEATH, new PhantomKingDeathState(this));

		// Lasers are spawned before INTRO so the columns exist before any attack state asks for
		// them.
		setupLasers();

		// This goes last since it changes state automatically once it's done
		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("PhantomKingProjectile", 3),
			new EntityPrefabDependency("BlueLaser", 3),
			new EntityPrefabDependency("RedLaser", 3)
		};
	}

	private void OnPlayerDeath()
	{
		m_animator.paused = true;
		m_eyes.paused = true;
	}

	private void OnPlayerRevive()
	{
		m_animator.paused = false;
		m_eyes.paused = false;
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		changeState(State.DAMAGED);
	}

	/// <summary>
	/// Once the controller is in a boss-dead state, later calls return here, so the unsubscription
	/// and death switch happen once.
	/// </summary>
	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD ||
			m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}
		
		m_player.playerDeath -= OnPlayerDeath;
		m_player.playerRevive -= OnPlayerRevive;

        base.OnDeath(p_damageInfo, p_entity);

		changeState(State.DEATH);
	}

	#endregion /From base
	/// <summary>
	/// Builds new lists and spawns six columns at floor-level y 0: three blue, then three red, each
	/// ordered x 1.5, 0, -1.5.
	/// </summary>
	private void setupLasers()
	{
		m_blueLasers = new List<LaserColumn>();
		m_redLasers = new List<LaserColumn>();

		// Gotta do it manually, can't reuse old objects
		Room currentRoom = m_gameController.currentRoom;
		LaserColumn tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "BlueLaser", false, true);
		tempSpawn.position = new Vector2(1.5f, 0);
		m_blueLasers.Add(tempSpawn);

		tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "BlueLaser", false, true);
		tempSpawn.position = new Vector2(0.0f, 0);
		m_blueLasers.Add(tempSpawn);

		tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "BlueLaser", false, true);
		tempSpawn.position = new Vector2(-1.5f, 0);
		m_blueLasers.Add(tempSpawn);

		tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "RedLaser", false, true);
		tempSpawn.position = new Vector2(1.5f, 0);
		m_redLasers.Add(tempSpawn);

		tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "RedLaser", false, true);
		tempSpawn.position = new Vector2(0.0f, 0);
		m_redLasers.Add(tempSpawn);

		tempSpawn = currentRoom.Spawn<LaserColumn>(EntityType.UNDEFINED, "RedLaser", false, true);
		tempSpawn.position = new Vector2(-1.5f, 0);
		m_redLasers.Add(tempSpawn);
	}

	/// <summary>
	/// Respawns all lasers if the list is missing or its first column is gone or inactive; only
	/// index 0 is checked. Then chooses by boss x. Example: x 1.2 returns the column at 1.5, while
	/// x exactly 1.0 returns the center column.
	/// </summary>
	public LaserColumn getBlueLaser()
	{
		if(m_blueLasers == null ||
			m_blueLasers[0] == null ||
			!m_blueLasers[0].active)
		{
			setupLasers();
		}

		if(position.x > 1.0f)
		{
			return m_blueLasers[0];
		}
		else if(position.x < -1.0f)
		{
			return m_blueLasers[2];
		}
		else
		{
			return m_blueLasers[1];
		}
	}

	/// <summary>
	/// Returns a new two-element list of the red columns other than the one the boss is nearest.
	/// Example: boss at x 1.3 gets the columns at 0 and -1.5. The same respawn check as
	/// getBlueLaser runs first.
	/// </summary>
	public List<LaserColumn> getRedLasers()
	{
		if (m_redLasers == null ||
			m_redLasers[0] == null ||
			!m_redLasers[0].active)
		{
			setupLasers();
		}

		if (position.x > 1.0f)
		{
			return new List<LaserColumn>() { m_redLasers[1], m_redLasers[2] };
		}
		else if (position.x < -1.0f)
		{
			return new List<LaserColumn>() { m_redLasers[0], m_redLasers[1] };
		}
		else
		{
			return new List<LaserColumn>() { m_redLasers[0], m_redLasers[2] };
		}
	}
	#endregion /From Custom Methods
}

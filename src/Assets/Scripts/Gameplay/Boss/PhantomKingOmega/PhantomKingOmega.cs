/*
 * Phantom king boss that steps through a fixed seven-entry attack queue. For each attack it
 * chooses a position and enters the attack through FADE_IN_AND_OUT, which can read nextState and
 * getPredefinedPosition. It keeps three blue and three red laser columns at x 1.5, 0 and -1.5 and
 * picks one by x. Its animations pause while the player is dead. On death it unhooks the player
 * events, despawns its familiars, switches the lasers off and hands over to GAME_BOSS_DEAD_CC.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhantomKingOmega : BossEntity
{
	public enum State
	{
		INTRO,
		FADE_IN_AND_OUT,
		TREASURE_POWERUP,
		EYE_CANDY_ATTACK,
		BLUE_LASER_ATTACK,
		RED_LASER_ATTACK,
		PEPPERMINT_SWIRL,
		TRAIL_BLAZER,
		SHOCK_WAVE,
		VULNERABLE,
		DAMAGED
	}

	public const float RIGHT_SIDE = 1.5f;
	public const float LEFT_SIDE = -1.5f;

	public SpriteAnimation eyes;
	public SpriteAnimation aura;
	public BubbleGumShield bubbleShield;
	public Transform candyKingPivot;
	public SpriteRenderer candyKingChroma;
	public WavySprite candyKingWavy;
	public Transform peppermintSwirlCenter;
	public PhantomKingOmegaTreasure treasure;

	[HideInInspector]
	public float dialogueYOffset;
	[HideInInspector]
	public Goober phantomGoober;
	[HideInInspector]
	public Boobat phantomBoobat;

	private List<LaserColumn> m_blueLasers;
	private List<LaserColumn> m_redLasers;

	private State[] m_attackQueue;
	private int m_attackIndex;
	private State m_nextState;
	private Vector2 m_predefinedPosition;
	private float m_redLaserX;

	public State nextState
	{
		get { return m_nextState; }
	}

	public override void initialize()
	{
		base.initialize();

		healthBarFilledManual = true;
		isCCBoss = true;
		dialogueYOffset = 1f;
		// Registered on the game controller; destroy clears it only if it still points here.
		m_gameController.phantomKingOmega = this;

		// Undone in both OnDeath and destroy; removing a handler that is already gone does
		// nothing.
		m_player.playerDeath += OnPlayerDeath;
		m_player.playerRevive += OnPlayerRevive;

		eyes.gameObject.SetActive(false);
		aura.gameObject.SetActive(false);
		bubbleShield.gameObject.SetActive(false);
		treasure.initialize(this);

		// TREASURE_POWERUP and EYE_CANDY_ATTACK each appear twice in the seven-step cycle.
		m_attackQueue = new State[]
		{
			State.TREASURE_POWERUP,
			State.BLUE_LASER_ATTACK,
			State.EYE_CANDY_ATTACK,
			State.RED_LASER_ATTACK,
			State.TREASURE_POWERUP,
			State.PEPPERMINT_SWIRL,
			State.EYE_CANDY_ATTACK
		};
		m_attackIndex = 0;

		m_states.Add(State.INTRO, new PhantomKingOmegaIntroState(this));
		m_states.Add(State.FADE_IN_AND_OUT, new PhantomKingOmegaFadeInAndOutState(this));
		m_states.Add(State.TREASURE_POWERUP, new PhantomKingOmegaTreasurePowerup(this));
		m_states.Add(State.EYE_CANDY_ATTACK, new PhantomKingOmegaEyeCandyAttackState(this));
		m_states.Add(State.BLUE_LASER_ATTACK, new PhantomKingOmegaBlueLaserAttackState(this));
		m_states.Add(State.RED_LASER_ATTACK, new PhantomKingOmegaRedLaserAttackState(this));
		m_states.Add(State.PEPPERMINT_SWIRL, new PhantomKingOmegaPeppermintSwirlState(this));
		m_states.Add(State.TRAIL_BLAZER, new PhantomKingOmegaTrailBlazerState(this));
		m_states.Add(State.SHOCK_WAVE, new PhantomKingOmegaShockwaveState(this));
		m_states.Add(State.VULNERABLE, new PhantomKingOmegaVulnerableState(this));
		m_states.Add(State.DAMAGED, new PhantomKingOmegaDamagedState(this));

		setupLasers();

		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("PhantomKingProjectileOmega", 3),
			new EntityPrefabDependency("BlueLaser", 3),
			new EntityPrefabDependency("RedLaser", 3),
			new EntityPrefabDependency("PhantomSpikes", 2),
			new EntityPrefabDependency("PeppermintDamager", 8),
			new EntityPrefabDependency("PhantomFireball", 6),
			new EntityPrefabDependency("PhantomShockwave", 2)
		};
	}

	public void goToNextState()
	{
		// Read, then advance with wraparound: at index 6 this takes EYE_CANDY_ATTACK and the index
		// returns to 0.
		m_nextState = m_attackQueue[m_attackIndex];
		m_attackIndex = (m_attackIndex + 1) % m_attackQueue.Length;

		Room room = m_gameController.currentRoom;
		switch (m_nextState)
		{
			case State.BLUE_LASER_ATTACK:
			case State.RED_LASER_ATTACK:
				float[] columns = { LEFT_SIDE, 0f, RIGHT_SIDE };
				// Laser attacks stand on floor 1 in a random one of the three columns.
				m_predefinedPosition = new Vector2(columns[Random.Range(0, columns.Length)], room.getFloorYPos(1));
				// The red laser column is fixed by the player's x at this moment, not at the
				// moment it fires.
				m_redLaserX = m_player.position.x;
				break;
			case State.EYE_CANDY_ATTACK:
				// Eye candy attacks start where the boss already is.
				m_predefinedPosition = position;
				break;
			default:
				m_predefinedPosition = new Vector2(0f, room.getFloorYPos(1));
				break;
		}

		changeState(State.FADE_IN_AND_OUT);
	}

	public Vector2 getPredefinedPosition()
	{
		return m_predefinedPosition;
	}

	private void setupLasers()
	{
		m_blueLasers = new List<LaserColumn>();
		m_redLasers = new List<LaserColumn>();

		// Right, center, left: the indices 0, 1 and 2 match getColumnAt.
		float[] columns = { RIGHT_SIDE, 0f, LEFT_SIDE };
		Room room = m_gameController.currentRoom;
		for (int i = 0; i < columns.Length; i++)
		{
			LaserColumn blue = room.Spawn<LaserColumn>(EntityType.UNDEFINED, "BlueLaser", false, true);
			blue.position = new Vector2(columns[i], 0f);
			m_blueLasers.Add(blue);

			LaserColumn red = room.Spawn<LaserColumn>(EntityType.UNDEFINED, "RedLaser", false, true);
			red.position = new Vector2(columns[i], 0f);
			m_redLasers.Add(red);
		}
	}

	private static LaserColumn getColumnAt(List<LaserColumn> p_lasers, float p_x)
	{
		// An x beyond ±1 picks a side column: x 1.5 gives index 0, -1.5 gives 2, and 0.8 gives the
		// center.
		if (p_x > 1f)
			return p_lasers[0];
		if (p_x < -1f)
			return p_lasers[2];
		return p_lasers[1];
	}

	public LaserColumn getBlueLaser()
	{
		// Rebuilds both lists when the first blue column is missing or inactive.
		if (m_blueLasers == null || m_blueLasers[0] == null || !m_blueLasers[0].active)
			setupLasers();
		// Blue uses the boss's own x; red uses the player x stored by goToNextState.
		return getColumnAt(m_blueLasers, position.x);
	}

	public LaserColumn getRedLaser()
	{
		if (m_redLasers == null || m_redLasers[0] == null || !m_redLasers[0].active)
			setupLasers();
		return getColumnAt(m_redLasers, m_redLaserX);
	}

	public void despawnFamiliars()
	{
		// References are cleared, so a second call despawns nothing.
		if (phantomGoober)
		{
			phantomGoober.despawn();
			phantomGoober = null;
		}

		if (phantomBoobat)
		{
			phantomBoobat.despawn();
			phantomBoobat = null;
		}
	}

	private void OnPlayerDeath()
	{
		// The boss body and eyes freeze while the player is dead and resume on revive.
		m_animator.paused = true;
		eyes.paused = true;
	}

	private void OnPlayerRevive()
	{
		m_animator.paused = false;
		eyes.paused = false;
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		changeState(State.DAMAGED);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD ||
			m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}

		m_player.playerDeath -= OnPlayerDeath;
		m_player.playerRevive -= OnPlayerRevive;

		despawnFamiliars();
		// The blue and red lists are built together, so they share a length.
		for (int i = 0; i < m_blueLasers.Count; i++)
		{
			m_blueLasers[i].deactivate();
			m_redLasers[i].deactivate();
		}

		// Runs before the game state change, so with GAME_BOSS_DEAD_CC current, BossEntity's
		// pending-death check does not switch to GAME_BOSS_DEAD.
		base.OnDeath(p_damageInfo, p_entity);

		m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
	}

	public override void destroy()
	{
		m_player.playerDeath -= OnPlayerDeath;
		m_player.playerRevive -= OnPlayerRevive;

		if (m_gameController.phantomKingOmega == this)
			m_gameController.phantomKingOmega = null;

		base.destroy();
	}
}

/*
 * Drives a familiar, or its phantom variant, through a table of states keyed by State. initialize
 * grabs the Rigidbody2D, switches off the damager, sets the tuning values and registers one state
 * object per enum value. update defers to the base class and then checks for a pending transform.
 * Tuning comes from the pup charm level, or is fixed at the top tier when isPhantom is set. spawn
 * and despawn only switch state, and transformIntoOther only raises a flag that update acts on
 * later.
 */
using UnityEngine;

using System.Collections.Generic;
using GameDataEditor;

public class Goober: Familiar {
    /// <summary>
    /// Each value keys one state object added to m_states in initialize, and changeState and the
    /// checks in update take these values.
    /// </summary>
    public enum State
    {
        SPAWN,
        THINK,
        IDLE,
        JUMP,
		RUN_TO_JUMP_FROM_SPOT,
        DESPAWN,
		TRANSFORM
    }

    public const float HIGHER_FLOOR_FROM_X_OFFSET = 1.5f;
    public const float LOWER_FLOOR_FROM_X_OFFSET = 0.3f;

    /// <summary>
    /// Prefab spawned by name on each hit reported to OnDidDamage; it is also listed as a
    /// dependency.
    /// </summary>
    public Transform m_hitEffect;

    public Vector2 m_jumpFromSpot;
    public Vector2 m_jumpToSpot;

    /// <summary>
    /// Bullet prefab spawned twice per spawnShockWaves call, once in each direction.
    /// </summary>
    public Bullet m_molliShockwave;

	// is this the 'phantom' mini-boss (not the level 5 one?)
	public bool isPhantom;

    /// <summary>
    /// Tuning values written only by configureLevelProperties and exposed read-only through the
    /// properties below.
    /// </summary>
    float m_runSpeed;
    float m_minIdleDelay;
    float m_maxIdleDelay;
    bool m_useShockWaves;

    Rigidbody2D m_body;

	/// <summary>
	/// Set by transformIntoOther and cleared by update once the familiar is in a state that allows
	/// transforming.
	/// </summary>
	[HideInInspector]
	public bool tryTransform;
	[HideInInspector]
	public bool transformInsteadOfSpawn;
    
    public float runSpeed
    {
        get
        {
            return m_runSpeed;
        }
    }

    public float minIdleDelay
    {
        get
        {
            return m_minIdleDelay;
        }
    }

    public float maxIdleDelay
    {
        get
        {
            return m_maxIdleDelay;
        }
    }

    public bool useShockWaves
    {
        get
        {
            return m_useShockWaves;
        }
    }

    public Rigidbody2D body
    {
        get
        {
            return m_body;
        }
    }

    public override void initialize() {
        base.initialize();
        m_body = GetComponent<Rigidbody2D>();

        m_damager.active = false;
        // The animation runs independent of time scale, so it keeps its normal speed when the
        // game's time scale changes.
        m_animator.mode = SpriteAnimationTimeMode.TIMESCALEINDEPENDENT;

        // Tuning is set before the states are built, so it is in place before any state can be
        // entered.
        configureLevelProperties();
        
        // add states
        m_states.Add(State.SPAWN, new GooberSpawnState(this));
        m_states.Add(State.THINK, new GooberThinkState(this));
        m_states.Add(State.IDLE, new GooberIdleState(this));
        m_states.Add(State.JUMP, new GooberJumpState(this));
		m_states.Add(State.RUN_TO_JUMP_FROM_SPOT, new GooberRunToJumpFromSpot(this));
        m_states.Add(State.DESPAWN, new GooberDespawnState(this));
		m_states.Add(State.TRANSFORM, new GooberTransformState(this));
    }


	/// <summary>
	/// Pool counts per prefab name: ten hit effects and four shockwaves, which covers two
	/// spawnShockWaves calls at once.
	/// </summary>
	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency(m_hitEffect.name, 10),
			new EntityPrefabDependency(m_molliShockwave.name, 4)
		};
	}

	public override void update(float p_deltaTime) {
		base.update(p_deltaTime);

		// A transform is only taken from THINK, IDLE or RUN_TO_JUMP_FROM_SPOT. In any other state
		// the flag stays set and is tried again on every later update until the familiar reaches
		// one of those states.
		if (tryTransform)
		{
			if (m_currentState.Equals(State.THINK) || m_currentState.Equals(State.IDLE) || m_currentState.Equals(State.RUN_TO_JUMP_FROM_SPOT))
			{
				tryTransform = false;
				changeState(State.TRANSFORM);
			}

		}

    }

    protected void configureLevelProperties()
    {
		// The phantom ignores the charm and always gets the same values as the charm's top tier,
		// shockwaves included.
		if (isPhantom)
		{
			m_runSpeed = 5;
			m_minIdleDelay = 0.0f;
			m_maxIdleDelay = 0.5f;
			m_useShockWaves = true;
			return;
		}
		CharmState charmState = m_dataController.playerData.charmData.GetCharmState(GDEItemKeys.Charm_pupCharm);
        // Level 1 is the slow tier and level 2 cuts the idle time. Every other level, including 0
        // or anything above 3, falls to the last branch. Example: level 2 gives run speed 5, idle
        // 0 to 1 seconds and no shockwaves.
        if (charmState.level == 1) {
            m_runSpeed = 3;
            m_minIdleDelay = 1;
            m_maxIdleDelay = 2;
            m_useShockWaves = false;
        } else if (charmState.level == 2) {
            m_runSpeed = 5;
            m_minIdleDelay = 0.0f;
            m_maxIdleDelay = 1.0f;
            m_useShockWaves = false;
        } else {
            m_runSpeed = 5;
            m_minIdleDelay = 0.0f;
            m_maxIdleDelay = 0.5f;
            m_useShockWaves = true;
        }
    }

    public void spawnShockWaves()
    {
        // Both waves start on the floor line of the familiar's current floor, 0.25 units to either
        // side of it, and travel at speed 4 in opposite directions.
        Bullet shockWave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_molliShockwave.name, true, true);
        shockWave.position = new Vector2(position.x + 0.25f, m_gameController.currentRoom.getFloorYPos(getFloor()));
        shockWave.shootDefault(4, Vector2.right, true, false);

        shockWave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_molliShockwave.name, true, true);
        shockWave.position = new Vector2(position.x - 0.25f, m_gameController.currentRoom.getFloorYPos(getFloor()));
        shockWave.shootDefault(4, Vector2.left, true, false);
    }

    /// <summary>
    /// The phantom always targets the player; otherwise the base class chooses.
    /// </summary>
    public override Entity getRandomEnemy()
    {
		//if it's the 'phantom'
		if(isPhantom)
		{
			//return player
            return m_gameController.player;
		}
        return base.getRandomEnemy();
    }

    public void setJumpFromSpot(Vector2 p_jumpFromSpot)
    {
        m_jumpFromSpot = p_jumpFromSpot;
    }

    public void setJumpToSpot(Vector2 p_jumpToSpot)
    {
        m_jumpToSpot = p_jumpToSpot;
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        // Unity's bool test skips a missing or destroyed hitbox; otherwise a hit effect is spawned
        // at its position.
        if (p_hitBox)
        {
            var effect = m_gameController.currentRoom.Spawn(m_hitEffect.name);
            effect.position = p_hitBox.transform.position;
        }
    }

    public override void spawn() {
        changeState(State.SPAWN);
    }

    public override void despawn() {
        changeState(State.DESPAWN);
    }

    /// <summary>
    /// Only requests the change; update performs it when the current state allows.
    /// </summary>
    public void transformIntoOther()
    {
        tryTransform = true;
    }
	
}

/*
 * A flying familiar run by a table of states: spawn, follow, move to floor, transform, attack and
 * despawn. Each state is built with a reference back to the familiar. Its speeds, and whether it
 * lays flame pillars, come from the wing charm level, or from the top tier when isPhantom is set.
 * At that tier it spawns a hidden grid of pillars, 4 floors of 9. attackStart primes a timer and a
 * start column, and updateFirePillars then lights one pillar per delay along currAttackSide.
 * despawn clears the pillars before switching state, and transformIntoOther only raises a flag
 * that update consumes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Boobat : Familiar
{
	/// <summary>
	/// Horizontal gap from the player used by getPositionNextToMolli; it is also the pillar spacing
	/// and a factor in the speed values.
	/// </summary>
	public const float MOLLI_OFFSET_X = 0.5f;
	public const float MOLLI_OFFSET_Y = 0.25f;

	public enum State
	{
		SPAWN,
		FOLLOW_MOLLI,
		MOVE_TO_FLOOR,
		ATTACK,
		DESPAWN,
		TRANSFORM,
	}

	public bool isPhantom = false;
	public Transform m_hitEffect;
	/// <summary>
	/// Wing charm level read in configureLevelProperties; it stays 0 for a phantom, because that
	/// branch never sets it.
	/// </summary>
	public int level
	{
		get { return m_level; }
	}

	public float moveToAttackPositionSpeed
	{
		get { return m_moveToAttackPositionSpeed; }
	}

	public float attackSpeed
	{
		get { return m_attackSpeed; }
	}

	public int currAttackSide
	{
		get { return m_currAttackSide; }
		set { m_currAttackSide = value; }
	}

	public bool layFirePillars
	{
		get { return m_layFirePillars; }
	}

	// //Internal variables

	private int m_level;
	private float m_moveToAttackPositionSpeed;
	private float m_attackSpeed;
	private int m_currAttackSide;

	private bool m_layFirePillars;
	private float m_firePillarActivationDelay;
	/// <summary>
	/// The timer counts up to m_firePillarActivationDelay, and m_currentFirePillar is the column
	/// index of the next pillar to light.
	/// </summary>
	private float m_firePillarTimer;
	private int m_currentFirePillar;

	public const int FIRE_PILLAR_ROW_COUNT = 9;
	/// <summary>
	/// The outer index is the floor (0 to 3) and the inner index is the column (0 to 8) along x.
	/// </summary>
	private List<List<FlamePillar>> m_flamePillars;

	public override void initialize()
	{
		base.initialize();

		active = true;
		m_damager.active = false;

		m_animator.mode = SpriteAnimationTimeMode.TIMESCALEINDEPENDENT;

		configureLevelProperties();

		m_states.Add(State.SPAWN,				new BoobatSpawnState(this));
		m_states.Add(State.FOLLOW_MOLLI,		new BoobatFollowMolliState(this));
		m_states.Add(State.MOVE_TO_FLOOR,		new BoobatMoveToFloorState(this));
		m_states.Add(State.TRANSFORM,			new BoobatTransformState(this));
		m_states.Add(State.ATTACK,				new BoobatAttackState(this));
		m_states.Add(State.DESPAWN,				new BoobatDespawnState(this));
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies() 
	{
		// The 36 pillars match the 4 floors x 9 columns built by createFlamePillars, which picks
		// the prefab name from isPhantom the same way.
		return new List<EntityPrefabDependency>() { 
			new EntityPrefabDependency(m_hitEffect.name, 10),
			new EntityPrefabDependency(isPhantom ? "BlueFlamePillar" : "MolliFlamePillar", 36)
		};
	}

	public override void update(float p_deltaTime)
	{
		base.update(p_deltaTime);

		// The flag is cleared before changing state, so one transformIntoOther request causes one
		// TRANSFORM switch.
		if (tryTransform)
		{
			tryTransform = false;
			changeState(State.TRANSFORM);
		}
	}

	//// Custom methods
	protected void configureLevelProperties()
	{
		// Phantom and every level other than 1 or 2 get the same values: speed 0.5*2 = 1,
		// attackSpeed 0.5*10 = 5, and pillar delay (1/5)*0.5 = 0.1.
		if(isPhantom)
		{
			m_moveToAttackPositionSpeed = MOLLI_OFFSET_X*2;
			m_attackSpeed = MOLLI_OFFSET_X * 10;

			m_firePillarActivationDelay = (1f/m_attackSpeed)*MOLLI_OFFSET_X;
			m_firePillarTimer = 0;
			m_currentFirePillar = 0;
			m_layFirePillars = true;

			createFlamePillars();
		}
		else
		{
			CharmState charm = m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_wingCharm);
			m_level = charm.level;

			// Level 1 gives speed 0.25 and attackSpeed 3, and level 2 gives 0.5 and 5; neither
			// lays pillars, so m_flamePillars stays null.
			if (m_level == 1)
			{
				m_moveToAttackPositionSpeed = MOLLI_OFFSET_Y; //0.25
				m_attackSpeed = 1.5f*2;
				m_layFirePillars = false;
			}
			else
			{
				if (m_level == 2)
				{
					m_moveToAttackPositionSpeed = MOLLI_OFFSET_X;
					m_attackSpeed = 2.5f*2;
					m_layFirePillars = false;
				}
				else
				{
					m_moveToAttackPositionSpeed = MOLLI_OFFSET_X*2;
					m_attackSpeed = MOLLI_OFFSET_X * 10;
					m_firePillarActivationDelay = (1f/m_attackSpeed)*MOLLI_OFFSET_X;
					m_firePillarTimer = 0;
					m_currentFirePillar = 0;
					m_layFirePillars = true;

					createFlamePillars();
				}
			}
		}
	}

	private void createFlamePillars()
	{
		m_flamePillars = new List<List<FlamePillar>>();
		// Columns sit at x = -2 + 0.5*i, so the 9 columns run from -2 to 2 in 0.5 steps.
		float initialXPos = -2;
		float floorYPos = 0;
		float offsetX = MOLLI_OFFSET_X;

		for(int floorIndex = 0; floorIndex < 4; floorIndex++)
		{
			// Each row takes its y from the room that is current when the pillars are created.
			floorYPos = m_gameController.currentRoom.getFloorYPos(floorIndex);

			List<FlamePillar> pillars = new List<FlamePillar>();
			for(int pillarIndex = 0; pillarIndex < FIRE_PILLAR_ROW_COUNT; pillarIndex++)
			{
				string prefabName = isPhantom ? "BlueFlamePillar" : "MolliFlamePillar";
				FlamePillar pillar = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, prefabName, false, true);
				float finalXPos = initialXPos + offsetX*pillarIndex;
				pillar.position = new Vector2(finalXPos, floorYPos);
				// Pillars stay hidden until updateFirePillars lights them.
				TomUtils.SetActive(pillar, false);
				pillars.Add(pillar);
			}

			m_flamePillars.Add(pillars);
		}
	}

	public void attackStart()
	{
		// Starting the timer at the full delay makes the first updateFirePillars call light a
		// pillar at once.
		m_firePillarTimer = m_firePillarActivationDelay;
		// A positive side starts at column 1 and lights while the index is below 8; otherwise it
		// starts at 8 and lights while the index is above 0, stepping by currAttackSide.
		m_currentFirePillar = m_currAttackSide > 0 ? 1 : 8;
	}

	public void updateFirePillars(float p_delta)
	{
		m_firePillarTimer += p_delta;

		if(m_firePillarTimer >= m_firePillarActivationDelay)
		{
			bool activatePillar = false;
			activatePillar = m_currAttackSide > 0 ? m_currentFirePillar < 8 : m_currentFirePillar > 0;

			if(activatePillar)
			{
				m_firePillarTimer = 0;
				// getFloor() selects which floor row is lit.
				FlamePillar foo = m_flamePillars[getFloor()][m_currentFirePillar];
				TomUtils.SetActive(foo, true);

				foo.activate();
				m_currentFirePillar += m_currAttackSide;
			}
		}
	}

	public Vector2 getPositionNextToMolli()
	{
		// Puts the bat behind the player. For example, a player at (3, 1) with facingDireciton 1
		// gives (2.5, 1.25).
		float xPos = m_player.position.x - MOLLI_OFFSET_X * m_player.facingDireciton;
		float yPos = m_player.position.y + MOLLI_OFFSET_Y;
		return new Vector2(xPos, yPos);
	}

	public override void OnDidDamage(HitBox p_hitBox)
	{
		// Unity's object truth test skips a null or destroyed hitbox.
		if(p_hitBox)
		{
			Transform hitEffect = m_gameController.currentRoom.Spawn(m_hitEffect.name);
			hitEffect.position = p_hitBox.transform.position;
		}
	}

	public override void spawn()
	{
		changeState(State.SPAWN);
	}

	public void destroyFirePillars()
	{
		if (m_flamePillars != null)
		{
			for (int i = 0; i < m_flamePillars.Count; ++i)
			{
				for (int j = 0; j < m_flamePillars[i].Count; j++)
				{
					// Pillars already lit are flagged to die after they despawn. Unlit pillars
					// that are active are destroyed now, and the rest are left alone.
					if (m_flamePillars[i][j].activated)
					{
						m_flamePillars[i][j].m_deathAfterDespawn = true;
					}
					else if (m_flamePillars[i][j].active)
					{
						m_flamePillars[i][j].destroy();
					}
                }
			}
			// Nulling the list makes repeat calls do nothing.
			m_flamePillars = null;
		}
	}

	public override void despawn()
	{
		destroyFirePillars();
		changeState(State.DESPAWN);
	}

	[HideInInspector]
	public bool tryTransform = false;
	[HideInInspector]
	public bool transformInsteadOfSpawn = false;
	public void transformIntoOther()
	{
		tryTransform = true;
	}
}

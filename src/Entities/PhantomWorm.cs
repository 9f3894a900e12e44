/*
 * Runs a segmented worm boss: a head plus a chain of spawned links that follow scripted waypoint
 * paths together and, at chosen waypoints, halt for a timed attack of link beams, bomb groups and
 * spikes. initialize builds the path tables for the normal or CC variant, creates the chain, puts
 * it on the opening path and wires up the head's waypoint event, the pause events and the states.
 * StartRandomPath picks each later path. OnWayPointChange stops and lines up the chain at a shoot
 * point, and update advances the attack through shared timers, then releases the chain at double
 * speed. Health is the count of living links plus one for the head.
 */
using Talvenor.Enums;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;

public class PhantomWorm : BossEntity
{
	/// <summary>
	/// Added to the beamShootTime of the last activation entry fired to form shootEndDelay. For
	/// example, a final entry with beamShootTime 1 leaves the attack waiting 1.72 seconds after it
	/// fires before the body is straightened and the attack ends.
	/// </summary>
	public const float DEFAULT_SHOOT_TIME = 0.72f;

	/// <summary>
	/// Count of segments after the head. It sets the initial and maximum health (links plus one for
	/// the head), how many segments createWorm spawns, and the x coordinate the paths use as their
	/// exit point.
	/// </summary>
	public int m_bodyLinks;
	/// <summary>
	/// All segments in chain order: index 0 is the head, and 1 to m_bodyLinks are links, the last
	/// one spawned from the tail prefab. Loops that start at 1 leave the head out, and the
	/// activation and blink lists in the path data index into this list.
	/// </summary>
	public List<PhantomWormPart> m_parts;
	public bool shootBeam;

	/// <summary>
	/// True from ShootWithShootingProperties until update has finished the whole attack sequence,
	/// including the straighten-back step. update reads it together with shooting to decide when
	/// movement resumes.
	/// </summary>
	public bool shootPropertiesActive;

	private PhantomWormHead m_head;
	/// <summary>
	/// Path the segments are currently following; OnWayPointChange reads its shootPoints and
	/// shootProperties.
	/// </summary>
	private PhantomWormPathData m_currentPath;
	private List<PoisonGloop> m_poisons;
	/// <summary>
	/// Regular path table. Entry 0 is only the opening path that initialize applies;
	/// StartRandomPath draws from index 1 upward.
	/// </summary>
	private List<PhantomWormPathData> paths;
	/// <summary>
	/// Drawn from once health is 5 or less. Only InitPathsCC fills it, so the normal variant always
	/// stays on paths.
	/// </summary>
	private List<PhantomWormPathData> hardPaths;

	/// <summary>
	/// Vertical lift added to every floor height returned by getFloorHeight, so path points sit
	/// half a unit above the room's floor line.
	/// </summary>
	private float m_offsetY;

	public float slowSpeed = 3f;

	public float fastSpeed = 4f;

	/// <summary>
	/// Set by OnDamaged when every link from index 1 on is dead. While it is set, setInvincible
	/// ignores requests to turn invincibility back on.
	/// </summary>
	public bool allLinksDead;

	/// <summary>
	/// Index of the previously chosen path, -1 before the first pick, so StartRandomPath never
	/// repeats an index twice in a row. The same number is compared against both tables.
	/// </summary>
	private int lastPath;

	/// <summary>
	/// Path speed multiplier to restore after a halt. It is captured from the head when a shoot
	/// point is reached or the game pauses, set to 2 when an attack ends, and applied back to every
	/// part by OnUnpause.
	/// </summary>
	public float cachedPathSpeedMultiplier;

	/// <summary>
	/// Attack sequence state that update advances frame by frame: the properties being run, two
	/// countdowns (next activation entry and next bomb group), their list indices, and the
	/// completion flags for each side.
	/// </summary>
	private ShootStaggeredProperties currentShootProperties;
	/// <summary>
	/// Final wait once both the activation list and the bomb groups are exhausted; the
	/// straighten-back and end steps run only after it drops to zero or below.
	/// </summary>
	private float shootEndDelay;
	private bool finishedShooting;
	private bool finishedLayingBombs;
	private int currentActiveShootIndex;
	private float currentShootDelay;

	/// <summary>
	/// Spike entities spawned for an attack; they are despawned when the attack sequence finishes
	/// or when the boss dies.
	/// </summary>
	private List<TiledVine> wormSpikes;

	private float layBombDelay;
	private int currentActiveBombIndex;
	/// <summary>
	/// Set when the attack's repositionOffset is positive. update first eases the body apart before
	/// any timer runs, then sets needsOffsetAfterAttack so the body is eased back to normal spacing
	/// once the timers are done.
	/// </summary>
	private bool needsOffsetBeforeAttack;
	private bool needsOffsetAfterAttack;

	/// <summary>
	/// True from the moment a shoot point stops the worm until no segment reports shooting after
	/// the sequence has ended; update then restores movement.
	/// </summary>
	public bool shooting;


	public PhantomWormHead head
	{
		get
		{
			return this.m_head;
		}
	}

	/// <summary>
	/// Order matters: the path tables must exist before createWorm and setWormPath(paths[0]), and
	/// the parts must exist before the head's waypoint event is hooked.
	/// </summary>
	public override void initialize()
	{
		base.initialize();
		this.cachedPathSpeedMultiplier = 1f;
		this.lastPath = -1;
		base.position = Vector2.zero;
		this.m_poisons = new List<PoisonGloop>();
		// Health counts the head plus every link. With 8 links it starts at 9 of 9, and OnDamaged
		// later overwrites it with the number of parts still alive.
		this.m_health.currentHealth = this.m_bodyLinks + 1;
		this.m_health.maxHealth = this.m_bodyLinks + 1;
		this.m_offsetY = 0.5f;

		if (this.isCCBoss)
		{
			this.InitPathsCC();
		}
		else
		{
			this.InitPaths();
		}

		this.createWorm();
		// The opening path has no shoot points, so the worm crosses once without attacking.
		this.setWormPath(this.paths[0]);
		// Only the head is made invincible here, through its own setInvincible; the boss's
		// override covers links only, starting at index 1.
		this.m_head.setInvincible(true);
		PhantomWormHead head = this.m_head;
		head.wayPointChangeAction += this.OnWayPointChange;
		GameHud gameHud = this.m_gameHud;
		// The same four handlers are removed in destroy. Pausing or player death freezes the path
		// speed, and unpausing or a revive restores it.
		gameHud.pauseAction += this.OnPause;
		GameHud gameHud2 = this.m_gameHud;
		gameHud2.unpauseAction += this.OnUnpause;
		this.m_player.playerDeath += this.OnPause;
		this.m_player.playerRevive += this.OnUnpause;
		this.hitBox.active = false;
		// A state object is registered for INTRO, DAMAGED, PATH_ATTACK and DEATH, and the boss
		// starts in INTRO.
		this.m_states.Add(State.INTRO, new PhantomWormIntroState(this));
		this.m_states.Add(State.DAMAGED, new PhantomWormDamagedState(this));
		this.m_states.Add(State.PATH_ATTACK, new PhantomWormPathState(this));
		this.m_states.Add(State.DEATH, new PhantomWormDeathState(this));
		this.changeState(State.INTRO);
	}

	/// <summary>
	/// Lists the prefab keys and counts for both segment variants, the poison gloop and the bomber
	/// slime.
	/// </summary>
	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>
		{
			new EntityPrefabDependency("BossKey", 1),
			new EntityPrefabDependency("Body", 8),
			new EntityPrefabDependency("Tail", 1),
			new EntityPrefabDependency("BlastWormBody", 8),
			new EntityPrefabDependency("BlastWormTail", 1),
			new EntityPrefabDependency("PoisonGloop2", 5),
			new EntityPrefabDependency(GDEItemKeys.Bestiary_BomberSlime, 10)
		};
	}

	/// <summary>
	/// Recomputes health from segment state instead of subtracting damage: it starts at 1 for the
	/// head and adds one for each living link. For example, 8 links with 3 dead gives 1 + 5 = 6.
	/// When no link is alive, which includes having no links at all, allLinksDead is set and link
	/// invincibility is lifted before entering DAMAGED.
	/// </summary>
	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);
		int num = 1;
		this.allLinksDead = true;
		for (int i = 1; i < this.m_parts.Count; i++)
		{
			if (!this.m_parts[i].dead)
			{
				num++;
			}
			this.allLinksDead = (this.allLinksDead && this.m_parts[i].dead);
		}
		if (this.allLinksDead)
		{
			this.setInvincible(false);
		}
		m_health.currentHealth = num;
		this.changeState(State.DAMAGED);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// Returns at once if the game state controller has already reached a boss-dead state, so
		// the death logic does not run again.
		if (this.m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD || this.m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}

		// Cleanup runs once: spikes are removed, the head stops dealing and taking hits, and every
		// segment's path speed is zeroed so the chain freezes in place before the base death
		// handling.
		if (!this.isState(State.DEATH) && !this.isState(State.DEATH_CC))
		{
			if (this.wormSpikes != null && this.wormSpikes.Count > 0)
			{
				for (int i = 0; i < wormSpikes.Count; i++)
				{
					wormSpikes[i].despawn(true);
				}
			}
			this.head.damager.active = false;
			this.head.hitBox.active = false;
			for (int i = 0; i < this.m_parts.Count; i++)
			{
				if (this.m_parts[i])
				{
					this.m_parts[i].PathSpeedMultiplier = 0f;
				}
			}
			base.OnDeath(p_damageInfo, p_entity);

			// The CC variant hands death to the game state controller; the normal variant enters
			// its own DEATH state.
			if (this.isCCBoss)
			{
				this.m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
			}
			else
			{
				this.changeState(State.DEATH);
			}
		}
	}

	/// <summary>
	/// Coroutine that flashes and shakes the screen and turns off the heat effect. It then walks
	/// the segments from tail to head and explodes each non-head segment after a 0.25 second wait.
	/// With 8 links that is eight waits, about 2 seconds, before the head switches from the
	/// pre-death animation to the stun animation.
	/// </summary>
	public override IEnumerator PlayPreDeathSequence()
	{
		this.m_effectsController.ScreenFlash(3, default(Color));
		this.m_effectsController.ScreenTremble(2, 3f);
		((Behaviour)this.m_effectsController.heat).enabled = false;
		this.head.animator.Play("pre-death");

		for (int i = this.m_parts.Count - 1; i > -1; i--)
		{
			if (!this.m_parts[i] || this.m_parts[i] == this.head)
			{
				continue;
			}
			yield return new WaitForSeconds(.25f);
			this.m_parts[i].PlayDeathExplosion();
		}
		this.head.animator.Play("stun");
	}

	/// <summary>
	/// Toggles the damager of every link but not the head at index 0; null entries are skipped.
	/// </summary>
	public void setDamager(bool p_active)
	{
		for (int i = 1; i < this.m_parts.Count; i++)
		{
			if (this.m_parts[i])
			{
				this.m_parts[i].damager.active = p_active;
			}
		}
	}

	/// <summary>
	/// Applies to links only and mirrors the state onto the boss health bar. Once all links are
	/// dead, a request to become invincible is ignored, while a request to become vulnerable still
	/// goes through.
	/// </summary>
	public override void setInvincible(bool p_invincible)
	{
		if (this.allLinksDead && p_invincible)
		{
			return;
		}
		if (this.m_gameHud)
		{
			this.m_gameHud.m_bossHealthView.setInvincibility(p_invincible);
		}
		for (int i = 1; i < this.m_parts.Count; i++)
		{
			if (this.m_parts[i])
			{
				this.m_parts[i].setInvincible(p_invincible);
			}
		}
	}

	/// <summary>
	/// Chooses floors by remaining health. Above half, one of the floor pairs {1,3} or {0,2} is
	/// picked at random; at half or below, all four floors are used. One slime is placed on each
	/// chosen floor, randomly at x = -1.5 or 1.5. For example, 6 of 9 health is 0.67, giving two
	/// slimes, while 4 of 9 is 0.44, giving four.
	/// </summary>
	public void SpawnBomberSlimes()
	{
		float percentage = 1f;
		// Without a health object the ratio stays 1, which takes the two-floor branch.
		if (health)
			percentage = (float)health.currentHealth / (float)health.maxHealth;
		
		int spawnCount;
		List<int> spawnIndex;
		if (percentage > 0.5f)
		{
			spawnCount = 1;
			if (UnityEngine.Random.value > 0.5f)
				spawnIndex = new List<int>() { 1, 3 };
			else
				spawnIndex = new List<int>() { 0, 2 };

		}
		else
		{
			spawnCount = 1;
			spawnIndex = new List<int>() { 0, 1, 2, 3 };
		}

		float xPos;

		for (int i = 0; i < 4; i++)
		{
			if (!spawnIndex.Contains(i))
				continue;

			// spawnCount is 1 in both branches, so each floor gets one random side. A larger count
			// would line slimes up 3 units apart starting at -1.5: j = 0 gives -1.5 and j = 1
			// gives 1.5.
			for (int j = 0; j < spawnCount; j++)
			{
				if (spawnCount == 1)
				{
					if (UnityEngine.Random.value > 0.5f)
						xPos = -1.5f;
					else
						xPos = 1.5f;
				}
				else
					xPos = -1.5f + (j * 3);

				BomberSlime bomberSlime = this.m_gameController.currentRoom.Spawn<BomberSlime>(global::EntityType.ENEMY, GameDataEditor.GDEItemKeys.Bestiary_BomberSlime, false, true);
				// 0.1875 lifts the slime slightly above the floor y returned by the room.
				bomberSlime.position = new Vector2(xPos,
					this.m_gameController.currentRoom.getFloorYPos(i) + 0.1875f);
			}
		}
	}

	/// <summary>
	/// Runs once the death sequence has faded to white: it parks the head half a unit above the
	/// boss position in its stun animation.
	/// </summary>
	public override void OnDeathSequenceFadedToWhite()
	{
		if (this.m_head)
		{
			this.m_head.position = this.position + Vector2.up * 0.5f;
			this.m_head.animator.Play("stun");
		}
	}

	/// <summary>
	/// Builds the CC variant's tables: four regular paths (the opening pass plus three attacks) and
	/// four hard paths. Each attack path has one shoot point, turns the body along
	/// repositionDireciton and then runs a timed list of link activations, sometimes with bomb
	/// groups. Times are in seconds, and xDist4 (1.5) is the usual step between activations.
	/// </summary>
	private void InitPathsCC()
	{
		float xDist = 2.5f;
		float xDist2 = 2.5f;
		float xDist3 = 3f;
		float partCount = this.m_bodyLinks;
		float midXDist = 1.8f;
		float xDist4 = 1.5f;
		float bombSpacing = 0.59375f;
		// 1.5 * 0.75 = 1.125, added to most beam durations below; for example, (1.5 * 4) + 1.125 =
		// 7.125.
		float tailBlinkOffset = xDist4 * .75f;
		this.paths = new List<PhantomWormPathData>();
		this.hardPaths = new List<PhantomWormPathData>();
		List<int> floorChoices = new List<int>();
		int playerFloorNum = m_player.getFloor();
		// Picks two different floors from 0 to 3, neither of them the player's floor, for the
		// opening pass. At least three candidates remain whatever the player's floor, so the loop
		// can finish.
		while (floorChoices.Count < 2)
		{
			int index = UnityEngine.Random.Range(0, 4);
			if (!floorChoices.Contains(index) && !playerFloorNum.Equals(index))
			{
				floorChoices.Add(index);
			}
		}
		// The opening path starts on the player's side. With the player at x > 0, direction is -1,
		// so the head starts at x = 3 on the first chosen floor, moves to x = -1.8, switches to
		// the second floor and then runs toward x = m_bodyLinks. direction2 points from the head
		// back along the body, which here is +x.
		int direction = this.m_player.position.x > 0 ? -1 : 1;
		float speed = xDist;
		Vector2 direction2 = Vector2.right * -direction;
		Vector2 startPosition = new Vector2(xDist3 * -direction, getFloorHeight(floorChoices[0]));
		List<Vector3> waypoints = new List<Vector3>
		{
			new Vector3(midXDist * direction, getFloorHeight(floorChoices[0])),
			new Vector3(midXDist * direction, getFloorHeight(floorChoices[1])),
			new Vector3(partCount * -direction, getFloorHeight(floorChoices[1]))
		};
		// Path 0 gets no shoot points, so OnWayPointChange never starts an attack on it.
		PhantomWormPathData item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		this.paths.Add(item);

		// 1
		direction2 = Vector2.left;
		// Attack at waypoint index 2. The body hangs downward from the head, with each gap widened
		// by 13/80 = 0.1625.
		startPosition = new Vector2(-xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(midXDist, getFloorHeight(0)),
			new Vector3(midXDist, getFloorHeight(3) + .25f),
			new Vector3(-partCount, getFloorHeight(3)+ 0.25f)
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		// blinkSegments are the links that blink when setWormPath selects this path.
		item.shootProperties.blinkSegments = new List<int>{ 1, 2, 7 };
		WormPartActivationParams newParams;

		newParams = new WormPartActivationParams();
		// Entry i fires delays[i] seconds after entry i-1, and the first entry fires after the
		// repositioning ends. Here the firing times are 1, 2.5, 4, 5.5, 7, 8.5 and 10. Links 1, 2
		// and 7 beam for 1.5 * 6 + 1 = 10 seconds, while pairs 3-4 and 5-6 alternate with 1-second
		// beams.
		item.shootProperties.delays.Add(1.0f);
		newParams.parts = new List<int> { 1, 2, 7 };
		newParams.beamShootTime = (xDist4 * 6f) + 1f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);


		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);


		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);


		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);


		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 2
		direction2 = Vector2.left;
		// Attack at waypoint 1, with the body pushed left by an extra 5/80 = 0.0625 per gap.
		// Activations fire at 1, 2.5 and 8 seconds. The last entry has no parts and a
		// beamShootTime of -0.5, so it only closes the list and leaves a final wait of -0.5 + 0.72
		// = 0.22 seconds.
		startPosition = new Vector2(-xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(2.25f, getFloorHeight(0)),
			new Vector3(2.25f, getFloorHeight(3)),
			new Vector3(-partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();
		item.shootProperties.blinkSegments = new List<int> { 1, 2, 3, 4, 5, 6, 7 };


		item.shootProperties.delays.Add(1.0f);
		newParams.parts = new List<int> { 3, 4, 5 };
		newParams.beamShootTime = 5f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 1, 2, 6, 7 };
		newParams.beamShootTime = 4f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(4f + xDist4);
		newParams.parts = new List<int>();
		newParams.beamShootTime = -.5f;
		item.shootProperties.order.Add(newParams);

		BombLayingParams bombLaying;

		// Bomb groups are timed like activations but on their own clock. This group drops three
		// bombs on floor 1 on the first frame after repositioning, and the next group drops two
		// more 4 seconds later. Bomb spots use the room's raw floor y, without the half-unit path
		// lift.
		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 0f;
		bombLaying.explodeTime = 4f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(-0.75f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(0f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(0.75f, m_gameController.currentRoom.getFloorYPos(1))
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 4f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(1.8f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(-1.8f, m_gameController.currentRoom.getFloorYPos(1))
		};
		item.shootProperties.bombParams.Add(bombLaying);

		this.paths.Add(item);


		// 3
		direction2 = Vector2.right;
		// Mirror of path 1's route, entering from the right with the body extending to the right.
		startPosition = new Vector2(xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(-midXDist, getFloorHeight(0)),
			new Vector3(-midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(partCount, getFloorHeight(3) + 0.25f),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.blinkSegments = new List<int> { 1, 2, 5, 6, 7 };

		item.shootProperties.delays = new List<float>();
		item.shootProperties.order = new List<WormPartActivationParams>();

		// Zero delays still take one frame each, because update fires at most one entry per frame.
		// Beam times here are multiples of 1.5 plus 1.125; for example, (1.5 * 4) + 1.125 = 7.125
		// for links 1 and 2.
		item.shootProperties.delays.Add(1f);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = (xDist4 * 0) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0);
		newParams.parts = new List<int> { 7 };
		newParams.beamShootTime = (xDist4 * 1) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0);
		newParams.parts = new List<int> { 1, 2 };
		newParams.beamShootTime = (xDist4 * 4) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = (xDist4 * 2) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 7 };
		newParams.beamShootTime = (xDist4 * 1f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 6, 5 };
		newParams.beamShootTime = (xDist4 * 1f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 4, 3 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 2, 1 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// Hard paths 4 and 5 use xDist2 (2.5); path 6 sets speed back to xDist, which is also 2.5.
		speed = xDist2;

		// HARD MODE SHOOTS

		// 4
		direction2 = Vector2.left;
		// Hard version of path 1's route. Links 1 and 2 beam for 6 seconds starting at 1.5 s, then
		// link 7 and pair 5-6 fire on the next two frames. Entries follow every 1.5 s after that,
		// and the last one (beamShootTime 2) leaves a 2.72 s final wait.
		startPosition = new Vector2(-xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(midXDist, getFloorHeight(0)),
			new Vector3(midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(-partCount, getFloorHeight(3) + 0.25f)
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);
		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.blinkSegments = new List<int> { 1, 2, 5, 6, 7 };

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 1, 2 };
		newParams.beamShootTime = 6f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0f);
		newParams.parts = new List<int> { 7 };
		newParams.beamShootTime = 2f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0f);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = 3f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 7 };
		newParams.beamShootTime = 4f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = 3f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = 2f;
		item.shootProperties.order.Add(newParams);

		this.hardPaths.Add(item);

		// 5
		direction2 = Vector2.left;
		// Sweep in waves: pairs 6-5, 4-3 and 2-1 fire on three consecutive frames from 1 s, with
		// beams of 1.125, 2.625 and 4.125 s. Link 7 (7.125 s) and a second sweep then follow every
		// 1.5 s.
		startPosition = new Vector2(-xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(midXDist, getFloorHeight(0)),
			new Vector3(midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(-partCount, getFloorHeight(3) + 0.25f)
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);
		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.blinkSegments = new List<int> { 1, 2, 3, 4, 5, 6 };

		item.shootProperties.delays.Add(1.0f);
		newParams.parts = new List<int> { 6, 5};
		newParams.beamShootTime = (xDist4 * 0) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0);
		newParams.parts = new List<int> { 4, 3 };
		newParams.beamShootTime = (xDist4 * 1) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(0f);
		newParams.parts = new List<int> { 2, 1 };
		newParams.beamShootTime = (xDist4 * 2f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 7 };
		newParams.beamShootTime = (xDist4 * 4f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		// go back
		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 6, 5 };
		newParams.beamShootTime = (xDist4 * 2f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 4, 3 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 1, 2 };
		newParams.beamShootTime = (xDist4 * 1f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 3, 4 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(xDist4);
		newParams.parts = new List<int> { 5, 6 };
		newParams.beamShootTime = (xDist4 * 0f) + tailBlinkOffset;
		item.shootProperties.order.Add(newParams);


		this.hardPaths.Add(item);

		// 6
		speed = xDist;
		direction2 = Vector2.left;
		// All seven links beam for 10 seconds from t = 1. The empty entry 12 s later closes the
		// list at t = 13, leaving a 0.1 + 0.72 = 0.82 s final wait. Because each bomb delay counts
		// from the previous group, bomb groups land at 0, 2.75, 5.5 and 8.25 s.
		startPosition = new Vector2(-xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(2.125f, getFloorHeight(0)),
			new Vector3(2.125f, getFloorHeight(3)),
			new Vector3(-partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionOffset = (5f / 80f);
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();
		item.shootProperties.blinkSegments = new List<int> { 1, 2, 3, 4, 5, 6, 7 };

		item.shootProperties.delays.Add(1.0f);
		newParams.parts = new List<int> { 1, 2, 3, 4, 5, 6, 7 };
		newParams.beamShootTime = 10f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(12f);
		newParams.parts = new List<int>();
		newParams.beamShootTime = .1f;
		item.shootProperties.order.Add(newParams);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 0f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(-1.8f, m_gameController.currentRoom.getFloorYPos(1))
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 2.75f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(-0.875f, m_gameController.currentRoom.getFloorYPos(2)),
			new Vector2(-0.28125f, m_gameController.currentRoom.getFloorYPos(2)),
			new Vector2(0.3125f, m_gameController.currentRoom.getFloorYPos(2)),
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 2.75f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(0.875f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(0.28125f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(-0.3125f, m_gameController.currentRoom.getFloorYPos(1)),
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 2.75f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(1.8f, m_gameController.currentRoom.getFloorYPos(1))
		};
		item.shootProperties.bombParams.Add(bombLaying);
		this.hardPaths.Add(item);

		// 7
		direction2 = Vector2.right;
		// Mirror of path 6's route with a 6-second beam. Bomb spots step by bombSpacing 0.59375
		// from ±1.8: first 1.8, 1.20625 and 0.6125 on floor 1, then 0.6125, 0.01875 and -0.575 on
		// floor 2, then six spots from -1.8 inward on floors 1 and 3. The three groups land at 0,
		// 2.75 and 5.5 s.
		startPosition = new Vector2(xDist3, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(-2.125f, getFloorHeight(0)),
			new Vector3(-2.125f, getFloorHeight(3)),
			new Vector3(partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionOffset = (5f / 80f);
		item.shootProperties.repositionDireciton = Vector2.right;
		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();
		item.shootProperties.blinkSegments = new List<int> { 1, 2, 3, 4, 5, 6, 7 };

		item.shootProperties.delays.Add(1.0f);
		newParams.parts = new List<int> { 1, 2, 3, 4, 5, 6, 7 };
		newParams.beamShootTime = 6f;
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(6f);
		newParams.parts = new List<int> ();
		newParams.beamShootTime = 1f;
		item.shootProperties.order.Add(newParams);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 0f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(1.8f, m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(1.8f - (bombSpacing * 1), m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(1.8f - (bombSpacing * 2), m_gameController.currentRoom.getFloorYPos(1))
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 2.75f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(1.8f - (bombSpacing * 2), m_gameController.currentRoom.getFloorYPos(2)),
			new Vector2(1.8f - (bombSpacing * 3), m_gameController.currentRoom.getFloorYPos(2)),
			new Vector2(1.8f - (bombSpacing * 4), m_gameController.currentRoom.getFloorYPos(2)),
		};
		item.shootProperties.bombParams.Add(bombLaying);

		bombLaying = new BombLayingParams();
		bombLaying.active = true;
		bombLaying.delay = 2.75f;
		bombLaying.explodeTime = 3f;
		bombLaying.spots = new List<Vector2>
		{
			new Vector2(-1.8f + (bombSpacing * 0), m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(-1.8f + (bombSpacing * 1), m_gameController.currentRoom.getFloorYPos(1)),
			new Vector2(-1.8f + (bombSpacing * 2), m_gameController.currentRoom.getFloorYPos(1)),

			new Vector2(-1.8f + (bombSpacing * 0), m_gameController.currentRoom.getFloorYPos(3)),
			new Vector2(-1.8f + (bombSpacing * 1), m_gameController.currentRoom.getFloorYPos(3)),
			new Vector2(-1.8f + (bombSpacing * 2), m_gameController.currentRoom.getFloorYPos(3)),
		};
		item.shootProperties.bombParams.Add(bombLaying);
		this.hardPaths.Add(item);

	}

	/// <summary>
	/// Builds the normal variant's table: the same randomized opening pass as InitPathsCC, then ten
	/// attack paths, and no hard paths. Activation entries here set only their parts lists.
	/// </summary>
	private void InitPaths()
	{
		float slow = 2.5f;
		float fast = 3f;
		float partCount = this.m_bodyLinks;
		float midXDist = 1.8f;

		this.paths = new List<PhantomWormPathData>();
		this.hardPaths = new List<PhantomWormPathData>();
		List<int> floorChoices = new List<int>();
		int playerFloorNum = m_player.getFloor();
		while (floorChoices.Count < 2)
		{
			int index = UnityEngine.Random.Range(0, 4);
			if (!floorChoices.Contains(index) && !playerFloorNum.Equals(index))
			{
				floorChoices.Add(index);
			}
		}
		int direction = this.m_player.position.x > 0 ? -1 : 1;
		float speed = 3f;
		Vector2 direction2 = Vector2.right * -direction;
		// fast (3) serves as the start x here and in the paths below, matching xDist3 in
		// InitPathsCC.
		Vector2 startPosition = new Vector2(fast * -direction, getFloorHeight(floorChoices[0]));
		List<Vector3> waypoints = new List<Vector3>
		{
			new Vector3(midXDist * direction, getFloorHeight(floorChoices[0])),
			new Vector3(midXDist * direction, getFloorHeight(floorChoices[1])),
			new Vector3(partCount * -direction, getFloorHeight(floorChoices[1]))
		};
		PhantomWormPathData item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		this.paths.Add(item);

		// 1
		speed = slow;
		// wait is the base step between activations. Paths 1, 3 and 5 to 8 fire every 1.3 s, while
		// paths 2, 4, 9 and 10 use 0.65 s for most steps after the first entry.
		float wait = 1.3f;
		direction2 = Vector2.left;
		// Alternates groups of front and back links at 1.3 s steps (1-3, 4-7, 1-4, 5-7, 1-3) and
		// ends with an empty entry at 7.8 s that closes the list.
		startPosition = new Vector2(-fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(midXDist, getFloorHeight(0)),
			new Vector3(midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(-partCount, getFloorHeight(3)+ 0.25f)
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		WormPartActivationParams newParams;

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3, 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 2
		direction2 = Vector2.left;
		// Same route as path 1. After links 1, 5, 6 and 7 fire together, further groups follow
		// every 0.65 s in the order 2, 3, 4, then 1-3 with 7, then 6, 5 and 4.
		startPosition = new Vector2(-fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(midXDist, getFloorHeight(0)),
			new Vector3(midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(-partCount, getFloorHeight(3)+ 0.25f)
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 5, 6, 7};
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 2 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 6 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 5 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 3
		direction2 = Vector2.right;
		// Mirror of path 1's route, entering from the right. It alternates links 1-3 and 4-7 for
		// two rounds before the closing empty entry.
		startPosition = new Vector2(fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(-midXDist, getFloorHeight(0)),
			new Vector3(-midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(partCount, getFloorHeight(3) + 0.25f),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 4
		direction2 = Vector2.right;
		// Same route as path 3 with a shorter sweep: links 1, 5, 6 and 7 together, then 2, 3 and 4
		// at 0.65 s steps, and an empty entry 1.3 s later.
		startPosition = new Vector2(fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(-midXDist, getFloorHeight(0)),
			new Vector3(-midXDist, getFloorHeight(3) + 0.25f),
			new Vector3(partCount, getFloorHeight(3) + 0.25f),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(2);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.down;
		item.shootProperties.repositionOffset = (13f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 2 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> {};
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 5
		direction2 = Vector2.left;
		// Stops at waypoint 1 on floor 0 and pushes the body left. The extra 5/80 = 0.0625 per gap
		// is smaller than the 0.1625 used by the downward poses.
		startPosition = new Vector2(-fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(2.25f, getFloorHeight(0)),
			new Vector3(2.25f, getFloorHeight(3)),
			new Vector3(-partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> {  4, 5, 6, 7};
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> {  4, 5, 6, 7};
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 6
		direction2 = Vector2.left;
		// Reverse of path 5's route: starts on floor 3, 0.25 higher, and drops to floor 0.
		startPosition = new Vector2(-fast, getFloorHeight(3) + 0.25f);
		waypoints = new List<Vector3>
		{
			new Vector3(2.25f, getFloorHeight(3) + 0.25f),
			new Vector3(2.25f, getFloorHeight(0)),
			new Vector3(-partCount, getFloorHeight(0)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 7
		direction2 = Vector2.right;
		// Mirror of path 5, entering from the right with the body pushed right.
		startPosition = new Vector2(fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(-2.25f, getFloorHeight(0)),
			new Vector3(-2.25f, getFloorHeight(3)),
			new Vector3(partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.right;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 8
		direction2 = Vector2.right;
		// Mirror of path 6, entering from the right on floor 3 and dropping to floor 0.
		startPosition = new Vector2(fast, getFloorHeight(3) + 0.25f);
		waypoints = new List<Vector3>
		{
			new Vector3(-2.25f, getFloorHeight(3) + 0.25f),
			new Vector3(-2.25f, getFloorHeight(0)),
			new Vector3(partCount, getFloorHeight(0)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.right;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4, 5, 6, 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1, 2, 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 9
		direction2 = Vector2.left;
		// Single-link sweep from 1 to 4, then from 7 back to 4, at 0.65 s steps, ending with an
		// empty entry after 1.3 s; link 4 fires twice.
		startPosition = new Vector2(-fast, getFloorHeight(0));
		waypoints = new List<Vector3>
		{
			new Vector3(2.25f, getFloorHeight(0)),
			new Vector3(2.25f, getFloorHeight(3)),
			new Vector3(-partCount, getFloorHeight(3)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();
		item.shootProperties.bombParams = new List<BombLayingParams>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> {1};
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> {  2 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 6 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 5 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);

		// 10
		direction2 = Vector2.left;
		// Path 9's sweep on path 6's route, from floor 3 down to floor 0.
		startPosition = new Vector2(-fast, getFloorHeight(3) + 0.25f);
		waypoints = new List<Vector3>
		{
			new Vector3(2.25f, getFloorHeight(3) + 0.25f),
			new Vector3(2.25f, getFloorHeight(0)),
			new Vector3(-partCount, getFloorHeight(0)),
		};
		item = new PhantomWormPathData(startPosition, waypoints, direction2, speed);
		item.shootPoints.Add(1);
		item.shootType = 2;
		item.shootProperties.active = true;
		item.shootProperties.repositionDireciton = Vector2.left;
		item.shootProperties.repositionOffset = (5f / 80f);

		item.shootProperties.order = new List<WormPartActivationParams>();
		item.shootProperties.delays = new List<float>();

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 1 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 2 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 3 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 7 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 6 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 5 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait * 0.5f);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { 4 };
		item.shootProperties.order.Add(newParams);

		item.shootProperties.delays.Add(wait);
		newParams = new WormPartActivationParams();
		newParams.parts = new List<int> { };
		item.shootProperties.order.Add(newParams);

		this.paths.Add(item);
	}

	/// <summary>
	/// Spawns the links and sets the draw order. With totalParts = 6 + m_bodyLinks, the head sorts
	/// at totalParts + 1 and link i at totalParts - i. For example, with 8 links the head is 15 and
	/// the links run from 14 down to 7, so each segment draws over the one behind it.
	/// </summary>
	public void createWorm()
	{
		int totalParts = 6 + this.m_bodyLinks;
		this.m_parts = new List<PhantomWormPart>();
		// The head is not spawned: it must already be a child of this object, and it becomes
		// m_parts[0].
		this.m_head = base.GetComponentInChildren<PhantomWormHead>();
		this.m_head.initializePart(this);
		this.m_parts.Add(this.m_head);
		this.m_head.sortingOrder = totalParts + 1;
		PhantomWormPart phantomWormPart = null;
		for (int i = 0; i < this.m_bodyLinks; i++)
		{
			string prefabName = string.Empty;
			if (isCCBoss)
			{
				// The last iteration uses the tail prefab; the CC variant uses the BlastWorm
				// prefabs.
				prefabName = i < this.m_bodyLinks - 1 ? "BlastWormBody" : "BlastWormTail";
			}
			else
			{
				prefabName = i < this.m_bodyLinks - 1 ? "Body" : "Tail";

			}
			phantomWormPart = this.m_gameController.currentRoom.Spawn<PhantomWormPart>(global::EntityType.DONT_DESTROY_ON_LOAD, prefabName, false, true);
			phantomWormPart.initializePart(this);
			phantomWormPart.transform.SetParent(base.transform);
			phantomWormPart.sortingOrder = totalParts - i;
			// Temporary placement to the right of the animator at m_offset spacing; setWormPath in
			// initialize moves every part onto the opening path right after.
			Vector2 one = Vector2.right * phantomWormPart.m_offset;
			phantomWormPart.position = (Vector2)m_animator.transform.position + one * (float)(i + 1);
			this.m_parts.Add(phantomWormPart);
		}
	}

	/// <summary>
	/// Picks the next path and applies it. At 5 health or less, with at least two hard paths, it
	/// draws from hardPaths; otherwise it draws from paths starting at index 1, never index 0. It
	/// rerolls until the index differs from lastPath, so the chosen table must offer another index.
	/// Because lastPath is shared, the first pick from one table also avoids the index last drawn
	/// from the other.
	/// </summary>
	public PhantomWormPathData StartRandomPath()
	{
		int randomIndex = this.lastPath;
		PhantomWormPathData pathData;
		if (this.health.currentHealth <= 5 && this.hardPaths.Count > 1)
		{
			while (randomIndex == this.lastPath)
			{
				randomIndex = UnityEngine.Random.Range(0, this.hardPaths.Count);
			}
			this.lastPath = randomIndex;
			 pathData = this.hardPaths[randomIndex];
		}
		else
		{
			while (randomIndex == this.lastPath)
			{
				randomIndex = UnityEngine.Random.Range(1, this.paths.Count);
			}
			this.lastPath = randomIndex;
			pathData = this.paths[randomIndex];
		}
		DebugConsole.LogWarningFormat("PLAYING NEXT PATH = {0}", new object[]
		{
			randomIndex
		});
		this.setWormPath(pathData);
		return pathData;
	}

	/// <summary>
	/// Lays the chain out in a straight line: part i goes to p_position + p_direction * m_offset *
	/// i, using each part's own m_offset. For example, with an m_offset of 0.25, p_position (-3, y)
	/// and direction left, part 4 lands at (-4, y). The direction points from the head toward the
	/// tail.
	/// </summary>
	public void setWormPosition(Vector2 p_position, Vector2 p_direction)
	{
		for (int i = 0; i < this.m_parts.Count; i++)
		{
			PhantomWormPart phantomWormPart = this.m_parts[i];
			Vector2 one = p_direction * phantomWormPart.m_offset;
			phantomWormPart.position = p_position + one * (float)i;
		}
	}

	/// <summary>
	/// Resets every part onto the new path at multiplier 1. For paths that have shoot points and
	/// active shoot properties, it also blinks the listed links; indices past the end of m_parts
	/// and null parts are skipped.
	/// </summary>
	public void setWormPath(PhantomWormPathData p_pathData)
	{
		this.m_currentPath = p_pathData;
		this.setWormPosition(this.m_currentPath.startPosition, this.m_currentPath.direction);
		for (int i = 0; i < this.m_parts.Count; i++)
		{
			PhantomWormPart phantomWormPart = this.m_parts[i];
			phantomWormPart.setPath(this.m_currentPath);
			phantomWormPart.PathSpeedMultiplier = 1f;
		}

		if (this.m_currentPath.shootPoints != null && this.m_currentPath.shootPoints.Count > 0)
		{
			ShootStaggeredProperties p = this.m_currentPath.shootProperties;
			if (p.active)
			{
				if (p.blinkSegments != null && p.blinkSegments.Count > 0)
				{
					List<int> blinkIndexes = p.blinkSegments;
					if (blinkIndexes != null && blinkIndexes.Count > 0)
					{
						for (int j = 0; j < blinkIndexes.Count; j++)
						{
							if (blinkIndexes[j] < m_parts.Count && m_parts[blinkIndexes[j]] != null)
							{
								m_parts[blinkIndexes[j]].blink();
							}
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Handler for the head's waypoint event. At an ordinary waypoint it only plays the movement
	/// sound. At a shoot point it remembers the head's speed multiplier, stops every part, and
	/// starts the attack, which update then advances.
	/// </summary>
	private void OnWayPointChange(int p_index)
	{
		if (!this.m_currentPath.shootPoints.Contains(p_index))
		{
			AudioController.Play("GhostWorm-Movement");
			return;
		}

		if (m_parts != null && m_parts.Count >= 1)
		{
			this.cachedPathSpeedMultiplier = m_parts[0].PathSpeedMultiplier;
		}

		for (int i = 0; i < this.m_parts.Count; i++)
		{
			if (this.m_parts[i] != null)
			{
				this.m_parts[i].PathSpeedMultiplier = 0f;
			}
		}


		ShootStaggeredProperties p = this.m_currentPath.shootProperties;
		this.currentShootProperties = p;
		shooting = true;
		// Snaps the body into a straight line from the head along repositionDireciton at normal
		// spacing; update then eases it out to the wider attack spacing.
		this.setWormPosition(m_head.position, this.currentShootProperties.repositionDireciton);
		this.ShootWithShootingProperties(this.currentShootProperties);
		AudioController.Play("GhostWorm-Movement");
	}

	/// <summary>
	/// Resets the per-attack state. The first activation countdown starts at delays[0], and update
	/// reads delays only at indices below order.Count, so delays needs at least as many entries as
	/// order. With no bombParams the bomb side counts as finished at once. Any spikes listed are
	/// spawned now, on the ceiling, wall or floor, checked in that order.
	/// </summary>
	private void ShootWithShootingProperties(ShootStaggeredProperties shootProperties)
	{
		if (this.wormSpikes == null)
		{
			this.wormSpikes = new List<TiledVine>();
		}

		this.finishedShooting = false;
		this.finishedLayingBombs = false;
		this.currentShootProperties = shootProperties;
		// Every path shown has a positive repositionOffset, so all of them ease the body outward
		// first. With 0 the timers start at once and no straighten-back step follows.
		this.needsOffsetBeforeAttack = this.currentShootProperties.repositionOffset > 0;
		this.needsOffsetAfterAttack = false;
		shootPropertiesActive = true;
		this.currentActiveShootIndex = 0;
		this.currentShootDelay = this.currentShootProperties.delays[this.currentActiveShootIndex];

		this.currentActiveBombIndex = 0;
		if (this.currentShootProperties.bombParams != null && this.currentActiveBombIndex < this.currentShootProperties.bombParams.Count)
		{
			this.layBombDelay = currentShootProperties.bombParams[currentActiveBombIndex].delay;
		}
		else
		{
			finishedLayingBombs = true;
		}

		if (currentShootProperties.spikes != null)
		{
			for (int i = 0; i < currentShootProperties.spikes.Count; i++)
			{
				TiledVine wormSpike = this.m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes", false, true);
				wormSpike.despawnAfterTime = false;
				if (currentShootProperties.spikes[i].spawnOnCieling)
				{
					wormSpike.spawnOnCeiling();
				}

				else if (currentShootProperties.spikes[i].spawnOnWall)
				{
					wormSpike.spawnOnWall(currentShootProperties.spikes[i].wallSide);
				}
				else
				{
					wormSpike.spawnOnFloor(currentShootProperties.spikes[i].floorNumber);
				}

				this.wormSpikes.Add(wormSpike);

			}
		}
	}

	/// <summary>
	/// Runs the attack in phases, each frame continuing where the last one stopped. It spreads the
	/// body, lays bomb groups and fires activation entries on separate countdowns, and waits
	/// shootEndDelay once both lists are done. It then eases the body back, clears
	/// shootPropertiesActive and despawns the spikes. After that, once no part reports shooting,
	/// the whole chain resumes its path at double speed.
	/// </summary>
	public override void update(float p_deltaTime)
	{
		base.update(p_deltaTime);

		if (this.m_parts == null)
		{
			return;
		}

		if (this.m_parts.Count <= 0)
		{
			return;
		}

		// Resume step: runs only after the attack sequence has ended while shooting is still set.
		// Parts still firing a beam keep the worm halted. When none are firing, every part gets
		// multiplier 2, which is also cached so that an unpause restores it.
		if (this.shooting && !shootPropertiesActive)
		{
			this.shooting = false;
			for (int i = 0; i < m_parts.Count; i++)
			{
				if (m_parts[i] != null && m_parts[i].shooting)
				{
					this.shooting = true;
					break;
				}
			}

			if (!shooting)
			{
				this.cachedPathSpeedMultiplier = 2f;
				for (int i = 0; i < m_parts.Count; i++)
				{
					if (m_parts[i] != null)
					{
						m_parts[i].PathSpeedMultiplier = this.cachedPathSpeedMultiplier;
						m_parts[i].shouldUpdateFacePlayer = true;
					}
				}
			}
		}

		if (shootPropertiesActive)
		{
			// Spread phase: each part moves at 2 units per second toward head + dir * (m_offset +
			// repositionOffset) * i. donePositioning accumulates along the chain, so a part snaps
			// exactly onto its target only while it and every earlier part are within 0.1 units.
			// The timers do not run until all parts are in place.
			if (needsOffsetBeforeAttack)
			{
				bool donePositioning = true;
				for (int i = 0; i < m_parts.Count; i++)
				{
					PhantomWormPart part = m_parts[i];
					part.shouldUpdateFacePlayer = false;

					Vector2 offset = currentShootProperties.repositionDireciton * (part.m_offset + currentShootProperties.repositionOffset);
					Vector2 finalPosition = m_head.position + offset * i;
					part.position = Vector2.MoveTowards(part.position, finalPosition, Time.deltaTime * 2f);
					donePositioning = donePositioning && Vector2.Distance(part.position, finalPosition) <= 0.1f;

					if (donePositioning)
					{
						part.position = finalPosition;
					}
				}


				if (donePositioning)
				{
					needsOffsetBeforeAttack = false;
					this.needsOffsetAfterAttack = true;

					// Records the settled positions and lets the parts face the player again
					// before the timed attack begins.
					for (int i = 0; i < m_parts.Count; i++)
					{
						PhantomWormPart part = m_parts[i];
						part.lastPosition = part.position;
						part.shouldUpdateFacePlayer = true;
					}
				}

				return;
			}

			// Bomb groups: when the countdown runs out, every spot in the current group gets a
			// bomb with that group's fuse time, and then the next group's delay starts. After the
			// last group shootEndDelay is zeroed, so if the bombs finish after the shots, the
			// final wait is skipped.
			if (this.currentShootProperties.bombParams != null && this.currentShootProperties.bombParams.Count > this.currentActiveBombIndex)
			{
				this.layBombDelay -= GameTime.delta;

				if (this.layBombDelay <= 0f)
				{
					List<Vector2> bombSpots = this.currentShootProperties.bombParams[this.currentActiveBombIndex].spots;
					for (int i = 0; i < bombSpots.Count; i++)
					{
						Bomb bomb = this.m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "BlastWormBomb", false, true);
						bomb.position = bombSpots[i];
						bomb.m_explosionTime = this.currentShootProperties.bombParams[this.currentActiveBombIndex].explodeTime;
						AudioController.Play("Bunber-Reveal Bomb");
					}

					this.currentActiveBombIndex++;

					if (this.currentActiveBombIndex < this.currentShootProperties.bombParams.Count)
					{
						this.layBombDelay = currentShootProperties.bombParams[currentActiveBombIndex].delay;
					}
					else
					{
						this.shootEndDelay = 0f;
						this.finishedLayingBombs = true;
					}
				}
			}

			// Activations: at most one entry fires per frame. Its parts take the entry's
			// beamShootTime and shoot, and shootEndDelay becomes that time plus 0.72, so only the
			// last entry fired decides the final wait. The return after the last entry defers the
			// end phase to the next frame.
			if (!finishedShooting)
			{
				this.currentShootDelay -= GameTime.delta;

				if (this.currentShootDelay <= 0f)
				{
					WormPartActivationParams paramToActivate = this.currentShootProperties.order[this.currentActiveShootIndex];
					for (int i = 0; i < paramToActivate.parts.Count; i++)
					{
						if (paramToActivate.parts[i] < m_parts.Count && m_parts[paramToActivate.parts[i]] != null)
						{
							m_parts[paramToActivate.parts[i]].beamShootTime = paramToActivate.beamShootTime;
							m_parts[paramToActivate.parts[i]].shoot();
						}
					}

					this.shootEndDelay = paramToActivate.beamShootTime + DEFAULT_SHOOT_TIME;
					this.currentActiveShootIndex++;
					if (this.currentActiveShootIndex >= this.currentShootProperties.order.Count)
					{
						finishedShooting = true;
						return;
					}
					this.currentShootDelay = this.currentShootProperties.delays[this.currentActiveShootIndex];
				}
			}


			// End phase: waits out shootEndDelay, then, if the body was spread, eases each part
			// back to plain m_offset spacing along the same direction; the head at i = 0 targets
			// its own position. On the frame after that finishes, the else branch ends the attack.
			if (this.finishedShooting && this.finishedLayingBombs)
			{
				this.shootEndDelay -= GameTime.delta;
				if (this.shootEndDelay > 0f)
					return;

				if (this.needsOffsetAfterAttack)
				{
					bool donePositioning = true;
					for (int i = 0; i < m_parts.Count; i++)
					{
						PhantomWormPart part = m_parts[i];

						Vector2 offset = currentShootProperties.repositionDireciton * (part.m_offset);
						Vector2 finalPosition = m_head.position + offset * i;
						part.position = Vector2.MoveTowards(part.position, finalPosition, Time.deltaTime * 2f);
						donePositioning = donePositioning && Vector2.Distance(part.position, finalPosition) <= 0.1f;

						if (donePositioning)
						{
							part.position = finalPosition;
						}
					}


					if (donePositioning)
					{
						needsOffsetBeforeAttack = false;
						needsOffsetAfterAttack = false;
					}
				}
				else
				{
					// Clearing this flag lets the resume step at the top of update restart
					// movement on a later frame.
					shootPropertiesActive = false;
					if (this.wormSpikes != null && this.wormSpikes.Count > 0)
					{
						for (int i = 0; i < wormSpikes.Count; i++)
						{
							wormSpikes[i].despawn(true);
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Spawns a poison gloop at x = 2.15625 at the head's height, rotated 90 degrees, and keeps it
	/// in m_poisons so that destroy can explode it. Nothing is spawned when there is no head.
	/// </summary>
	public void layGloopRight()
	{
		if (this.m_head == null)
		{
			return;
		}
		PoisonGloop poisonGloop = this.m_gameController.currentRoom.Spawn<PoisonGloop>(global::EntityType.UNDEFINED, "PoisonGloop2", false, true);
		poisonGloop.initialize();
		poisonGloop.place(Vector2.right);
		poisonGloop.position = new Vector2(2.15625f, this.m_head.position.y);
		poisonGloop.rotation = 90f;
		poisonGloop.scaleY = 1f;
		AudioController.Play("GhostWorm-Puddle");
		if (this.m_poisons == null)
		{
			this.m_poisons = new List<PoisonGloop>();
		}
		this.m_poisons.Add(poisonGloop);
	}

	/// <summary>
	/// Left-hand counterpart of layGloopRight: x = -2.15625 and scaleY -1 mirror the gloop.
	/// </summary>
	public void layGloopLeft()
	{
		if (this.m_head == null)
		{
			return;
		}
		PoisonGloop poisonGloop = this.m_gameController.currentRoom.Spawn<PoisonGloop>(global::EntityType.UNDEFINED, "PoisonGloop2", false, true);
		poisonGloop.initialize();
		poisonGloop.place(Vector2.left);
		poisonGloop.position = new Vector2(-2.15625f, this.m_head.position.y);
		poisonGloop.rotation = 90f;
		poisonGloop.scaleY = -1f;
		AudioController.Play("GhostWorm-Puddle");
		if (this.m_poisons == null)
		{
			this.m_poisons = new List<PoisonGloop>();
		}
		this.m_poisons.Add(poisonGloop);
	}

	/// <summary>
	/// Room floor y plus m_offsetY (0.5). All path points go through this, while bomb and slime
	/// spots use the room's floor y directly.
	/// </summary>
	public float getFloorHeight(int p_floor)
	{
		Room currentRoom = this.m_gameController.currentRoom;
		return currentRoom.getFloorYPos(p_floor) + this.m_offsetY;
	}

	/// <summary>
	/// Saves the head's current multiplier and stops every part. During an attack the saved value
	/// is 0, so unpausing keeps the chain still until the attack's resume step sets 2.
	/// </summary>
	public void OnPause()
	{
		if (m_parts != null && m_parts.Count > 0)
		{
			this.cachedPathSpeedMultiplier = m_parts[0].PathSpeedMultiplier;
			for (int i = 0; i < this.m_parts.Count; i++)
			{
				if (this.m_parts[i] != null)
				{
					this.m_parts[i].PathSpeedMultiplier = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Restores to every non-null part the multiplier that OnPause saved or update last set.
	/// </summary>
	public void OnUnpause()
	{
		if (this.m_parts != null && this.m_parts.Count > 0)
		{
			for (int i = 0; i < this.m_parts.Count; i++)
			{
				if (this.m_parts[i] != null)
				{
					this.m_parts[i].PathSpeedMultiplier = this.cachedPathSpeedMultiplier;
				}
			}
		}
	}

	/// <summary>
	/// Explodes the gloops that are still active before dropping the list, then removes the four
	/// handlers that initialize added, before the base teardown.
	/// </summary>
	public override void destroy()
	{
		if (this.m_poisons != null)
		{
			for (int i = 0; i < this.m_poisons.Count; i++)
			{
				if (this.m_poisons[i] != null && m_poisons[i].isActive())
				{
					this.m_poisons[i].explode();
				}
			}
		}
		if (this.m_poisons != null)
		{
			this.m_poisons.Clear();
			this.m_poisons = null;
		}
		GameHud gameHud = this.m_gameHud;
		gameHud.pauseAction -= this.OnPause;
		GameHud gameHud2 = this.m_gameHud;
		gameHud2.unpauseAction -= this.OnUnpause;
		this.m_player.playerDeath -= this.OnPause;
		this.m_player.playerRevive -= this.OnUnpause;
		base.destroy();
	}

	/// <summary>
	/// Empty override, so the base implementation does not run for this boss.
	/// </summary>
	protected override void createShadow()
	{
	}

	/// <summary>
	/// Keys for m_states. initialize registers INTRO, DAMAGED, PATH_ATTACK and DEATH, and OnDeath
	/// also checks DEATH_CC.
	/// </summary>
	public enum State
	{
		INTRO,
		PATH_ATTACK,
		DAMAGED,
		DEATH,
		DEATH_CC
	}
}

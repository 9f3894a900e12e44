/*
 * Runs the Ghost King boss fight, in which the king hides behind several child images and only one
 * of them is real at a time. initialize prepares every image, starts them all at x 0 on floor 1,
 * makes the first image real, registers the six states and enters INTRO. randomizeGhostImages
 * picks a new real image, and updateFakeGhosts rebuilds the fake list and moves the king's health
 * onto the real image only. The damaged flag is raised by OnDamaged and OnDeath and is reset only
 * in initialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostKing : BossEntity
{
	public enum State
	{
		INTRO,
		SHOW_GHOST_POSITIONS,
		ATTACK_WITH_GHOSTS,
		ATTACK_SPAWN_GHOSTS,
		GHOST_KING_DAMAGED,
		GHOST_KING_DESTROYED
	}

	public const float FLOOR_OFFSET_Y = 0.5f;

	[HideInInspector]
	public List<GhostKingImage> ghostImages;
	[HideInInspector]
	public List<GhostKingImage> fakeGhosts;
	[HideInInspector]
	public GhostKingImage realGhost;
	[HideInInspector]
	public bool damaged;

	public override Vector2 keySpawnPosition
	{
		// Falls back to the boss's own position while no real image is assigned.
		get { return realGhost ? realGhost.position : position; }
	}

	public override void initialize()
	{
		base.initialize();

		healthBarFilledManual = true;
		damaged = false;
		position = Vector2.zero;

		// Passing true also collects inactive children; every image must run initializeImage
		// before updateFakeGhosts, because setReal reads the king reference and own health that
		// initializeImage sets.
		ghostImages = new List<GhostKingImage>(GetComponentsInChildren<GhostKingImage>(true));
		for (int i = 0; i < ghostImages.Count; i++)
		{
			ghostImages[i].initializeImage(this);
		}

		// the fakes come out of the real Ghost King during the intro
		for (int i = 0; i < ghostImages.Count; i++)
		{
			ghostImages[i].position = new Vector2(0f, getFloorHeight(1));
		}
		// Needs at least one child image, since an empty list makes this index throw.
		realGhost = ghostImages[0];
		updateFakeGhosts();

		m_gameHud.m_bossHealthView.setInvincibility(true);

		m_states.Add(State.INTRO, new GhostKingIntroState(this));
		m_states.Add(State.SHOW_GHOST_POSITIONS, new ShowGhostPositionsState(this));
		m_states.Add(State.ATTACK_WITH_GHOSTS, new AttackWithGhostsState(this));
		m_states.Add(State.ATTACK_SPAWN_GHOSTS, new GhostKingAttackSpawnGhostsState(this));
		m_states.Add(State.GHOST_KING_DAMAGED, new GhostKingDamagedState(this));
		m_states.Add(State.GHOST_KING_DESTROYED, new GhostKingDeathState(this));

		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency(GameDataEditor.GDEItemKeys.Bestiary_Ghost, 4),
			new EntityPrefabDependency("BossKey", 1)
		};
	}

	public void randomizeGhostImages()
	{
		// The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can
		// come out, including the image that was already real.
		realGhost = ghostImages[Random.Range(0, ghostImages.Count)];
		updateFakeGhosts();
	}

	private void updateFakeGhosts()
	{
		// FindAll builds a new list on each call; with 4 images, 3 end up as fakes.
		fakeGhosts = ghostImages.FindAll(x => x != realGhost);
		for (int i = 0; i < ghostImages.Count; i++)
		{
			ghostImages[i].setReal(ghostImages[i] == realGhost);
		}
	}

	public float getFloorHeight(int p_floor)
	{
		// Places images half a unit above the room's floor line; for a floor at y 2 the result is
		// 2.5.
		return m_gameController.currentRoom.getFloorYPos(p_floor) + FLOOR_OFFSET_Y;
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);
		AudioController.Play("GhostKing-Damage");
		damaged = true;
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// Once the game has reached the boss-dead state, further death calls are ignored.
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD)
		{
			return;
		}

		base.OnDeath(p_damageInfo, p_entity);
		damaged = true;
	}
}

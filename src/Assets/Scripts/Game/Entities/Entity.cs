/*
 * Base component for game entities that move, get hit and can be pooled. initialize wires up
 * controllers and child parts, resets flags, binds health, hit box and damager, makes a shadow
 * sprite, and registers the entity with the EntityController. update is driven from outside each
 * frame, or from Update when overrideUpdate is on. An enum-keyed dictionary of EntityState objects
 * forms the state machine. destroy marks the entity killed, exits its current state, informs its
 * spawner, and returns the GameObject to its pool group or destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Solvavan9.Scripting.States;

public class Entity : MonoBehaviour
{
	public const float GLOBAL_SHADOW_ALPHA = 0.5f;
	/// <summary>
	/// One pixel in world units at 16 pixels per unit; used for the shadow offset.
	/// </summary>
	public const float PIXEL = 1f / 16f;

	[SerializeField]
	protected SpriteRenderer m_renderer;
	[SerializeField]
	protected SpriteAnimation m_animator;

	/// <summary>
	/// Serialized, so its values come from the prefab; initialize refills it.
	/// </summary>
	[SerializeField]
	protected Health m_health = new Health();

	protected HitBox m_hitBox;
	protected Damager m_damager;

	protected GameController m_gameController;
	protected DataController m_dataController;
	protected StateController m_stateController;
	protected ViewController m_viewController;
	protected EffectsController m_effectsController;
	protected EntityController m_entityController;
	protected AchievementsController m_achievementController;
	protected GameHud m_gameHud;
	protected Player m_player;

	protected Transform m_shadow;
	protected SpriteRenderer m_shadowRenderer;
	/// <summary>
	/// How many pixels the shadow sits below the floor line.
	/// </summary>
	protected int m_shadowPixelOffset;
	/// <summary>
	/// How many sorting orders behind the sprite the shadow draws.
	/// </summary>
	protected int m_shadowSortingOffset = 1;
	/// <summary>
	/// Multiplier on GLOBAL_SHADOW_ALPHA; the default 1 gives the shadow an alpha of 0.5.
	/// </summary>
	protected float m_shadowAlpha = 1f;

	/// <summary>
	/// initialize replaces this with an empty dictionary, so states must be registered after
	/// base.initialize.
	/// </summary>
	protected Dictionary<Enum, EntityState> m_states;
	protected Enum m_currentState;

	protected string m_meta;
	protected bool m_overrideUpdate;
	protected bool m_active;

	[HideInInspector]
	public bool killOnPlayerDeath = true;
	[HideInInspector]
	public bool killed;
	[NonSerialized]
	public Spawner spawner;

	public virtual EntityType EntityType { get { return EntityType.UNDEFINED; } }
	public virtual bool isProjectile { get { return false; } }

	public Vector2 position
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	public bool active
	{
		get { return m_active; }
		set { m_active = value; }
	}

	public bool overrideUpdate
	{
		get { return m_overrideUpdate; }
		set { m_overrideUpdate = value; }
	}

	public SpriteAnimation animator { get { return m_animator; } }
	public SpriteRenderer spriteRenderer { get { return m_renderer; } }
	public Health health { get { return m_health; } }
	public HitBox hitBox { get { return m_hitBox; } }
	public Damager damager { get { return m_damager; } }
	public GameHud gameHud { get { return m_gameHud; } }
	public SpriteRenderer shadow { get { return m_shadowRenderer; } }
	public Enum currentState { get { return m_currentState; } }

	public float scaleX
	{
		get { return transform.localScale.x; }
		set { Vector3 s = transform.localScale; s.x = value; transform.localScale = s; }
	}

	public float scaleY
	{
		get { return transform.localScale.y; }
		set { Vector3 s = transform.localScale; s.y = value; transform.localScale = s; }
	}

	public float rotation
	{
		get { return transform.eulerAngles.z; }
		set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
	}

	public float alpha
	{
		// Without a renderer, alpha reads as fully opaque and writes are ignored.
		get { return m_renderer ? m_renderer.color.a : 1f; }
		set
		{
			if (!m_renderer) return;
			Color c = m_renderer.color;
			c.a = value;
			m_renderer.color = c;
		}
	}

	public float shadowAlpha
	{
		get { return m_shadowAlpha; }
		set
		{
			m_shadowAlpha = value;
			if (m_shadowRenderer)
			{
				Color c = m_shadowRenderer.color;
				// Example: shadowAlpha 0.5 gives the shadow an alpha of 0.25.
				c.a = GLOBAL_SHADOW_ALPHA * value;
				m_shadowRenderer.color = c;
			}
		}
	}

	public int sortingOrder
	{
		get { return m_renderer ? m_renderer.sortingOrder : 0; }
		set
		{
			if (m_renderer) m_renderer.sortingOrder = value;
			// The shadow stays m_shadowSortingOffset orders behind the sprite; sprite order 10
			// puts the shadow at 9.
			if (m_shadowRenderer) m_shadowRenderer.sortingOrder = value - m_shadowSortingOffset;
		}
	}

	public string sortingLayer
	{
		get { return m_renderer ? m_renderer.sortingLayerName : "Default"; }
		set
		{
			if (m_renderer) m_renderer.sortingLayerName = value;
			if (m_shadowRenderer) m_shadowRenderer.sortingLayerName = value;
		}
	}

	protected virtual void OnEnable()
	{
		setupReferences();
	}

	// looked up until found: entities may wake before all controllers are made
	protected void setupReferences()
	{
		// Only missing controllers are fetched, so repeated calls from OnEnable, initialize and
		// Update cost little once all are found.
		if (m_gameController == null || m_dataController == null || m_stateController == null || m_viewController == null
			|| m_effectsController == null || m_entityController == null || m_achievementController == null)
		{
			ApplicationController app = Singleton<ApplicationController>.Instance;
			if (m_gameController == null) m_gameController = app.GetController<GameController>();
			if (m_dataController == null) m_dataController = app.GetController<DataController>();
			if (m_stateController == null) m_stateController = app.GetController<StateController>();
			if (m_viewController == null) m_viewController = app.GetController<ViewController>();
			if (m_effectsController == null) m_effectsController = app.GetController<EffectsController>();
			if (m_entityController == null) m_entityController = app.GetController<EntityController>();
			if (m_achievementController == null) m_achievementController = app.GetController<AchievementsController>();
		}
		if (m_gameHud == null && m_viewController != null)
		{
			// The HUD comes from the view controller, so it can only be found once that controller
			// is set.
			m_gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
		}
	}

	protected void findParts()
	{
		if (m_renderer == null) m_renderer = findPart<SpriteRenderer>();
		if (m_animator == null) m_animator = findPart<SpriteAnimation>();
		if (m_hitBox == null) m_hitBox = findPart<HitBox>();
		if (m_damager == null) m_damager = findPart<Damager>();
	}

	/// <summary>
	/// Returns the first child component, inactive ones included, whose nearest Entity ancestor is
	/// this entity, so parts belonging to nested child entities are skipped.
	/// </summary>
	T findPart<T>() where T : Component
	{
		T[] parts = GetComponentsInChildren<T>(true);
		for (int i = 0; i < parts.Length; i++)
		{
			for (Transform t = parts[i].transform; t != null; t = t.parent)
			{
				Entity owner = t.GetComponent<Entity>();
				if (owner)
				{
					if (owner == this)
					{
						return parts[i];
					}
					// A different entity owns this part first, so stop climbing and try the next
					// part.
					break;
				}
			}
		}
		return null;
	}

	public virtual void initialize()
	{
		// References come first because the player lookup below needs the GameController.
		setupReferences();
		findParts();
		if (m_gameController != null)
		{
			m_player = m_gameController.player;
		}

		m_active = true;
		killed = false;
		m_overrideUpdate = false;
		// A fresh state table each time, so a reused pooled entity starts with no states and no
		// current state.
		m_states = new Dictionary<Enum, EntityState>();
		m_currentState = null;

		if (m_health == null)
		{
			m_health = new Health();
		}
		// a health shared with another entity (a worm's parts share the worm's) stays that entity's
		if (m_health.entity == null || m_health.entity == this)
		{
			m_health.initialize(this);
		}
		if (m_hitBox)
		{
			m_hitBox.initialize(this);
			// Switched back on every time, because death and fadeOut switch them off and the
			// object may come back from the pool.
			m_hitBox.active = true;
		}
		if (m_damager)
		{
			m_damager.initialize(this);
			m_damager.active = true;
		}

		// The shadow is made once and kept as a child; later initializations only show it again
		// and reset its alpha.
		if (m_shadow == null)
		{
			createShadow();
		}
		if (m_shadow)
		{
			m_shadow.gameObject.SetActive(true);
			shadowAlpha = 1f;
		}

		if (m_entityController != null)
		{
			// Registering last means the controller only ever sees a fully set-up entity.
			m_entityController.addEntity(this);
		}
	}

	public virtual void update(float p_deltaTime)
	{
		// The player may not exist yet at initialize, so it is looked up here until found.
		if (m_player == null && m_gameController != null)
		{
			m_player = m_gameController.player;
		}
		// Only the current state updates; a current key with no registered state object is
		// skipped.
		if (m_states != null && m_currentState != null)
		{
			EntityState state;
			if (m_states.TryGetValue(m_currentState, out state))
			{
				state.update(p_deltaTime);
			}
		}
		updateShadow(p_deltaTime);
	}

	// overrideUpdate: keeps moving in states that don't update the entities (cutscenes, intros)
	protected virtual void Update()
	{
		if (m_stateController == null)
		{
			setupReferences();
		}
		if (!m_overrideUpdate || !m_active || killed || m_stateController == null)
		{
			return;
		}
		CnCState state = m_stateController.getState() as CnCState;
		// A null state, or one that is not a CnCState, also counts as not updating entities.
		if (state == null || !state.updateEntities)
		{
			update(GameTime.delta);
		}
	}

	public virtual void destroy()
	{
		// Later calls return here, so a death-animation callback and a fade can both call destroy.
		if (killed)
		{
			return;
		}
		killed = true;
		m_active = false;

		if (m_states != null && m_currentState != null && m_states.ContainsKey(m_currentState))
		{
			// The current state's exit runs before the entity goes back to the pool.
			m_states[m_currentState].exit();
		}
		m_currentState = null;

		// the EntityController drops killed entities from its list on its next frame
		if (spawner != null)
		{
			spawner.OnEntityDestroyed(this);
			spawner = null;
		}

		// Pools are looked up by the GameObject's name.
		string group = gameObject.name;
		PoolGroup pool = PoolController.poolGroupMap != null && PoolController.poolGroupMap.ContainsKey(EntityType) ? PoolController.poolGroupMap[EntityType] : null;
		// If the type's pool group has no pool under this name, every group is searched for one
		// whose spawned list holds this exact object.
		if (pool == null || !pool.pools.ContainsKey(group))
		{
			pool = null;
			if (PoolController.poolGroups != null)
			{
				for (int i = 0; i < PoolController.poolGroups.Count && pool == null; i++)
				{
					if (PoolController.poolGroups[i].pools.ContainsKey(group) && PoolController.poolGroups[i].pools[group].spawned.Contains(gameObject))
					{
						pool = PoolController.poolGroups[i];
					}
				}
			}
		}
		if (pool != null)
		{
			pool.Despawn(gameObject);
		}
		else
		{
			// An object that belongs to no pool is destroyed outright.
			Destroy(gameObject);
		}
	}

	public virtual List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>();
	}

	#region States

	public void changeState(Enum p_state)
	{
		EntityState state;
		// exit on the old state runs before m_currentState changes and enter on the new one runs
		// after, so an enter may itself call changeState, as GhostGift states do when there is no
		// animator.
		if (m_states != null && m_currentState != null && m_states.TryGetValue(m_currentState, out state))
		{
			state.exit();
		}
		// A state with no registered object is still recorded, so isState still reports it.
		m_currentState = p_state;
		if (m_states != null && p_state != null && m_states.TryGetValue(p_state, out state))
		{
			state.enter();
		}
	}

	public bool isState(Enum p_state)
	{
		// Equals compares the boxed enum values, so only the same member of the same enum type
		// matches.
		return m_currentState != null && m_currentState.Equals(p_state);
	}

	#endregion

	#region Damage

	public virtual bool CanBeDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		// By default only active entities take damage; Health.damage and HitBox.hit both ask this.
		return m_active;
	}

	public virtual void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
	}

	public virtual void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// The base death just destroys; EnemyEntity overrides it with a death animation.
		destroy();
	}

	public virtual void OnDidDamage(HitBox p_hitBox)
	{
	}

	public virtual void OnPlayerDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
	}

	public virtual void revive()
	{
		m_active = true;
		if (m_health)
		{
			m_health.currentHealth = m_health.maxHealth;
		}
	}

	public virtual void setInvincible(bool p_invincible)
	{
		if (m_health)
		{
			m_health.invincible = p_invincible;
		}
	}

	public virtual void setDamager(bool p_active)
	{
		if (m_damager)
		{
			m_damager.active = p_active;
		}
	}

	#endregion

	public int getFloor()
	{
		// With no current room, every entity counts as being on floor 0.
		if (m_gameController == null || m_gameController.currentRoom == null)
		{
			return 0;
		}
		return m_gameController.currentRoom.getCurrentFloor(position.y);
	}

	#region Shadow

	protected virtual void createShadow()
	{
		if (!m_renderer)
		{
			return;
		}
		// A child object that reuses the sprite, drawn behind it and tinted, with alpha
		// GLOBAL_SHADOW_ALPHA times m_shadowAlpha.
		GameObject shadow = new GameObject(name + "Shadow");
		m_shadow = shadow.transform;
		m_shadow.SetParent(transform, false);
		m_shadowRenderer = shadow.AddComponent<SpriteRenderer>();
		m_shadowRenderer.sprite = m_renderer.sprite;
		m_shadowRenderer.sortingLayerName = m_renderer.sortingLayerName;
		m_shadowRenderer.sortingOrder = m_renderer.sortingOrder - m_shadowSortingOffset;
		m_shadowRenderer.color = new Color(0.0156f, 0f, 0.1176f, GLOBAL_SHADOW_ALPHA * m_shadowAlpha);
		updateShadow(0f);
	}

	public virtual void updateShadow(float p_deltaTime)
	{
		if (!m_shadow || !m_renderer || m_gameController == null || m_gameController.currentRoom == null)
		{
			return;
		}
		float floorY = m_gameController.currentRoom.getFloorYPos(getFloor());
		// Pinned to the floor line under the sprite's x rather than the entity's y, so the shadow
		// stays on the ground while the entity is in the air; an offset of 2 puts it 0.125 below
		// the floor.
		m_shadow.position = new Vector3(m_renderer.transform.position.x, floorY - m_shadowPixelOffset * PIXEL, transform.position.z);
		// The sprite is copied every frame so the shadow follows the animation.
		m_shadowRenderer.sprite = m_renderer.sprite;
		m_shadowRenderer.sortingLayerName = m_renderer.sortingLayerName;
		m_shadowRenderer.sortingOrder = m_renderer.sortingOrder - m_shadowSortingOffset;
	}

	#endregion

	#region Drawing

	public virtual void setActive(bool p_active)
	{
		if (m_renderer)
		{
			// Only visibility changes; m_active, the hit box and the damager are left as they are.
			m_renderer.enabled = p_active;
		}
		if (m_shadow)
		{
			m_shadow.gameObject.SetActive(p_active);
		}
	}

	public virtual void setSortingOrder(int p_order)
	{
		sortingOrder = p_order;
	}

	public virtual void setSortingLayer(string p_name)
	{
		sortingLayer = p_name;
	}

	public virtual void fadeOut(float duration, bool destroy = true)
	{
		// Switched off at once, so the fading entity neither deals nor takes damage.
		m_active = false;
		if (m_damager) m_damager.active = false;
		if (m_hitBox) m_hitBox.active = false;
		// Coroutines cannot start on an inactive GameObject, so in that case, or with no renderer
		// or a zero duration, it ends at once.
		if (!m_renderer || duration <= 0f || !gameObject.activeInHierarchy)
		{
			if (destroy) this.destroy();
			return;
		}
		StartCoroutine(fadeOutRoutine(duration, destroy));
	}

	System.Collections.IEnumerator fadeOutRoutine(float p_duration, bool p_destroy)
	{
		float start = alpha;
		float startShadow = shadowAlpha;
		float t = 0f;
		while (t < p_duration)
		{
			t += GameTime.delta;
			// Example: duration 2 and t 0.5 give k 0.75, so alpha falls to three quarters of its
			// starting value.
			float k = Mathf.Clamp01(1f - t / p_duration);
			alpha = start * k;
			shadowAlpha = startShadow * k;
			yield return null;
		}
		if (p_destroy)
		{
			destroy();
		}
	}

	#endregion

	// from Spawner.m_meta
	public virtual void applyMeta(string p_meta)
	{
		m_meta = p_meta;
	}

	void OnTriggerEnter2D(Collider2D p_other)
	{
		// Forwards Unity's trigger message to a virtual method that subclasses override.
		triggerEnter(p_other);
	}

	public virtual void triggerEnter(Collider2D p_other)
	{
	}
}

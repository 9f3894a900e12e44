/*
 * Runs a knight enemy through a table of four states, starting in FIND_PLAYER, and keeps every
 * live knight in a shared static list that the first initialize creates and the last destroy
 * drops. HUD pause and unpause events are passed on to the animator and the current state, so
 * initialize and destroy must stay paired to keep those subscriptions balanced. On death it can
 * leave behind a projectile, another entity or a bomb, depending on flags, before the base death
 * handling runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Knight : SmartEnemyEntity {
    public enum State {
        FIND_PLAYER,
        ATTACK,
        BOUNCE,
        DEATH
    }

    [HideInInspector]
    public bool fadeOutFirst = false;
    [HideInInspector]
    public float waitForFirstFadeDuration = 0f;
    public int attackTimesBeforeBounce;
    [Space]
    public bool spawnsHazards;
    public bool spawnHazardsOnWalls;
    public float floorHazardSpawnDist;
    public float floorHazardAliveTime;
    public TileEffect tileHazard;
    [Space]
    public bool spawnBombs;
    public string bombPrefab;
    [Space]
    public bool spawnsProjectileOnDeath;
    public float projectileSpeed;
    public Vector2 projectileShootDirection;
    public Projectile projectilePrefab;
    [Space]
    public bool spawnsEntityOnDeath;
    public string entityId;

    public FlashWhiteEffect m_flashEffect;

    public static List<Knight> knights;

    public override void initialize() {
        base.initialize();
        m_gameHud.pauseAction += OnPaused;
        m_gameHud.unpauseAction += OnUnPaused;
        m_states.Add(State.FIND_PLAYER, new KnightFindPlayerState(this));
        m_states.Add(State.ATTACK, new KnightAttackState(this));
        m_states.Add(State.BOUNCE, new KnightBounceBackState(this));
        m_states.Add(State.DEATH, new KnightDeathState(this));

        // With fadeOutFirst set, the knight starts fully opaque; otherwise it starts at zero
        // alpha.
        m_renderer.color = fadeOutFirst ? Color.white : new Color (1f, 1f, 1f, 0f);

        if (knights == null)
            knights = new List<Knight> ();
        knights.Add (this);

        changeState (State.FIND_PLAYER);
    }

    /// <summary>
    /// Only the first configured resource is reported, checked in the order tile hazard, bomb,
    /// projectile, entity. For example, a knight with both a bomb and a projectile reports just the
    /// bomb, with count 1. Returns null when none is set.
    /// </summary>
    public override List<EntityPrefabDependency> GetPrefabDependencies() {
        if (tileHazard)
            return new List<EntityPrefabDependency>() { new EntityPrefabDependency(tileHazard.name, 5) };
        if (!string.IsNullOrEmpty(bombPrefab))
            return new List<EntityPrefabDependency>() { new EntityPrefabDependency(bombPrefab, 1) };
        if (projectilePrefab)
            return new List<EntityPrefabDependency>() { new EntityPrefabDependency(projectilePrefab.name, 4) };
        if (!string.IsNullOrEmpty(entityId))
            return new List<EntityPrefabDependency>() { new EntityPrefabDependency(entityId, 1) };
        return null;
    }

    protected override void createShadow() {
    }

    public override void destroy() {
        if (knights != null) {
            knights.Remove (this);
            // Setting the empty list to null lets the next initialize create a fresh one.
            if (knights.Count == 0)
                knights = null;
        }
        m_gameHud.pauseAction -= OnPaused;
        m_gameHud.unpauseAction -= OnUnPaused;
        base.destroy();
    }

    public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
        changeState(State.DEATH);

        // Each death spawn runs only when p_entity is non-null. Each one is placed half a unit
        // above the knight and drawn one sorting layer above it.
        if (spawnsProjectileOnDeath && p_entity) {
            Projectile p = m_gameController.currentRoom.Spawn<Projectile>(EntityType.PROJECTILE, projectilePrefab.name);
            p.position = position + Vector2.up * 0.5f;
            p.sortingOrder = sortingOrder +1;
            p.shootDefault(projectileSpeed, projectileShootDirection, false, false);
        }

        if (spawnsEntityOnDeath && p_entity) {
            Entity e = m_gameController.currentRoom.Spawn<Entity>(EntityType.UNDEFINED, entityId);
            e.position = position + Vector2.up * 0.5f;
            e.sortingOrder = sortingOrder +1;
        }

        if (spawnBombs && p_entity)
            spawnBomb();

        base.OnDeath(p_damageInfo, p_entity);
    }

    private void spawnBomb() {
        Bomb b = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, bombPrefab);
        // The bomb keeps the knight's x but is dropped to the floor line of the knight's current
        // floor.
        b.position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
    }

    private void OnPaused() {
        if (m_animator)
            m_animator.paused = true;
        // The pause is passed on only when a state is registered for currentState.
        if (m_states != null && m_states.ContainsKey(currentState))
            m_states[currentState].OnPause();
    }

    private void OnUnPaused() {
        if (m_animator)
            m_animator.paused = false;
        if (m_states != null && m_states.ContainsKey(currentState))
            m_states[currentState].OnUnPause();
    }
}

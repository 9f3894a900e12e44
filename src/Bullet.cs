/*
 * A configurable projectile that flies in a straight line, explodes on a timer, on leaving the
 * play area, on hitting something on its collision layer or on dealing damage, and can leave tile
 * effects, flames, flame pillars, child bullets or spawned entities behind. initialize resets
 * per-shot state and sizes the forward probe from the damager's collider. update moves the bullet
 * and probes ahead each frame. explode and OnDidDamage trigger the side effects, and destroy adds
 * a final tile effect when no other rule placed one. Listeners attached through AddSpawnListener
 * and AddDamageListener are told about spawned entities and dealt damage.
 */
using UnityEngine;

public class Bullet : Projectile {

    public bool m_spawns;
    public bool m_playsSpawnAudio;

    public string m_spawnAudioKey;

    [Space]
    public bool m_usesCustomAnimation;

    [Space]
    public LayerMask m_collisionLayer;
    /// <summary>
    /// Number of colliders the bullet passes through before a hit makes it explode; colliders on
    /// layer 0 always stop it.
    /// </summary>
    public int passCollisionCount;
    public float m_explodeAfterTime;

    [Space]
    public bool m_pierce;
    public bool playPieceAnimation;

    [Space]
    public bool m_hasAreaDamage;
    public GameObject m_areaDamageCollider;

    [Space]
    public bool screenShake;
    public float screenShakeAmount;

    [Space]
    public bool m_spawnTileEffectOnExplosion;
    public bool m_spawnTileEffectIfHitWall;
    public bool m_dontSpawnTileEffect;
    public TileEffect m_tileEffect;

    [Space]
    public bool m_spawnsBulletOnDamage;
    public float m_percentChanceToSpawnBullet;
    public float m_bulletSpeed;
    public Vector2 m_bulletDirection;
    public Bullet m_bullet;

    [Space]
    public bool m_spawnsFlameOnDamage;
    public bool m_spawnsFlamesWhileMoving;
    public bool flameSpawnsAtExactBulletPosition;
    public float m_distanceTraveledToSpawn;
    public float m_flameSpeed;
    public FlambeauFlame m_flame;

    [Space]
    public bool spawnsFlamePillarAfterExplode;
    public float activateFirePillarAfterTime;
    public FlamePillar flamePillarPrefab;

    [Space]
    public bool spawnsEntityOnDamage;
    public string spawnEntityId;
    [Range(0, 1)]
    public float entitySpawnChance;
    public int maxSpawnedEntities;

    [Space]
    public bool shadowsEnabled = true;

    /// <summary>
    /// Single listener slots: each Add call replaces the previous listener rather than adding to a
    /// list.
    /// </summary>
    private ISpawnedEntityListner spawnedEntityListener;
    private IDamageListner damageEntityListener;
    private float m_explosionTimer;
    private int m_collisionCount;
    private Vector2 m_lastPointSpawned;
    /// <summary>
    /// Distance from the centre to the front edge, used to start the forward raycast ahead of the
    /// bullet.
    /// </summary>
    private float size;
    [Space]
    public bool m_explodes = true;

    public event System.Action explodeAction = () => { };

    /// <summary>
    /// Compared against a roll of 0..99, so 100 always succeeds and 30 succeeds on 31 of the 100
    /// values.
    /// </summary>
    public float m_percentChanceToSpawnTileEffect = 100;

    public override void initialize() {
        base.initialize();

        m_collisionCount = 0;

        if (m_playsSpawnAudio) {
            AudioController.Play(m_spawnAudioKey);
        }

        if (!m_usesCustomAnimation) {
            if (m_spawns) {
                m_animator.Play("spawn", OnSpawn);
            }
            else {
                m_animator.Play("idle");
            }
        }

        // Restarted on every shot so explode-after-time counts from this activation.
        m_explosionTimer = 0f;
        if (m_spawnsFlamesWhileMoving) {
            // Distance for flame spawning is measured from here, so the first flame appears after
            // the full distance.
            m_lastPointSpawned = position;
        }

        if (m_hasAreaDamage && m_areaDamageCollider) {
            m_areaDamageCollider.GetComponent<Damager>().initialize(this);
            // Kept off until explode turns it on.
            m_areaDamageCollider.SetActive(false);
        }

        if (m_damager) {
            if (m_damager.isBox) {
                // Half the box width, or half the circle radius; for example a box 0.2 wide gives
                // 0.1.
                size = m_damager.boxCollider.size.x * 0.5f;
            }
            else {
                size = m_damager.circleCollider.radius * 0.5f;
            }
        }
    }

    /// <summary>
    /// Lists each assigned prefab by name with a count of one, and the entity id only when it is
    /// non-empty.
    /// </summary>
    public override System.Collections.Generic.List<EntityPrefabDependency> GetPrefabDependencies() {
        System.Collections.Generic.List<EntityPrefabDependency> prefabDependencies = new System.Collections.Generic.List<EntityPrefabDependency>();
        if (m_tileEffect) {
            prefabDependencies.Add(new EntityPrefabDependency(m_tileEffect.name, 1));
        }
        if (m_bullet) {
            prefabDependencies.Add(new EntityPrefabDependency(m_bullet.name, 1));
        }
        if (m_flame) {
            prefabDependencies.Add(new EntityPrefabDependency(m_flame.name, 1));
        }
        if (flamePillarPrefab) {
            prefabDependencies.Add(new EntityPrefabDependency(flamePillarPrefab.name, 1));
        }
        if (!string.IsNullOrEmpty(spawnEntityId)) {
            prefabDependencies.Add(new EntityPrefabDependency(spawnEntityId, 1));
        }

        return prefabDependencies;
    }

    public void AddSpawnListener(ISpawnedEntityListner spawnListener) {
        spawnedEntityListener = spawnListener;
    }

    public void AddDamageListener(IDamageListner damageListener) {
        damageEntityListener = damageListener;
    }

    private void OnSpawn() {
        m_animator.Play("idle");
    }

    public override void update(float p_deltaTime) {

        if (active) {

            if (m_explodeAfterTime > 0f) {
                m_explosionTimer += p_deltaTime;
                // Resets the timer before exploding; the return skips movement for this frame.
                if (m_explosionTimer >= m_explodeAfterTime) {
                    m_explosionTimer = 0f;
                    explode();
                    return;
                }
            }

            // Leaving the rectangle x in [-3, 3], y in [-10, 10] explodes the bullet at once.
            if (position.y > 10f || position.y < -10f || position.x > 3f || position.x < -3f) {
                explode();
                return;
            }


            // The ray starts at the bullet's front edge and is exactly as long as this frame's
            // step, so anything the bullet would reach this frame is found before it moves.
            RaycastHit2D hit = Physics2D.Raycast(position + (m_defaultDirection * size), m_defaultDirection, m_defaultSpeed * p_deltaTime, m_collisionLayer);
            // Ignores the bullet's own transform and hits at zero distance.
            if (hit.transform != null && hit.transform != this.transform && hit.distance > 0f) {
                // Skip the collider if we want it be able to pass through some stuff
                if (passCollisionCount <= m_collisionCount || hit.collider.gameObject.layer == 0) {

                    // Wall fire only happens when travelling exactly left or right and the hit
                    // object carries a WallEntity.
                    if (m_tileEffect && m_spawnTileEffectIfHitWall) {

                        if (m_defaultDirection.Equals(Vector2.right) || m_defaultDirection.Equals(Vector2.left)) {
                            // we want to have a chance to spawn fire when hitting walls
                            int roll = Random.Range(0, 100);
                            WallEntity wallEntity = hit.transform.GetComponent<WallEntity>();
                            if (roll <= m_percentChanceToSpawnTileEffect && wallEntity != null) {
                                placeTileEffect();
                            }
                        }
                    }

                    // A flame pillar appears only for a bullet falling straight down that hits a
                    // collider tagged Floor, placed at the hit point.
                    if (m_defaultDirection.Equals(Vector2.down)
                        && spawnsFlamePillarAfterExplode
                        && flamePillarPrefab) {

                        bool isFloorTag = hit.collider.tag.Equals("Floor");
                        if (isFloorTag) {
                            FlamePillar flame = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, flamePillarPrefab.name, true, true);
                            flame.position = new Vector2(hit.point.x, hit.point.y);
                            flame.m_deathAfterDespawn = true;
                            flame.activate();
                        }
                    }
                    explode();
                }
                else {
                    // The pass-through counter grows by one per pass, so with passCollisionCount 2
                    // the first two hits are crossed and the third explodes the bullet.
                    m_collisionCount++;
                    transform.Translate(m_defaultSpeed * m_defaultDirection * p_deltaTime);
                }
            }
            else {
                transform.Translate(m_defaultSpeed * m_defaultDirection * p_deltaTime);
            }

            // Spawns a flame each time the bullet has moved at least m_distanceTraveledToSpawn
            // from the last spawn point.
            if (m_spawnsFlamesWhileMoving && m_flame && Vector2.Distance(m_lastPointSpawned, position) >= m_distanceTraveledToSpawn) {
                m_lastPointSpawned = position;
                spawnFlame();
            }
        }
    }

    /// <summary>
    /// Stops and disarms the bullet before any side effect, so it deals no further damage while its
    /// explode animation plays.
    /// </summary>
    public virtual void explode() {
        m_defaultSpeed = 0f;
        active = false;
        m_damager.active = false;

        if (screenShake) {
            m_effectsController.ScreenShake(screenShakeAmount);
        }

        if (m_hasAreaDamage && m_areaDamageCollider) {
            m_areaDamageCollider.SetActive(true);
        }

        if (m_tileEffect && m_spawnTileEffectOnExplosion) {
            placeTileEffect();
        }

        // Subscribers run before the bullet is destroyed, while its position is still valid.
        if (explodeAction != null) {
            explodeAction();
        }

        if (m_explodes) {
            // With m_explodes off the bullet is destroyed at once without the animation.
            m_animator.Play("explode", destroy);
        }
        else {
            destroy();
        }
    }

    protected virtual void placeTileEffect() {
        TileEffect tileEffect = m_gameController.currentRoom.Spawn<TileEffect>(EntityType.UNDEFINED, m_tileEffect.name, true, true);
        // Pulled back 0.03125 along the travel direction so the effect sits just in front of the
        // surface that was hit.
        tileEffect.position = position - (m_defaultDirection * 0.03125f);
        tileEffect.place(m_defaultDirection);
    }

    /// <summary>
    /// Uses the same percentage field as bullet spawning.
    /// </summary>
    protected virtual void spawnFlameWithRandomChance() {
        int roll = Random.Range(0, 100);
        if (roll <= m_percentChanceToSpawnBullet) {
            spawnFlame();
        }
    }

    protected virtual void spawnBulletWithRandomChance(Vector2 p_position) {
        int roll = Random.Range(0, 100);
        if (roll <= m_percentChanceToSpawnBullet) {
            spawnBullet(p_position);
        }
    }

    protected virtual void spawnBullet(Vector2 p_position) {
        Bullet bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_bullet.name, true, true);
        bullet.position = p_position;
        // The child bullet flies with its own configured speed and direction, not this bullet's.
        bullet.shootDefault(m_bulletSpeed, m_bulletDirection, false, false);
    }

    protected virtual void spawnFlame() {
        FlambeauFlame flambeauFlame = m_gameController.currentRoom.Spawn<FlambeauFlame>(EntityType.PROJECTILE, m_flame.name, true, true);
        if (flameSpawnsAtExactBulletPosition) {
            flambeauFlame.position = m_renderer.transform.position;
        }
        else {
            // Default spot is half a unit behind the bullet horizontally and half a unit above it.
            flambeauFlame.position = new Vector2(position.x - (m_defaultDirection.x * 0.5f), position.y + 0.5f);
        }

        // Passing the negated horizontal direction makes the flame first sway opposite to the
        // bullet's travel: a bullet moving right gives -1, so the flame drifts left first.
        flambeauFlame.shoot(m_flameSpeed, Vector2.down, -m_defaultDirection.x);
    }

    public void SpawnEntityWithChance() {
        // Random.value lies in [0, 1], so a chance of 1 always spawns and 0 almost never does.
        if (Random.value <= entitySpawnChance) {
            Entity spawnedEntity = m_gameController.currentRoom.Spawn<Entity>(EntityType.UNDEFINED, spawnEntityId, spawnedEntityListener == null, true);
            // X is clamped to [-2, 2] and Y is snapped to the floor the bullet is on.
            spawnedEntity.position = new Vector2(Mathf.Clamp(position.x, -2f, 2f), m_gameController.currentRoom.getFloorYPos(getFloor()));
            if (spawnedEntityListener != null) {
                spawnedEntityListener.OnOtherEntitySpawnedEntity(this, spawnedEntity);
            }
        }
    }

    public override void OnDidDamage(HitBox p_hitBox) {
        base.OnDidDamage(p_hitBox);

        if (m_spawnsFlameOnDamage && m_flame) {
            spawnFlameWithRandomChance();
        }

        // Bosses never trigger entity spawning.
        if (spawnsEntityOnDamage && p_hitBox.entity != null && !(p_hitBox.entity is BossEntity)) {
            SpawnEntityWithChance();
        }

        if (m_spawnsBulletOnDamage && m_bullet && p_hitBox.entity) {
            spawnBulletWithRandomChance(p_hitBox.entity.position);
        }

        // A non-piercing bullet explodes on its first damage; a piercing one keeps flying and may
        // only play its pierce animation before returning to idle.
        if (m_explodes && !m_pierce) {
            explode();
        }
        else if (m_pierce && playPieceAnimation) {
            m_animator.Play("pierce", () => { m_animator.Play("idle"); });
        }

        // The listener is called last, after any explode has already begun.
        if (damageEntityListener != null) {
            damageEntityListener.OnOtherEntityDidDamage(this, p_hitBox);
        }
    }

    protected override void createShadow() {
        if (shadowsEnabled) {
            base.createShadow();
        }
    }

    protected override void Update() {
        base.Update();

        // Runs this bullet's own movement from Unity's frame loop only while the game state is
        // GAME_TREASURE_THINK.
        if (m_stateController.currentState == StateDefinition.GAME_TREASURE_THINK) {
            update(Time.deltaTime);
        }
    }

    public override void destroy() {
        // Places the tile effect here only when neither explosion nor wall rules place it and it
        // is not suppressed, so one shot never places it twice through these paths.
        if (m_tileEffect && !m_spawnTileEffectOnExplosion && !m_spawnTileEffectIfHitWall && !m_dontSpawnTileEffect) {
            placeTileEffect();
        }
        base.destroy();
    }

}

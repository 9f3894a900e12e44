/*
 * Attaches a sword to the player that slashes in the swiped direction, moving a damager box,
 * tile-effect spawners and a velocity pusher into place for each direction and releasing a
 * travelling slash projectile partway through the sword animation. applyFlashlight parents the
 * sword to the player sprite and reads upgrade values for each variant. update turns swipes into
 * slash calls. The per-frame Update, or updateFlashlightTv in the preview, then steps the slash by
 * animation frame: it goes behind the player at frame 1, fires the projectile at frame 2, turns
 * the damager off at frame 4 and calls slashEnd on the last frame. Listener callbacks cap summoned
 * skeletons in a queue, count near-kills to drop pumpkin bombs and count pushes to arm a vine
 * slash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BusterBlade9001 : FlashlightEntity, IDamageListner, ISpawnedEntityListner, IDeathListener
{
    /// <summary>
    /// Speeds passed to shootDefault for the slash projectile; spawnSlashEffect picks the up, side
    /// or down value from the current slash animation name.
    /// </summary>
    public const float SLASH_UP_SPEED = 1.75f;
    public const float SLASH_SIDE_SPEED = 2.5f;
    public const float SLASH_DOWN_SPEED = 3f;
    public const float FRONT_OFFSET_X = 0.375f;
    public const float FRONT_OFFSET_Y = 0.03125f;
    public const float VERTICAL_OFFSET_Y = 0.625f;
    public const float VERTICAL_OFFSET_X = 0.1f;
    /// <summary>
    /// Seconds between automatic right slashes in the preview loop.
    /// </summary>
    private const float PREVIEW_DELAY = 2f;

    public Bullet m_slashEffectPrefab;

    public Transform m_horizRightSlashSpawnPoint;
    public Transform m_upwardRightSlashSpawnPoint;
    public Transform m_downwardRightSlashSpawnPoint;

    public TileEffectSpawner m_tileEffectSpawner;

    public TriggerVelocityPusher triggerVelocityPusher;
    public TileEffectSpawner tiledVineSpawner;
    public SpriteRenderer activeOverlay;
    public Color activeColor;

    /// <summary>
    /// Indexed by the player's current run frame, so it needs at least as many sprites as the
    /// player's run animation has frames.
    /// </summary>
    public Sprite[] runSprites;

    private float m_previewTimer;
    private bool m_slashing;

    /// <summary>
    /// Values stored by slash and read later by spawnSlashEffect, because the projectile spawns a
    /// few frames after the swipe: spawn point, direction, facing sign and projectile animation
    /// name.
    /// </summary>
    private Transform m_currentSlashSpawnPoint;
    private Vector2 m_currentSlashDirection;
    private float m_currentScaleX;
    private string m_currentSlashAnimation;
    /// <summary>
    /// Percent chances copied onto each slash projectile; they stay 0 unless the Scorch or Blight
    /// variant sets them.
    /// </summary>
    private int m_projectileSpawnChance;
    private int m_wallSpawnChance;

    /// <summary>
    /// Swipe code from player input, mapped in update as 5 right, 4 left, 2 up and 3 down.
    /// </summary>
    private int m_lastSwipeDir;

    public bool slashing { get { return m_slashing; } }

    private int maxSpawnedEntities;
    /// <summary>
    /// First-in-first-out queue of entities raised by NecroScythe slashes, capped at
    /// maxSpawnedEntities and created on first use.
    /// </summary>
    private Queue<Entity> spawnedEntities;
    /// <summary>
    /// Live pumpkin bombs, added in SpawnBomb and removed in OnEntityDeath; maxBombs caps how many
    /// can exist.
    /// </summary>
    private List<Entity> spawnedBombs;
    /// <summary>
    /// Makes the projectile spawn once per slash even though frame 2 lasts several updates; slash
    /// resets it.
    /// </summary>
    private bool spawnedSlashEffect;
    private int enemiesDestroyedForBombCount;
    private int enemiesNeededToSpawnBomb;
    private int maxBombs;
    /// <summary>
    /// Counts pushes reported through OnPushedTrigger; every third push arms the vine slash.
    /// </summary>
    private int slashedBombsCount;
    private bool vineSlashActive;
    public override string fallAnimation { get { return "fall-with-sword"; } }
    /// <summary>
    /// The pusher uses the current slash direction, so pushed objects move the way the sword
    /// swings.
    /// </summary>
    public override Vector2 PushDir { get { return m_currentSlashDirection; } }

    /// <summary>
    /// Requests the slash projectile with 20 and the pumpkin bomb with 6, then appends whatever
    /// each assigned spawner reports, so a spawner adds entries only when it is set.
    /// </summary>
    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        List<EntityPrefabDependency> l_list = new List<EntityPrefabDependency>()
        {
            new EntityPrefabDependency(m_slashEffectPrefab.name, 20),
            new EntityPrefabDependency("MolliPumpkinBomb", 6)
        };
        if (m_tileEffectSpawner)
        {
            l_list.AddRange(m_tileEffectSpawner.GetPrefabDependencies());
        }
        if (tiledVineSpawner)
        {
            l_list.AddRange(tiledVineSpawner.GetPrefabDependencies());
        }

        return l_list;
    }

    /// <summary>
    /// Switches the whole set of hit components together. The vine spawner joins only while
    /// vineSlashActive is set, so an unarmed vine spawner stays off even during a slash.
    /// </summary>
    public void setDamagerActive(bool p_active)
    {
        TomUtils.SetActive(m_damager, p_active);

        if (m_tileEffectSpawner)
        {
            m_tileEffectSpawner.canSpawnEffect = p_active;
            TomUtils.SetActive(m_tileEffectSpawner, p_active);
        }

        if (triggerVelocityPusher)
        {
            TomUtils.SetActive(triggerVelocityPusher, p_active);
        }

        if (vineSlashActive && tiledVineSpawner)
        {
            tiledVineSpawner.canSpawnEffect = p_active;
            TomUtils.SetActive(tiledVineSpawner, p_active);
        }
    }

    /// <summary>
    /// Moves every hit component to the same local offset and box size, so damage, tile effects and
    /// pushes all cover one area. The vine spawner follows the same rule as in setDamagerActive.
    /// </summary>
    public void SetDamagerProperties(Vector2 p_position, Vector2 p_size)
    {
        m_damager.transform.localPosition = p_position;
        m_damager.boxCollider.size = p_size;

        if (m_tileEffectSpawner)
        {
            m_tileEffectSpawner.transform.localPosition = p_position;
            m_tileEffectSpawner.boxCollider.size = p_size;
        }

        if (vineSlashActive && tiledVineSpawner)
        {
            tiledVineSpawner.transform.localPosition = p_position;
            tiledVineSpawner.boxCollider.size = p_size;
        }

        if (triggerVelocityPusher)
        {
            triggerVelocityPusher.transform.localPosition = p_position;
            triggerVelocityPusher.boxCollider.size = p_size;
        }
    }

    public override void applyFlashlight(GameDataEditor.GDEFlashlightData p_flashlightData, int p_upgradeLevel)
    {
        base.applyFlashlight(p_flashlightData, p_upgradeLevel);

        // The damager is flagged active and then switched off at once through setDamagerActive, so
        // the blade starts with every hit component idle until the first slash.
        m_damager.active = true;
        setDamagerActive(false);

        enemiesDestroyedForBombCount = 0;

        // Parenting to the player sprite makes the sword follow the player. A sorting order one
        // below the player keeps it drawn behind the player while it is not slashing.
        transform.SetParent(m_player.spriteRenderer.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        m_renderer.sortingOrder = m_player.spriteRenderer.sortingOrder - 1;

        // Marks these game states so the sword animator keeps updating during them.
        animator.shouldUpdateInStates[StateDefinition.GAME_BOSS_INCOMING] = true;
        animator.shouldUpdateInStates[StateDefinition.GAME_BOSS_DEAD] = true;
        animator.shouldUpdateInStates[StateDefinition.GAME_BOSS_DEAD_CC] = true;
        animator.shouldUpdateInStates[StateDefinition.GAME_TREASURE_THINK] = true;
        animator.shouldUpdateInStates[StateDefinition.GAME_COMPLETE] = true;
        animator.shouldUpdateInStates[StateDefinition.TALK_TO_NPC] = true;
        animator.shouldUpdateInStates[StateDefinition.GAME_OBTAIN_ITEM] = true;

        if (triggerVelocityPusher)
        {
            triggerVelocityPusher.Initialize(this);
        }

        if (m_tileEffectSpawner)
        {
            m_tileEffectSpawner.entity = this;
        }

        if (tiledVineSpawner)
        {
            tiledVineSpawner.entity = this;
        }

        if (animator)
        {
            animator.Play("idle");
        }

        // Upgrade levels 2, 3 and 4 add 0.05, 0.1 (VERTICAL_OFFSET_X) and 0.15 to the soul heart
        // drop multiplier; level 1 adds nothing.
        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_BusterBlade9000))
        {
            if (m_upgradeLevel == 2)
            {
                m_gameController.gameState.soulHeartDropMultiplier += .05f;
            }
            else if (m_upgradeLevel == 3)
            {
                m_gameController.gameState.soulHeartDropMultiplier += VERTICAL_OFFSET_X;
            }
            else if (m_upgradeLevel == 4)
            {
                m_gameController.gameState.soulHeartDropMultiplier += .15f;
            }
        }
        else if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_ScorchBlade9000R)
            || m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_BlightBlade9000X))
        {
            // Percent chances passed on to each slash projectile. Levels 2 and 3 give the same
            // values, and level 1 gives no wall chance.
            if (m_upgradeLevel == 1)
            {
                m_projectileSpawnChance = 15;
                m_wallSpawnChance = 0;
            }
            else if (m_upgradeLevel == 2)
            {
                m_projectileSpawnChance = 15;
                m_wallSpawnChance = 30;
            }
            else if (m_upgradeLevel == 3)
            {
                m_projectileSpawnChance = 15;
                m_wallSpawnChance = 30;
            }
            else if (m_upgradeLevel == 4)
            {
                m_projectileSpawnChance = 20;
                m_wallSpawnChance = 45;
            }
        }
        else if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_NecroScythe))
        {
            // The skeleton cap is read from the flashlight state level, not from m_upgradeLevel;
            // any level other than 1 to 3 gets 6.
            if (m_flashlightState.level == 1)
            {
                maxSpawnedEntities = 3;
            }
            else if (m_flashlightState.level == 2)
            {
                maxSpawnedEntities = 4;
            }
            else if (m_flashlightState.level == 3)
            {
                maxSpawnedEntities = 5;
            }
            else
            {
                maxSpawnedEntities = 6;
            }
        }
        else if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade))
        {
            // Sets how many counted hits are needed per bomb and how many bombs may exist at once.
            // Levels outside 1 to 4 leave both fields unchanged.
            if (m_flashlightState.level == 1)
            {
                enemiesNeededToSpawnBomb = 10;
                maxBombs = 3;
            }
            else if (m_flashlightState.level == 2)
            {
                enemiesNeededToSpawnBomb = 8;
                maxBombs = 3;
            }
            else if (m_flashlightState.level == 3)
            {
                enemiesNeededToSpawnBomb = 8;
                maxBombs = 4;
            }
            else if (m_flashlightState.level == 4)
            {
                enemiesNeededToSpawnBomb = 6;
                maxBombs = 4;
            }
        }
    }

    /// <summary>
    /// Only shows or hides the sprite; hit components and update logic are not touched.
    /// </summary>
    public override void setActive(bool p_active)
    {
        if (m_renderer)
        {
            m_renderer.enabled = p_active;
        }
    }

    protected override void Update()
    {
        // Frame-driven slash phases, tested in else-if order. With a five-frame animation the last
        // frame is 4, so the slashEnd branch takes that frame, and slashEnd switches the damager
        // off itself.
        if (m_slashing)
        {
            if (m_animator != null)
            {
                if (m_animator.CurrentFrame == 1)
                {
                    // Drops the sword behind the player, after slash raised it in front. The
                    // preview animator is used when there is no player.
                    m_animator.renderer.sortingOrder = m_player == null ? m_playerPreviewAnimator.renderer.sortingOrder - 1 : m_player.sortingOrder - 1;
                }
                else if (!spawnedSlashEffect && m_animator.CurrentFrame == 2)
                {
                    // The flag is set even when there is no player, so no projectile spawns for
                    // that slash.
                    spawnedSlashEffect = true;
                    if (m_player)
                    {
                        spawnSlashEffect();
                    }
                }
                else if (m_animator.CurrentFrame == m_animator.CurrentFrameCount - 1)
                {
                    slashEnd();
                }
                else if (m_animator.CurrentFrame == 4)
                {
                    setDamagerActive(false);
                }
            }
        }
    }

    public override void update(float p_deltaTime)
    {
        if (!active)
        {
            return;
        }

        // Swipes count only while the player is grounded.
        if (m_player.input.didAction && m_player.character.Grounded)
        {
            m_lastSwipeDir = m_player.input.lastSwipeDir;

            // A repeated swipe in the direction already being slashed is ignored until the
            // animation passes frame 4, so spamming one direction cannot restart the swing early.
            // A swipe in a different direction interrupts at once.
            if (!m_currentSlashDirection.Equals(Vector2.zero))
            {
                if (m_currentSlashDirection.Equals(Vector2.right) && m_lastSwipeDir.Equals(5))
                {
                    if (slashing && animator.CurrentFrame <= 4)
                    {
                        return;
                    }
                }
                else if (m_currentSlashDirection.Equals(Vector2.left) && m_lastSwipeDir.Equals(4))
                {
                    if (slashing && animator.CurrentFrame <= 4)
                    {
                        return;
                    }
                }
                else if (m_currentSlashDirection.Equals(Vector2.up) && m_lastSwipeDir.Equals(2))
                {
                    if (slashing && animator.CurrentFrame <= 4)
                    {
                        return;
                    }
                }
                else if (m_currentSlashDirection.Equals(Vector2.down) && m_lastSwipeDir.Equals(3))
                {
                    if (slashing && animator.CurrentFrame <= 4)
                    {
                        return;
                    }
                }
            }

            // autoMove is forced on here, and slash turns it off again for up and down slashes, so
            // only horizontal slashes keep the player moving.
            m_player.input.autoMove = true;
            m_slashing = true;

            if (m_lastSwipeDir == 5)
            {
                slash("slash", "slash", Vector2.right);
            }
            else if (m_lastSwipeDir == 2)
            {
                slash("up-slash", "up", Vector2.up);
            }
            else if (m_lastSwipeDir == 4)
            {
                slash("slash", "slash", Vector2.left);
            }
            else if (m_lastSwipeDir == 3 && m_player.getFloor() > 0)
            {
                slash("down-slash", "down", Vector2.down);
            }
            else
            {
                m_slashing = false;
            }
        }

        // Resumes the animator if it was stopped during a slash, for example by the run-sprite
        // branch below.
        if (!animator.playing && slashing)
        {
            animator.playing = true;
        }

        if (!slashing && m_player)
        {
            // While the player runs, the animator is stopped and the sprite follows the player's
            // run frame; for example, run frame 3 shows runSprites[3].
            if (m_player.animator.CurrentAnimationName.Equals(runAnimation))
            {
                if (animator.playing)
                {
                    animator.Stop();
                }
                m_renderer.sprite = runSprites[m_player.animator.CurrentFrame];
            }
            else if (m_player.animator.CurrentAnimationName.Equals("idle") || m_player.animator.CurrentAnimationName.Equals("idle-wall"))
            {
                if (!animator.CurrentAnimationName.Equals("idle"))
                {
                    animator.Play("idle");
                }
            }
        }

        if (vineSlashActive)
        {
            if (!TomUtils.isActive(activeOverlay))
            {
                TomUtils.SetActive(activeOverlay, true);
            }

            // Blinks the overlay. frameCount % 30 in 16 to 29 shows activeColor and 0 to 15 shows
            // clear; for example, frame 46 gives 16 (shown) and frame 45 gives 15 (hidden).
            if (Time.frameCount % 30 > 15)
            {
                activeOverlay.color = activeColor;
            }
            else
            {
                activeOverlay.color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Sets up one slash: stores the direction and animations, reshapes the hit area for that
    /// direction, re-arms the projectile flag and starts the sword animation. The components are
    /// turned off before they are moved and turned on again at the new spot.
    /// </summary>
    public void slash(string p_swordAnimation, string p_slashAnimation, Vector2 p_direction)
    {
        m_slashing = true;
        // The facing sign, 1 when there is no player, later mirrors the projectile through scaleX.
        m_currentScaleX = m_player ? m_player.facingDireciton : 1;
        m_currentSlashDirection = p_direction;
        m_currentSlashAnimation = p_slashAnimation;

        setDamagerActive(false);
        if (m_currentSlashDirection.Equals(Vector2.right) || m_currentSlashDirection.Equals(Vector2.left))
        {
            // Left and right slashes share one damager offset and one spawn point.
            SetDamagerProperties(new Vector2(0.3125f, 0.1875f), Vector2.one);
            m_currentSlashSpawnPoint = m_horizRightSlashSpawnPoint;
        }
        else if (m_currentSlashDirection.Equals(Vector2.down))
        {
            if (m_player)
            {
                m_player.input.autoMove = false;
            }

            SetDamagerProperties(new Vector2(0.15625f, -0.1f), new Vector2(0.75f, 1.8125f));
            m_currentSlashSpawnPoint = m_downwardRightSlashSpawnPoint;
        }
        else if (m_currentSlashDirection.Equals(Vector2.up))
        {
            if (m_player)
            {
                m_player.input.autoMove = false;
            }

            SetDamagerProperties(new Vector2(-0.1875f, 0.46875f), new Vector2(1.4375f, 0.75f));
            m_currentSlashSpawnPoint = m_upwardRightSlashSpawnPoint;
        }

        setDamagerActive(true);

        spawnedSlashEffect = false;

        // Playing the animation that is already running is skipped, so a repeat slash mid-swing
        // neither restarts the clip nor replays the sound, though the hit area above is still
        // reset.
        if (!m_animator.CurrentAnimationName.Equals(p_swordAnimation))
        {
            AudioController.Play("BusterBlade");
            // Sets the sword one above the player while it swings; frame 1 in Update moves it back
            // behind.
            m_animator.renderer.sortingOrder = m_player == null ? m_playerPreviewAnimator.renderer.sortingOrder + 1 : m_player.sortingOrder + 1;
            m_animator.Play(p_swordAnimation);
        }
    }

    /// <summary>
    /// Spawns the travelling slash projectile at the stored spawn point with the stored animation,
    /// facing and spawn chances, and does nothing without a current room. For NecroScythe and
    /// JackOSlash, the projectile's spawns or hits are reported back to this blade.
    /// </summary>
    public void spawnSlashEffect()
    {
        Bullet l_bullet = null;
        if (m_gameController.currentRoom == null)
        {
            return;
        }

        l_bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_slashEffectPrefab.name, ignore: true);
        l_bullet.position = (Vector2)m_currentSlashSpawnPoint.position;
        l_bullet.animator.Play(m_currentSlashAnimation);
        l_bullet.scaleX = m_currentScaleX;
        l_bullet.m_percentChanceToSpawnBullet = m_projectileSpawnChance;
        l_bullet.m_percentChanceToSpawnTileEffect = m_wallSpawnChance;

        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_NecroScythe))
        {
            l_bullet.AddSpawnListener(this);
        }

        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade))
        {
            l_bullet.AddDamageListener(this);
        }

        // The side values are the defaults; the "down" and "up" animations override the speed and
        // the collider.
        float l_speed = SLASH_SIDE_SPEED;
        l_bullet.damager.boxCollider.size = new Vector2(1f, 0.75f);
        l_bullet.damager.boxCollider.offset = Vector2.zero;
        if (m_currentSlashAnimation.Equals("down"))
        {
            l_speed = SLASH_DOWN_SPEED;
            l_bullet.damager.boxCollider.size = new Vector2(1.25f, 1.4375f);
            l_bullet.damager.boxCollider.offset = new Vector2(0, -0.0625f);
        }
        else if (m_currentSlashAnimation.Equals("up"))
        {
            l_speed = SLASH_UP_SPEED;
            l_bullet.damager.boxCollider.size = new Vector2(0.90625f, 0.8125f);
            l_bullet.damager.boxCollider.offset = Vector2.zero;
        }

        l_bullet.shootDefault(l_speed, m_currentSlashDirection, true);
    }

    public void slashEnd()
    {
        if (m_player)
        {
            m_player.input.autoMove = true;
        }

        if (animator)
        {
            animator.Play("idle");
        }
        setDamagerActive(false);
        m_slashing = false;
    }

    /// <summary>
    /// Called when a NecroScythe slash spawns an entity. At the cap, the oldest entity is dequeued
    /// and killed before the new one is added; for example, with a cap of 3 the fourth skeleton
    /// kills the first. Below level 4 the skeleton is barred from spawning tile effects.
    /// </summary>
    public void OnOtherEntitySpawnedEntity(Entity spawner, Entity entity)
    {
        if (spawnedEntities == null)
        {
            spawnedEntities = new Queue<Entity>();
        }

        if (spawnedEntities.Count >= maxSpawnedEntities)
        {
            Entity e = spawnedEntities.Dequeue();
            if (e != null)
            {
                e.OnDeath(null, null);
            }
        }

        Skeleton skeleton = entity as Skeleton;
        skeleton.cancelSpawningTileEffect = flashlightState.level < 4;

        spawnedEntities.Enqueue(entity);
    }

    /// <summary>
    /// For NecroScythe, each hit on the player kills the oldest summoned entity, if there is one.
    /// </summary>
    public override void OnPlayerDamaged(DamageInfo p_damageInfo, Entity p_entity)
    {
        if (m_flashlightData == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_flashlightData.Key))
        {
            return;
        }

        if (m_flashlightData.Key.Equals(GameDataEditor.GDEItemKeys.Flashlight_NecroScythe) && spawnedEntities != null)
        {
            if (spawnedEntities.Count > 0)
            {
                Entity e = spawnedEntities.Dequeue();
                if (e != null)
                {
                    e.OnDeath(null, null);
                }
            }
        }
    }

    /// <summary>
    /// Handles hits reported by JackOSlash slash projectiles; OnDidDamage applies the same rule to
    /// hits by the blade's own damager.
    /// </summary>
    public void OnOtherEntityDidDamage(Entity damager, HitBox damagedHitbox)
    {
        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade))
        {
            if (spawnedBombs == null)
            {
                spawnedBombs = new List<Entity>();
            }

            if (damagedHitbox == null || damagedHitbox.entity == null)
            {
                return;
            }

            if (damagedHitbox.entity.isProjectile)
            {
                return;
            }

            if (damagedHitbox.entity.health == null)
            {
                return;
            }

            DebugConsole.LogFormat("Jack o slash blade health = {0}", damagedHitbox.entity.health.currentHealth);
            // A hit counts only when the target is left at 1 health or less. Projectiles and
            // entities without health were already skipped above.
            if (damagedHitbox.entity.health.currentHealth > 1)
            {
                return;
            }

            enemiesDestroyedForBombCount++;
            // The counter resets at the threshold even when maxBombs bombs already exist, so that
            // hit gives no bomb. For example, level 1 needs 10 counted hits per bomb and allows up
            // to 3 bombs alive.
            if (enemiesDestroyedForBombCount >= enemiesNeededToSpawnBomb)
            {
                enemiesDestroyedForBombCount = 0;

                if (spawnedBombs.Count < maxBombs && damagedHitbox)
                {
                    SpawnBomb(damagedHitbox.entity);
                }
            }
        }
    }

    /// <summary>
    /// Same counting as OnOtherEntityDidDamage, applied to hits by the blade's own damager.
    /// </summary>
    public override void OnDidDamage(HitBox damagedHitbox)
    {
        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade))
        {
            if (spawnedBombs == null)
            {
                spawnedBombs = new List<Entity>();
            }

            if (damagedHitbox == null || damagedHitbox.entity == null)
            {
                return;
            }

            if (damagedHitbox.entity.isProjectile)
            {
                return;
            }

            if (damagedHitbox.entity.health == null)
            {
                return;
            }

            DebugConsole.LogFormat("Jack o slash blade health = {0}", damagedHitbox.entity.health.currentHealth);
            if (damagedHitbox.entity.health.currentHealth > 1)
            {
                return;
            }

            enemiesDestroyedForBombCount++;
            if (enemiesDestroyedForBombCount >= enemiesNeededToSpawnBomb)
            {
                enemiesDestroyedForBombCount = 0;

                if (spawnedBombs.Count < maxBombs && damagedHitbox)
                {
                    SpawnBomb(damagedHitbox.entity);
                }
            }
        }
    }

    /// <summary>
    /// Places a bomb on the floor of the destroyed entity, or of the blade when no entity is given,
    /// with x clamped to -2..2; an enemy at x 3.4 gives a bomb at x 2. The blade registers as the
    /// bomb's death listener so OnEntityDeath can free its slot.
    /// </summary>
    public void SpawnBomb(Entity destroyedEntity)
    {
        Vector2 l_position = Vector2.zero;
        if (destroyedEntity)
        {
            l_position = new Vector2(Mathf.Clamp(destroyedEntity.position.x, -2, 2), m_gameController.currentRoom.getFloorYPos(destroyedEntity.getFloor()));
        }
        else
        {
            l_position = new Vector2(Mathf.Clamp(position.x, -2, 2), m_gameController.currentRoom.getFloorYPos(getFloor()));
        }
        Bomb l_bomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "MolliPumpkinBomb", ignore: true);
        l_bomb.position = l_position;
        l_bomb.deathListener = this;
        spawnedBombs.Add(l_bomb);
    }

    /// <summary>
    /// Frees a bomb slot; entities that are not tracked bombs are ignored.
    /// </summary>
    public void OnEntityDeath(Entity entity)
    {
        if (spawnedBombs.Contains(entity))
        {
            spawnedBombs.Remove(entity);
            DebugConsole.Log("Removed bomb");
        }
    }

    /// <summary>
    /// Clears summoned entities and bombs when a boss is defeated. Both early exits skip the work
    /// when neither collection holds anything.
    /// </summary>
    public override void OnBossDefeated()
    {
        if (spawnedEntities == null && spawnedBombs == null)
        {
            return;
        }

        if ((spawnedEntities == null || spawnedEntities.Count <= 0) && (spawnedBombs == null || spawnedBombs.Count <= 0))
        {
            return;
        }

        m_animator.renderer.sortingOrder = m_player == null ? m_playerPreviewAnimator.renderer.sortingOrder - 1 : m_player.sortingOrder - 1;

        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade) && spawnedBombs != null)
        {
            // Loops over a copy, so the loop stays valid if spawnedBombs changes while bombs
            // explode.
            foreach (Entity e in new List<Entity>(spawnedBombs))
            {
                if (e is Bomb)
                {
                    Bomb bomb = e as Bomb;
                    bomb.explode();
                }
            }
        }

        if (m_flashlightState.id.Equals(GameDataEditor.GDEItemKeys.Flashlight_NecroScythe) && spawnedEntities != null)
        {
            Entity e;
            while (spawnedEntities.Count > 0)
            {
                e = spawnedEntities.Dequeue();
                if (e != null)
                {
                    e.OnDeath(null, null);
                }
            }
        }

        // Replaced with an empty queue for every variant; spawnedBombs is left as it is.
        spawnedEntities = new Queue<Entity>();
    }

    public override void OnPushedTrigger()
    {
        // Every third push arms the vine slash, which setDamagerActive and SetDamagerProperties
        // then include.
        slashedBombsCount++;
        if (slashedBombsCount >= 3)
        {
            slashedBombsCount = 0;
            vineSlashActive = true;
        }
    }

    /// <summary>
    /// Called once the vine has spawned: disarms it, hides the overlay and switches the vine
    /// spawner off, so three more pushes are needed to arm it again.
    /// </summary>
    public override void OnSpawnedTiledVine()
    {
        vineSlashActive = false;
        TomUtils.SetActive(activeOverlay, false);
        slashedBombsCount = 0;
        TomUtils.SetActive(tiledVineSpawner, false);
        tiledVineSpawner.canSpawnEffect = false;
    }

    /// <summary>
    /// Left empty, so the blade draws no shadow.
    /// </summary>
    protected override void createShadow()
    {
    }

    public override void setSortingOrder(int p_order)
    {
        // Keeps the sword one below whatever sorting order is requested.
        m_renderer.sortingOrder = p_order - 1;
    }

    public override void setSortingLayer(string p_name)
    {
        m_renderer.sortingLayerName = p_name;
    }

    public override void OnPlayerDeath()
    {
        // Clearing active makes update return early until OnPlayerRevive sets it again.
        active = false;
        m_slashing = false;
        animator.renderer.sortingOrder = m_player.sortingOrder - 1;
        animator.Play("idle");
    }

    public override void OnPlayerRevive()
    {
        active = true;
    }

    public override void applyFlashlightForPreview(GameDataEditor.GDEFlashlightData p_flashlightData, int p_upgradeLevel, SpriteAnimation p_playerAnimator)
    {
        base.applyFlashlightForPreview(p_flashlightData, p_upgradeLevel, p_playerAnimator);

        // The first preview slash fires after PREVIEW_DELAY seconds.
        m_previewTimer = PREVIEW_DELAY;
    }

    /// <summary>
    /// Runs the preview without input: a right slash every PREVIEW_DELAY seconds, the same frame
    /// phases as Update, and run sprites taken from the preview player animator between slashes.
    /// Unlike Update, the projectile spawns even when there is no player.
    /// </summary>
    public override void updateFlashlightTv(float p_deltaTime)
    {
        m_previewTimer -= p_deltaTime;
        if (m_previewTimer <= 0)
        {
            m_previewTimer = PREVIEW_DELAY;
            slash("slash", "slash", Vector2.right);
        }

        if (m_slashing)
        {
            if (m_animator != null)
            {
                if (m_animator.CurrentFrame == 1)
                {
                    m_animator.renderer.sortingOrder = m_player == null ? m_playerPreviewAnimator.renderer.sortingOrder - 1 : m_player.sortingOrder - 1;
                }
                else if (!spawnedSlashEffect && m_animator.CurrentFrame == 2)
                {
                    spawnedSlashEffect = true;
                    spawnSlashEffect();
                }
                else if (m_animator.CurrentFrame == m_animator.CurrentFrameCount - 1)
                {
                    slashEnd();
                }
                else if (m_animator.CurrentFrame == 4)
                {
                    setDamagerActive(false);
                }
            }
        }

        if (!slashing && animator)
        {
            if (animator.playing)
            {
                animator.Stop();
            }
            m_renderer.sprite = runSprites[m_playerPreviewAnimator.CurrentFrame];
        }
    }
}

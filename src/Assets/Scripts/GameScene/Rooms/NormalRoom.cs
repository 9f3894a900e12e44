/*
 * Runs a wave-based combat room. initialize resets the kill count, sets up the door and HUD, and
 * picks the first wave, or the tutorial wave while the gameplay tutorial is unfinished. Load
 * pre-creates object pools for pickups, player dependencies, waves and the boss. Each permitted
 * frame, update passes time to the current wave's spawners until the boss appears.
 * OnDestroyedEntity counts kills, advances waves, refreshes the HUD countdown, spawns the boss at
 * the kill target and rolls once for a gift past a random fraction of that target. The remaining
 * methods clear or fade pooled entities and darken or lighten the room's overlays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GameDataEditor;

using DG.Tweening;

public class NormalRoom : Room
{
    public const int MAX_SPAWNED_ENEMIES = 20;

    [Space]
    [Header("Normal Room Properties")]
    public float m_giftSpawnChance;
    public List<Wave> m_waves;
    public string m_bossName;
    /// <summary>
    /// Kill count that summons the boss. It is also the base for the gift threshold.
    /// </summary>
    public int m_destroyAmountUntilBossArrives;
    public Door m_door;
    /// <summary>
    /// Used instead of m_waves while the gameplay tutorial is unfinished, both in Load and in
    /// applyCurrentWave.
    /// </summary>
    public Wave tutorialWave;

    protected GameHud m_gameHud;
    /// <summary>
    /// Index into m_waves. m_currentWave may instead hold tutorialWave, so the two can disagree
    /// during the tutorial.
    /// </summary>
    protected int m_currentWaveIndex;
    protected Wave m_currentWave;
    /// <summary>
    /// Set by OnStart and cleared at the first gift roll, so a room start gets at most one roll.
    /// </summary>
    protected bool m_spawnGift = false;
    /// <summary>
    /// Fraction of m_destroyAmountUntilBossArrives at which the gift roll happens. It is chosen in
    /// initialize.
    /// </summary>
    protected float m_giftSpawnCompletePercent;

    [Header("Darken/Lighten Room Props (Some rooms don't need this)")]
    public GameObject m_lightMask;
    public SpriteRenderer m_backgroundOverlay;
    public SpriteRenderer m_floorsOverlay;
    public SpriteRenderer m_floorsUnderlay;

    /// <summary>
    /// Final gift probability worked out in initialize. Values of 1 or more always pass the
    /// Random.value check.
    /// </summary>
    private float m_totalGiftSpawnChance = 0f;

    #region Getters

    public BossEntity boss
    {
        get
        {
            return m_boss;
        }
    }

    public Door door
    {
        get
        {
            return m_door;
        }
    }

    private CnCState m_currentState;

    /// <summary>
    /// Once true, SpawnBoss returns early and update stops ticking spawners.
    /// </summary>
    private bool m_bossSpawned = false;

    private int m_destroyedCount = 0;

    /// <summary>
    /// Set by SpawnBoss. While it is non-null, OnDestroyedEntity ignores kills, so the counter and
    /// waves freeze during the boss fight.
    /// </summary>
    private BossEntity m_boss;

    public override bool isBossSpawned
    {
        get
        {
            return m_bossSpawned;
        }
    }

    public int destroyedCount
    {
        get
        {
            return m_destroyedCount;
        }
    }

    /// <summary>
    /// Lets update tick spawners even when the state controller is not in GAME_UPDATE.
    /// </summary>
    private bool m_overrideUpdatePermissions = false;
    public bool overrideUpdatePermissions
    {
        get
        {
            return m_overrideUpdatePermissions;
        }
        set
        {
            m_overrideUpdatePermissions = value;
        }
    }

    #endregion

    /// <summary>
    /// base.initialize must run first: it fetches m_viewController and m_dataController, which the
    /// lines below use.
    /// </summary>
    public override void initialize()
    {
        base.initialize();
        m_destroyedCount = 0;
        m_bossSpawned = false;

        setupDoor();

        m_gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        // The HUD starts at zero of the boss kill target.
        m_gameHud.setGhostCountDown(m_destroyedCount, m_destroyAmountUntilBossArrives);

        // Every wave is bound to this room here. applyCurrentWave then re-initializes the selected
        // wave and its spawners.
        for (int i = 0; i < m_waves.Count; i++)
        {
            m_waves[i].initialize(this);
        }

        m_currentWaveIndex = 0;
        // Reads tutorial progress from m_dataController, which base.initialize has just set.
        applyCurrentWave();

        // The overlays start fully transparent. darkenRoom later fades them in: the background is
        // black, the floors white.
        if (m_backgroundOverlay)
        {
            m_backgroundOverlay.color = new Color(0f, 0f, 0f, 0f);
        }

        if (m_floorsOverlay)
        {
            m_floorsOverlay.color = new Color(1f, 1f, 1f, 0f);
        }

        if (m_floorsUnderlay)
        {
            m_floorsUnderlay.color = new Color(1f, 1f, 1f, 0f);
        }

        // Random.Range on floats includes both ends. For example, a target of 40 and a draw of 0.6
        // place the gift roll on the 24th kill.
        m_giftSpawnCompletePercent = Random.Range(0.5f, 0.75f);

        if (m_dataController.playerData.ghostGiftData.keyObtained)
        {
            // Example: a base of 0.2 plus 0.1 plus a bonus of 0.05 gives 0.35.
            m_totalGiftSpawnChance = m_giftSpawnChance + 0.1f + m_gameController.GetPercentageBonus();

        }
        else
        {
            m_totalGiftSpawnChance = m_giftSpawnChance;
        }


    }

    /// <summary>
    /// A coroutine that yields a frame after each pool group, so pool creation is spread across
    /// frames rather than stalling one.
    /// </summary>
    public override IEnumerator Load()
    {
        int pickupSpawnCount = 10; //Default pickup spawn count

        var pickups = GDEDataManager.GetAllItems<GDEPickupData>();
        for (var i = 0; i < pickups.Count; i++)
        {
            // Small soul pickups get 50 pooled instances. Every other pickup gets 10.
            if (pickups[i].Key.Equals(GDEItemKeys.Pickup_smallSoul))
            {
                pickupSpawnCount = 50;
            }
            else {
                pickupSpawnCount = 10;
            }

            PoolController.CreatePoolGroup(pickups[i].prefab, pickupSpawnCount);


            yield return new WaitForEndOfFrame();
        }

        var playerDependencies = m_gameController.player.GetPrefabDependencies();

        for (int i = 0; i < playerDependencies.Count; i++)
        {
            PoolController.CreatePoolGroup(playerDependencies[i].name, playerDependencies[i].count);

            yield return new WaitForEndOfFrame();
        }

        // Load can run before initialize has set the controller, so it is fetched here if missing.
        if (m_dataController == null)
            m_dataController = Singleton<ApplicationController>.Instance.GetController<DataController>();

        // During the tutorial only the tutorial wave is loaded. The yield break also skips the
        // regular waves and the boss pool.
        if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            if (tutorialWave)
            {
                yield return StartCoroutine(tutorialWave.Load());
            }

            yield break;
        }

        for (int i = 0; i < m_waves.Count; i++)
        {
            // Null wave slots are skipped here. initialize and applyCurrentWave do not skip them.
            if (m_waves[i] != null)
            {
                yield return StartCoroutine(m_waves[i].Load());
                yield return new WaitForEndOfFrame();
            }
        }

        // A single boss instance is pooled, which matches the one spawn SpawnBoss allows per room.
        PoolController.CreatePoolGroup(m_bossName, 1);
    }

    /// <summary>
    /// Initializes the door and then disables it. Subclasses may override this to bring the door in
    /// later.
    /// </summary>
    protected virtual void setupDoor()
    {
        if (m_door)
        {
            m_door.initialize();
            m_door.disable();
        }
    }

    /// <summary>
    /// During the tutorial, tutorialWave is chosen whatever the index. Once the index passes the
    /// end of m_waves, m_currentWave keeps the wave it already held. The chosen wave and each of
    /// its spawners are then initialized against it.
    /// </summary>
    void applyCurrentWave()
    {
        if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            m_currentWave = tutorialWave;
        }
        else if (m_currentWaveIndex < m_waves.Count)
        {
            m_currentWave = m_waves[m_currentWaveIndex];
        }

        if (m_currentWave != null)
        {
            m_currentWave.initialize(this);
            for (int i = 0; i < m_currentWave.spawners.Count; i++)
            {
                m_currentWave.spawners[i].initialize(m_currentWave);
            }
        }
    }

    /// <summary>
    /// Arms the one-time gift roll and starts the wave picked in initialize. initialize must
    /// therefore have run first.
    /// </summary>
    public override void OnStart()
    {
        m_spawnGift = true;
        m_currentWave.OnWaveStart();
    }

    /// <summary>
    /// Each early return blocks spawner ticks: no game controller, spawning disabled, boss already
    /// out, no state controller, or a state other than GAME_UPDATE without the override.
    /// </summary>
    protected override void update(float p_delta)
    {
        if (!m_gameController)
        {
            return;
        }

        if (m_gameController.disableSpawning)
        {
            return;
        }

        if (m_bossSpawned)
        {
            return;
        }

        if (m_stateController == null)
        {
            return;
        }

        if (m_stateController.currentState != StateDefinition.GAME_UPDATE && !m_overrideUpdatePermissions)
        {
            return;
        }

        // Boss rush and single-boss modes skip waves entirely. The boss spawns on the first
        // permitted frame, and m_bossSpawned then stops later updates.
        if (m_gameController.gameState.gameMode == GameMode.BOSS_RUSH)
        {
            SpawnBoss();

            return;
        }

        if(m_gameController.gameState.gameMode == GameMode.SINGLE_BOSS)
        {
            SpawnBoss();
            return;
        }
        for (int i = 0; i < m_currentWave.spawners.Count; i++)
        {
            m_currentWave.spawners[i].update(p_delta);
        }
    }

    /// <summary>
    /// Picks one spawner at random from those with entities on the floor, then picks an entity
    /// within it, so the odds per entity are not equal. With spawner A holding 1 entity and B
    /// holding 3, A's entity has a 1/2 chance and each of B's has 1/6. Returns null when no spawner
    /// has entities there. p_floor must be a valid index into m_entitiesByFloor.
    /// </summary>
    public Entity getRandomEntityOnFloor(int p_floor)
    {
        var validSpawners = new List<Spawner>();

        for (int i = 0; i < m_currentWave.spawners.Count; i++)
        {
            var spawner = m_currentWave.spawners[i];
            if (spawner.m_entitiesByFloor[p_floor].Count > 0)
            {
                validSpawners.Add(spawner);
            }
        }

        if (validSpawners.Count <= 0)
        {
            return null;
        }

        var randomSpawnerIndex = Random.Range(0, validSpawners.Count);
        var randomEntityIndex = Random.Range(0, validSpawners[randomSpawnerIndex].m_entitiesByFloor[p_floor].Count);

        return validSpawners[randomSpawnerIndex].m_entitiesByFloor[p_floor][randomEntityIndex];
    }


    public override void OnDestroyedEntity(Entity p_entity)
    {

        if (m_boss)
        {
            return;
        }
        // The global defeat tally counts only kills made before the boss appears.
        m_gameController.gameState.totalGhostsDefeated++;

        m_destroyedCount += 1;

        // Advances when the next wave's activation count is reached, at most one wave per kill.
        // Example: with activations 0, 10 and 25, the 10th kill moves from wave 0 to wave 1.
        if (m_waves.Count > m_currentWaveIndex + 1 && m_destroyedCount >= m_waves[m_currentWaveIndex + 1].defeatedEnemyCountActivation)
        {
            m_currentWave.OnWaveEnd();

            m_currentWaveIndex += 1;
            applyCurrentWave();
            m_currentWave.OnWaveStart();
        }

        m_gameHud.setGhostCountDown(m_destroyedCount, m_destroyAmountUntilBossArrives);

        // This requires the finished tutorial, so a tutorial run never summons the boss from
        // kills. SpawnBoss guards against repeats.
        if (m_destroyedCount >= m_destroyAmountUntilBossArrives && m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            SpawnBoss();
        }

        // Example: a target of 40 and a fraction of 0.6 make every kill from the 24th onward
        // eligible. m_spawnGift limits this to one roll.
        if (m_destroyedCount >= m_destroyAmountUntilBossArrives * m_giftSpawnCompletePercent)
        {
            if (m_spawnGift && m_dataController.playerData.tutorialData.tutorialGameplayFinished)
            {
                m_spawnGift = false;

                // With a chance of 0.35, roughly 35% of rolls pass.
                if (Random.value <= m_totalGiftSpawnChance)
                {
                    spawnGift();
                }
            }
        }
    }

    /// <summary>
    /// The gift goes into the familiar pool with killOnPlayerDeath false, so the clearing methods
    /// that check that flag leave it in place.
    /// </summary>
    void spawnGift()
    {
        var ghostGift = Spawn<GhostGift>(EntityType.FAMILIAR, "GhostGift", false, true);
    }

    /// <summary>
    /// The current wave is ended and the flag is set before the spawn. The boss is spawned with
    /// killOnPlayerDeath false, and the state switch to GAME_BOSS_INCOMING also stops update's
    /// spawner ticks.
    /// </summary>
    void SpawnBoss()
    {
        if (m_bossSpawned)
        {
            return;
        }

        if (m_currentWave)
        {
            m_currentWave.OnWaveEnd();
        }

        m_bossSpawned = true;
        m_boss = Spawn<BossEntity>(EntityType.BOSS, m_bossName, false, true);
        m_boss.playIntro();
        m_stateController.changeState(StateDefinition.GAME_BOSS_INCOMING);

        StopFloorFlashing();
    }

    /// <summary>
    /// Stops the blink on every floor segment, skipping empty slots in each floor's array.
    /// </summary>
    public void StopFloorFlashing()
    {
        for (int i = 0; i < m_floors.Count; i++)
        {
            for (int j = 0; j < m_floors[i].floors.Length; j++)
            {
                if(m_floors[i].floors[j] != null)
                {
                    m_floors[i].floors[j].stopBlink();
                }
            }
        }
    }

    /// <summary>
    /// Only entities flagged killOnPlayerDeath in the given type's pool get OnDeath. Empty slots,
    /// objects without an Entity and bosses are passed over. The loops run backwards, so removals
    /// from spawned during OnDeath do not shift indices still to be visited.
    /// </summary>
    public void DestroyPoolGroup(EntityType entityType)
    {
        if (PoolController.poolGroupMap == null || !PoolController.poolGroupMap.ContainsKey(entityType))
        {
            return;
        }

        var poolGroup = PoolController.poolGroupMap[entityType];

        for (int j = poolGroup.poolList.Count - 1; j > -1; j--)
        {
            var poolObj = poolGroup.poolList[j];
            for (int i = poolObj.spawned.Count - 1; i > -1; i--)
            {
                if (!poolObj.spawned[i])
                {
                    continue;
                }

                var entity = poolObj.spawned[i].GetComponent<Entity>();

                if (!entity)
                {
                    continue;
                }

                if (entity.EntityType == EntityType.BOSS)
                {
                    continue;
                }

                if (entity.killOnPlayerDeath)
                {
                    entity.OnDeath(null, null);
                }
            }
        }
    }


    public void DespawnAll()
    {
        StartCoroutine(DespawnAllCoroutine());
    }

    /// <summary>
    /// Pool groups listed in Room.DestroyExceptions are left alone. The NONE group, plain
    /// transforms from Spawn(string), is despawned at once. In every other group, killOnPlayerDeath
    /// entities are killed, with one frame yielded per pool.
    /// </summary>
    IEnumerator DespawnAllCoroutine()
    {
        for (int i = 0; i < PoolController.poolGroups.Count; i++)
        {
            var poolGroup = PoolController.poolGroups[i];

            if (Room.DestroyExceptions.Contains(poolGroup.groupId))
            {
                continue; // Don't destroy if excluded.
            }

            if (poolGroup.groupId == EntityType.NONE)
            {
                poolGroup.DespawnAll();
            }
            else
            {
                for (int j = poolGroup.poolList.Count - 1; j > -1; j--)
                {
                    var poolObj = poolGroup.poolList[j];
                    for (int k = poolObj.spawned.Count - 1; k > -1; k--)
                    {
                        if (!poolObj.spawned[k])
                        {
                            continue;
                        }

                        var entity = poolObj.spawned[k].GetComponent<Entity>();

                        if (!entity)
                        {
                            continue;
                        }

                        if (entity.EntityType == EntityType.BOSS)
                        {
                            continue;
                        }

                        if (entity.killOnPlayerDeath)
                        {
                            entity.OnDeath(null, null);
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    public void FadeAllSpawnedEntities(float duration, bool destroy = true)
    {
        StartCoroutine(FadeAllSpawnedEntitiesCoroutine(duration, destroy));
    }

    /// <summary>
    /// Walks the pools exactly as DespawnAllCoroutine does, but fades entities out instead of
    /// killing them. The NONE group is still despawned instantly without a fade.
    /// </summary>
    IEnumerator FadeAllSpawnedEntitiesCoroutine(float duration, bool destroy)
    {
        for (int i = 0; i < PoolController.poolGroups.Count; i++)
        {
            var poolGroup = PoolController.poolGroups[i];

            if (Room.DestroyExceptions.Contains(poolGroup.groupId))
            {
                continue; // Don't destroy if excluded.
            }

            if (poolGroup.groupId == EntityType.NONE)
            {
                poolGroup.DespawnAll();
            }
            else
            {
                for (int j = poolGroup.poolList.Count - 1; j > -1; j--)
                {
                    var poolObj = poolGroup.poolList[j];
                    for (int k = poolObj.spawned.Count - 1; k > -1; k--)
                    {
                        if (!poolObj.spawned[k])
                        {
                            continue;
                        }

                        var entity = poolObj.spawned[k].GetComponent<Entity>();

                        if (!entity)
                        {
                            continue;
                        }

                        if (entity.EntityType == EntityType.BOSS)
                        {
                            continue;
                        }

                        if (entity.killOnPlayerDeath)
                        {
                            entity.fadeOut(duration, destroy);
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    /// <summary>
    /// Runs synchronously in one frame. Unlike the other clearing methods, it destroys every
    /// non-boss entity whether or not killOnPlayerDeath is set.
    /// </summary>
    public void DestroyAllImmediate()
    {
        for (int i = 0; i < PoolController.poolGroups.Count; i++)
        {
            var poolGroup = PoolController.poolGroups[i];

            if (Room.DestroyExceptions.Contains(poolGroup.groupId))
            {
                continue; // Don't destroy if excluded.
            }

            if (poolGroup.groupId == EntityType.NONE)
            {
                poolGroup.DespawnAll();
            }
            else
            {
                for (int j = poolGroup.poolList.Count - 1; j > -1; j--)
                {
                    var poolObj = poolGroup.poolList[j];
                    for (int k = poolObj.spawned.Count - 1; k > -1; k--)
                    {
                        if (!poolObj.spawned[k])
                        {
                            continue;
                        }

                        var entity = poolObj.spawned[k].GetComponent<Entity>();

                        if (!entity)
                        {
                            continue;
                        }

                        if (entity.EntityType == EntityType.BOSS)
                        {
                            continue;
                        }

                        entity.destroy();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Achievements are granted only on mobile platforms, one per boss type. The two PhantomWorm
    /// checks split on isCCBoss.
    /// </summary>
    public void OnBossDestroyed(Entity p_bossEntity)
    {
        if (Application.isMobilePlatform)
        {
            if (p_bossEntity is GhostKing)
            {
                achievements.CompleteAchievement("Imposter King Toppler");
            }

            if (p_bossEntity is FireGhost)
            {
                achievements.CompleteAchievement("Flame Snuffer");
            }

            if (p_bossEntity is NecroWitch)
            {
                achievements.CompleteAchievement("Necro Exorcist");
            }

            if (p_bossEntity is JackOMage)
            {
                achievements.CompleteAchievement("Pumpkin Smasher");
            }

            if (p_bossEntity is PhantomWorm && !((PhantomWorm)p_bossEntity).isCCBoss)
            {
                achievements.CompleteAchievement("Bug Crusher");
            }

            if (p_bossEntity is PhantomKing)
            {
                achievements.CompleteAchievement("Curse Breaker");
            }

            if (p_bossEntity is GhostBaron)
            {
                achievements.CompleteAchievement("Baron Breaker");
            }

            if (p_bossEntity is BlazeDevil)
            {
                achievements.CompleteAchievement("Fire Extinguisher");
            }

            if (p_bossEntity is NecroScholar)
            {
                achievements.CompleteAchievement("Scholarly Pursuit");
            }

            if (p_bossEntity is PyroJack)
            {
                achievements.CompleteAchievement("Explosive Harvest");
            }

            if (p_bossEntity is PhantomWorm && ((PhantomWorm)p_bossEntity).isCCBoss)
            {
                achievements.CompleteAchievement("Exterminator");
            }

            if (p_bossEntity is PhantomKingOmega)
            {
                achievements.CompleteAchievement("Curse Crusher");
            }

        }
    }

    /// <summary>
    /// Each visual step is skipped when its reference is unset. The overlays fade to 1, 0.6 and 0.3
    /// over half a second, the light mask is switched off, and the door fades out.
    /// </summary>
    public virtual void darkenRoom(bool p_playPhantomKingLaugh = true, bool p_screenShake = true)
    {
        if (p_playPhantomKingLaugh)
        {
            AudioController.Play("PhantomKing-Laugh");
        }

        if (p_screenShake)
        {
            m_effectsController.ScreenShake(1f);
        }

        if (m_lightMask)
        {
            m_lightMask.SetActive(false);
        }

        if (m_backgroundOverlay)
        {
            m_backgroundOverlay.DOFade(1f, 0.5f);
        }

        if (m_floorsOverlay)
        {
            m_floorsOverlay.DOFade(0.6f, 0.5f);
        }

        if (m_floorsUnderlay)
        {
            m_floorsUnderlay.DOFade(0.3f, 0.5f);
        }

        if (m_door)
        {
            m_door.fadeOut(0.5f, false);
        }
    }

    /// <summary>
    /// Reverses darkenRoom: it re-enables the light mask, fades all three overlays back to
    /// transparent and fades the door back in.
    /// </summary>
    public virtual void lightenRoom()
    {
        if (m_lightMask)
        {
            m_lightMask.SetActive(true);
        }

        if (m_backgroundOverlay)
        {
            m_backgroundOverlay.DOFade(0f, 0.5f);
        }

        if (m_floorsOverlay)
        {
            m_floorsOverlay.DOFade(0f, 0.5f);
        }

        if (m_floorsUnderlay)
        {
            m_floorsUnderlay.DOFade(0f, 0.5f);
        }

        if (m_door)
        {
            m_door.fadeIn(0.5f);
        }
    }
}

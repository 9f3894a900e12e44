/*
 * Base room: initialize fetches controllers from the ApplicationController singleton, measures
 * floor heights by raycast, initializes the ceiling, walls and floors, starts or pauses music by
 * tutorial progress, and instantiates the room components. Unity's Update passes GameTime.delta to
 * a virtual update for subclasses. The Spawn helpers pull from PoolController pools. The music
 * helpers manage a looping pre-boss sound and a delayed boss track.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Stem;
using DG.Tweening;

public class Room : MonoBehaviour
{
    /// <summary>
    /// The y origins of the downward floor raycasts, one per floor.
    /// </summary>
    public const float FLOOR_1 = -2.5f;
    public const float FLOOR_2 = -1f;
    public const float FLOOR_3 = 0.5f;
    public const float FLOOR_4 = 2f;

    public const float MAX_X = 2.125f; //how far away the players can move
    public const float MIN_X = -2.125f;
    public const float MAX_Y = 3.125f;
    public const float MIN_Y = -2.5f;

    protected ApplicationController m_appController;
    protected StateController m_stateController;
    protected GameController m_gameController;
    protected DataController m_dataController;
    protected EffectsController m_effectsController;
    protected ViewController m_viewController;

    protected AchievementsController achievements;

    [Header("Room Properties")]
    [Space]

    public string m_music;
    public string m_bossIntro;
    public string m_bossMusic;
    public float m_bossMusicDelay;

    [Space]
    public LayerMask m_tileLayer;

    public GameObject m_roomComponents;

    public FloorSegmentEntity m_ceiling;
    public List<WallEntity> m_walls;
    public List<FloorEntity> m_floors;
    public List<FloorSegmentEntity> m_extraFloorColliders;

    [Header("Masking")]
    public Sprite wallSprite;

    [HideInInspector]
    public GameObject m_roomComponentObject;

    /// <summary>
    /// Holds FLOOR_1 to FLOOR_4, in that order, as raycast origins.
    /// </summary>
    protected List<float> m_floorRaycastPoints;
    /// <summary>
    /// Measured floor surface heights, indexed by floor from 0 to 3.
    /// </summary>
    protected List<float> m_floorHeights;
    protected Dictionary<EntityType, PoolGroup> pools;
    /// <summary>
    /// The height getFloorYPos returns for any floor index past the measured floors.
    /// </summary>
    protected float ceilingTop;

    public virtual bool isBossSpawned
    {
        get
        {
            return false;
        }
    }

    public virtual void initialize()
    {
        m_appController = Singleton<ApplicationController>.Instance;

        m_stateController = m_appController.GetController<StateController>();
        m_gameController = m_appController.GetController<GameController>();
        m_effectsController = m_appController.GetController<EffectsController>();
        m_viewController = m_appController.GetController<ViewController>();
        m_dataController = m_appController.GetController<DataController>();

        achievements = m_appController.GetController<AchievementsController>();

        // Floor heights come from physics raycasts against m_tileLayer, so the tile colliders must
        // already exist.
        initializeFloorHeights();

        if (m_ceiling)
        {
            m_ceiling.initialize();
        }

        for (int i = 0; i < m_walls.Count; i++)
        {
            m_walls[i].initialize();
        }

        for (int i = 0; i < m_floors.Count; i++)
        {
            m_floors[i].initialize();
        }

        for (int i = 0; i < m_extraFloorColliders.Count; i++)
        {
            m_extraFloorColliders[i].initialize();
        }

        if (m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            AudioController.PlayMusic(m_music, true);
        }
        else
        {
            AudioController.PauseMusic(2f);
        }

        //change all mask BackSortingLayer values...
        var masks = GetComponentsInChildren<SpriteMask>();

        for (int i = 0; i < masks.Length; i++)
        {
            // Every sprite mask under the room gets a back sorting order of 80.
            masks[i].backSortingOrder = 80;
        }

        if (m_roomComponents)
        {
            // The copy is parented to the room at local origin. The prefab is expected to contain
            // a child named WallMask that carries a SpriteMask.
            m_roomComponentObject = GameObject.Instantiate(m_roomComponents);
            m_roomComponentObject.transform.SetParent(transform);
            m_roomComponentObject.transform.localPosition = Vector2.zero;

            //find masking object...
            var trs = m_roomComponentObject.transform.Find("WallMask");
            var mask = trs.GetComponent<SpriteMask>();
            mask.sprite = wallSprite;
        }
    }

    public virtual void setRoomComponentActive(bool p_active)
    {
        if (m_roomComponentObject)
        {
            m_roomComponentObject.SetActive(p_active);
        }
    }

    //call BEFORE player is instantiated.
    public virtual void OnAwake()
    {
    }

    //called AFTER player is instantiated.
    public virtual void OnStart()
    {
    }

    public virtual IEnumerator Load()
    {
        yield break;
    }

    private void Update()
    {
        // Subclasses receive GameTime.delta, not Unity's frame delta.
        update(GameTime.delta);
    }

    protected virtual void update(float p_delta)
    {
    }

    #region FloorHeights

    /// <summary>
    /// Pool group ids that NormalRoom's clearing routines skip.
    /// </summary>
    public static List<EntityType> DestroyExceptions = new List<EntityType>()
    {
        EntityType.BOSS,
        EntityType.PLAYER,
        EntityType.PICKUP,
        EntityType.DONT_DESTROY_ON_LOAD
    };



    void initializeFloorHeights()
    {
        // Offset a little higher than the floor, so the raycast doesn't collide with multiple floors for incorrect position calculations.
        m_floorRaycastPoints = new List<float> { FLOOR_1, FLOOR_2, FLOOR_3, FLOOR_4 };

        m_floorHeights = new List<float>();

        for (int i = 0; i < m_floorRaycastPoints.Count; i++)
        {
            m_floorHeights.Add(getFloorYPosRaycast(i));
        }

        ceilingTop = 3.53125f;
    }

    public float getFloorYPosRaycast(int p_floor)
    {
        // Casts 1.5 units down from x = 0. For example, floor index 1 searches from y = -1 to
        // -2.5. A miss returns 0.
        RaycastHit2D hit = Physics2D.Raycast(new Vector2(0f, m_floorRaycastPoints[p_floor]), Vector2.down, 1.5f, m_tileLayer);
        if (hit.transform != null)
        {
            return hit.point.y;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// A negative index is clamped to 0. Any index of 4 or more returns ceilingTop, so
    /// getFloorYPos(4) gives 3.53125.
    /// </summary>
    public float getFloorYPos(int p_floor)
    {
        if (p_floor < 0)
        {
            p_floor = 0;
        }

        if (p_floor >= m_floorHeights.Count)
        {
            return ceilingTop;
        }

        return m_floorHeights[p_floor];
    }

    /// <summary>
    /// Each boundary sits half a unit below the surface of floors 1 to 3. If floor 1's surface is
    /// at -1.25, then y = -1.6 maps to floor 1 and y = -1.8 to floor 0.
    /// </summary>
    public int getCurrentFloor(float y)
    {
        if (y < getFloorYPos(1) - 0.5f)
        {
            return 0;
        }
        else if (y >= getFloorYPos(1) - 0.5f && y < getFloorYPos(2) - 0.5f)
        {
            return 1;
        }
        else if (y >= getFloorYPos(2) - 0.5f && y < getFloorYPos(3) - 0.5f)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    #endregion

    public virtual Vector2 getRandomPoint()
    {
        float xPoint = UnityEngine.Random.Range(-2f, 2f);
        // The y range runs from the floor 0 surface to half a unit above the floor 3 surface.
        float yPoint = UnityEngine.Random.Range(getFloorYPos(0), getFloorYPos(3) + 0.5f);

        return new Vector2(xPoint, yPoint);
    }

    /// <summary>
    /// Spawns from the NONE pool group, which the clearing routines despawn outright.
    /// </summary>
    public Transform Spawn(string _name)
    {
        var poolGroup = PoolController.GetPool(EntityType.NONE);
        var trs = poolGroup.Spawn<Transform>(_name);

        return trs;
    }

    public T Spawn<T>(EntityType _type, string _name, bool _killOnPlayerDeath = true, bool _initialize = true, bool ignore = false) where T : Entity
    {
        PoolGroup poolGroup = PoolController.GetPool(_type);
        T entity = null;

        entity = poolGroup.Spawn<T>(_name);

        if (_initialize)
        {
            entity.initialize();
        }

        // Enemies and bosses without bestiary data get a GDEBestiaryData keyed by the spawn name,
        // unless their damager belongs to the player team. The as-cast expects these types to be
        // EnemyEntity.
        if (_type == EntityType.ENEMY || _type == EntityType.BOSS)
        {
            var characterEntity = entity as EnemyEntity;
            if (characterEntity.bestiaryData == null)
            {
                if (characterEntity.damager == null || characterEntity.damager.team != Team.PLAYER)
                {
                    var bestiaryGDE = new GameDataEditor.GDEBestiaryData(_name);
                    characterEntity.setBeastiaryData(bestiaryGDE);
                }
            }
        }
        // Assigned after initialize, so the caller's value overrides anything initialize sets.
        entity.killOnPlayerDeath = _killOnPlayerDeath;

        return entity;
    }

    public virtual void OnPlayerRevived()
    {
        AudioController.UnpauseMusic();
    }

    /// <summary>
    /// Stops the pre-boss loop first. With music enabled, the intro plays and the looping boss
    /// track starts after m_bossMusicDelay seconds through a DOTween delayed call.
    /// </summary>
    public virtual void PlayBossMusic()
    {
        ReleasePreBossMusic();

        if (m_dataController.playerData.settings.musicEnabled)
        {
            AudioController.Play(m_bossIntro);
            DOVirtual.DelayedCall(m_bossMusicDelay, () =>
            {
                AudioController.PlayMusic(m_bossMusic, 0f, true); //endless loop.
            });
        }
    }

    /// <summary>
    /// Kept so ReleasePreBossMusic can stop it and return it to SoundManager. It is null when no
    /// loop is active.
    /// </summary>
    SoundInstance preBossLoop = null;
    public void PlayPreBossMusic()
    {
        // Releasing first keeps repeated calls from leaving an earlier loop playing.
        ReleasePreBossMusic();

        if (AudioController.IsSoundEnabled)
        {
            preBossLoop = SoundManager.GrabSound("Pre-Boss");
            preBossLoop.Looped = true;
            preBossLoop.Play();
        }
    }

    public void ReleasePreBossMusic()
    {
        if (preBossLoop != null)
        {
            // Looping is cleared before the stop. The sound is then returned to the SoundManager
            // and nulled, so a second call does nothing.
            preBossLoop.Looped = false;
            preBossLoop.Stop();
            SoundManager.ReleaseSound(preBossLoop);
            preBossLoop = null;
        }
    }

    public virtual void OnExitRoom()
    {
    }

    #region Callbacks

    public virtual void OnSpawnedEntity(Entity p_entity)
    {
    }

    public virtual void OnDestroyedEntity(Entity p_entity)
    {
    }

    #endregion
}

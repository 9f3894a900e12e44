/*
 * Drives the player entity. initialize reads health, speed, the flashlight and upgrade flags from
 * the shared game state. The per-tick update and Unity's Update then handle animation choice,
 * invincibility blinking, step sounds, floor clamping and a chain of trailing followers. The
 * Character's AnimationState picks each animation unless m_playingAnimationFromOutside is set;
 * landing, damage, revive and death set and clear that flag around their own animator callbacks.
 * CanBeDamaged, OnDamaged and OnDeath form the hit path, and shields, auras or a random roll can
 * absorb a hit first. Room events and applyModifications spawn familiars and attachments, which
 * the sorting methods prune and re-layer together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using PlatformerPro;
using UnityEngine;
using UnityEngine.EventSystems;
using AnimationState = PlatformerPro.AnimationState;

public partial class Player : Entity
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever Player instance woke most recently.
    /// </summary>
    public static Player Instance;
    
    /// <summary>
    /// Both events start with an empty handler, so playerDeath() and playerRevive() can be invoked
    /// directly even when nobody has subscribed.
    /// </summary>
    public event Action playerDeath = () => { };
    public event Action playerRevive = () => { };

    public const float FLAME_SPEED = 0.5f;
    /// <summary>
    /// Base movement speed. initialize and applyModifications multiply it by
    /// gameState.speedMultiplier and pass the result to the speed setter, so a multiplier of 1.5
    /// gives 4.5 for ground, physics and air movement alike.
    /// </summary>
    public const float SPEED = 3.0f;
    /// <summary>
    /// Sorting order restored when the damaged animation ends; OnDamaged raises the player to 108
    /// until then.
    /// </summary>
    public const int ORIGINAL_SORTING_ORDER = 5;
	
    [QuaneLin]
    public Transform m_pivot;

    /// <summary>
    /// Smooth time given to SmoothDamp in updateFollowers; a larger value makes followers lag
    /// further behind their targets.
    /// </summary>
    public float m_followDuration;
    /// <summary>
    /// The follower at the last list index aims straight at this point, and the others extrapolate
    /// from the followers ahead of them.
    /// </summary>
    public Transform m_followTarget;

    [QuaneLin]
    public SpriteRenderer m_item;

    [QuaneLin]
    public Transform m_deathPosition;

    [QuaneLin]
    public SpriteAnimation m_criticalSweat;

    [QuaneLin]
    public SpriteAnimation m_sugarBombExplosionEffect;

    [QuaneLin]
    public SpriteAnimation m_candyPulseExplosionEffect;

    [QuaneLin]
    public Transform m_treasureSpawnPoint;

    [QuaneLin]
    public Transform m_treasureJumpTarget;

    [QuaneLin]
    public Transform m_floorEffectParticlePrefab;

    [QuaneLin]
    public SpriteAnimation m_halo;

    [QuaneLin]
    public Goober m_gooberPrefab;

    [QuaneLin]
    public Boobat m_boobatPrefab;

    [QuaneLin]
    public Reaper m_reaperPrefab;

    [QuaneLin]
    public FireflyFamiliar m_fireflyPrefab;

    [QuaneLin]
    public TalvanixFamiliar m_talvanixPrefab;

    [QuaneLin]
    public BubbleGumShield m_bubbleGumShieldPrefab;


    [QuaneLin]
    public LuckyBreak luckyBreak;

    [QuaneLin]
    public SpriteAnimation m_bigSoulPrefab;

    [QuaneLin]
    public Bullet m_molliShockwave;

    [QuaneLin]
    public FlambeauFlame m_molliFlamePrefab;

    [QuaneLin]
    public StepSounds m_stepSounds;

    protected Reaper m_reaper;
    protected BunberFamiliar bunber;
    protected Zeke zeke;
    protected Boobat m_boobat;
    protected Goober m_goober;
    protected Mouse mouse;
    protected TalvanixFamiliar m_talvanix;
    protected FireflyFamiliar m_firefly;
    protected Hopscotch hopscotch;
    protected ValroVel valroVel;
    protected ValroVel goldenValroVel;
    protected BubbleGumShield m_bubbleGumShield;
    protected ZappyTaffy zappyTaffy;
    /// <summary>
    /// Ordered chain of followers. addFollower inserts at index 0, and the last index is the one
    /// nearest m_followTarget.
    /// </summary>
    protected List<IFollower> m_followers;
    protected Character m_character;
    /// <summary>
    /// The last AnimationState that updateAnimations acted on; it is compared with the character's
    /// current state to detect transitions. revive and the damaged callback reset it to IDLE
    /// directly.
    /// </summary>
    AnimationState m_animState;
    /// <summary>
    /// Time spent invincible so far. updateInvincibility adds to it, and every path that starts
    /// invincibility sets it back to 0 first.
    /// </summary>
    float m_invincibilityTimer;
    GroundMovement_Digital m_groundMovement;
    GroundMovement_Physics m_physicsMovement;
    AirMovement_Digital m_airMovement;
    TalvanixInput m_input;
    GameState m_gameState;
    FlashlightEntity m_flashlight;
    /// <summary>
    /// While true, updateAnimations skips its whole body, so m_animState is not updated either. The
    /// first frame after the flag clears compares the character's state against the value from
    /// before.
    /// </summary>
    bool m_playingAnimationFromOutside;
    /// <summary>
    /// Entries can become null or inactive. Every method here that loops over m_familiars or
    /// attachments first removes such entries with RemoveAll.
    /// </summary>
    List<Familiar> m_familiars;
    List<PlayerAttachment> attachments;
    /// <summary>
    /// Set true by OnEnterRoom when the current flashlight has the chain-defense charm. OnDamaged
    /// uses it with m_chainDefenceToggle to decide whether a hit breaks the chain.
    /// </summary>
    bool m_chainDefended;
    bool m_chainDefenceToggle;

    /// <summary>
    /// Ensures the frame-15 revive sound plays once, even if the frame callback reports frame 15
    /// more than once.
    /// </summary>
    bool playedContinueReviveSFX;
    /// <summary>
    /// Last non-zero normalized velocity. It keeps its value while the character stands still.
    /// </summary>
    Vector2 prevVelo;

    public override EntityType EntityType {
        get {
            return EntityType.PLAYER;
        }
    }
    
    public Goober goober {
        get {
            return m_goober;
        }
        set {
            m_goober = value;
        }
    }

    public Boobat boobat {
        get {
            return m_boobat;
        }
        set {
            m_boobat = value;
        }
    }

    public Hopscotch Hopscotch
    {
        get { return hopscotch; }
    }

    public Vector2 center {
        get {
            return m_pivot.position;
        }
    }
    
    public FlashlightEntity flashlight {
        get {
            return m_flashlight;
        }
    }
    
    public GameController gameController {
        get {
            return m_gameController;
        }
    }
    
    public bool playingAnimationFromOutside {
        get { 
            return m_playingAnimationFromOutside;
        }
        set {
            m_playingAnimationFromOutside = value;
        }
    }
    
    public Character character {
        get {
            return m_character;
        }
    }
    
    /// <summary>
    /// The getter reads the Character's last faced direction. The setter pushes the value to input,
    /// both ground movements and the renderer's x scale, so it is meant to be 1 or -1.
    /// </summary>
    public int facingDireciton {
        get {
            return m_character.LastFacedDirection;
        }
        set {
            this.input.horizontalDirection = value;
            this.groundMovement.resetFacingDirection(value);
            this.physicsMovement.resetFacingDirection(value);
            m_renderer.transform.localScale = new Vector3(value, 1, 1);
        }
    }
    
    /// <summary>
    /// Reads physics maxSpeed when the game state is slippery, and digital ground speed otherwise.
    /// Writing sets the same value on the digital, physics and air movements, so the reading stays
    /// consistent whichever is active.
    /// </summary>
    public float speed {
        get {
            return m_gameController.gameState.slippery ? physicsMovement.maxSpeed : groundMovement.speed;
        }
        set {
            groundMovement.speed = value;
            physicsMovement.maxSpeed = value;
            airMovement.airSpeed = value;
        }
    }
    
    /// <summary>
    /// Found among the children on first access and cached; the other movement and input properties
    /// below work the same way.
    /// </summary>
    public GroundMovement_Digital groundMovement {
        get {
            if (m_groundMovement == null) {
                m_groundMovement = GetComponentInChildren<GroundMovement_Digital>();
            }
            return m_groundMovement;
        }
    }
    
    public GroundMovement_Physics physicsMovement {
        get {
            if (m_physicsMovement == null) {
                m_physicsMovement = GetComponentInChildren<GroundMovement_Physics>();
            }
            return m_physicsMovement;
        }
    }
    
    public AirMovement_Digital airMovement {
        get {
            if (m_airMovement == null) {
                m_airMovement = GetComponentInChildren<AirMovement_Digital>();
            }
            return m_airMovement;
        }
    }
    
    public TalvanixInput input {
        get {
            if (m_input == null) {
                m_input = GetComponentInChildren<TalvanixInput>();
            }
            return m_input;
        }
    }
    
    /// <summary>
    /// Not cached, so every read searches the children again.
    /// </summary>
    public UnitySpriteDirectionFacer dirFacer {
        get {
            return GetComponentInChildren<UnitySpriteDirectionFacer>();
        }
    }
    
    public bool IsInputPending {
        get {
            // True while either jump or action reports ButtonState.DOWN on the current input.
            return input.JumpButton == ButtonState.DOWN || input.ActionButton == ButtonState.DOWN;
        }
    }
    
    void Awake()
    {
        // Runs when Unity creates the component, so Instance is available before initialize is
        // called.
        Instance = this;
    }

    /// <summary>
    /// Order matters here. m_gameState is cached before health is set, health is set before the HUD
    /// heart container binds to it, and changeFlashlight creates m_flashlight before
    /// applyModifications calls into it.
    /// </summary>
    public override void initialize() 
    {
        base.initialize ();
        
        m_character = GetComponent<Character>();
        m_familiars = new List<Familiar>();
        m_followers = new List<IFollower>();
        attachments = new List<PlayerAttachment>();
        m_animator.Play("idle");
        luckyBreak.Initialize();
        TomUtils.SetActive(luckyBreak, false);
        m_shadowPixelOffset = 3;
        m_shadowSortingOffset = 2;
        
        m_gameState = m_gameController.gameState;
        // Until the gameplay tutorial is finished, the player gets a fixed 6 max and current
        // health and no armor. Afterwards all three come from the saved game state.
        if(!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            m_health.maxHealth = 6;
            m_health.currentHealth = m_health.maxHealth;
            m_health.currentArmor = 0;
        }
        else
        {
            m_health.maxHealth = m_gameState.maxHp;
            m_health.currentHealth = m_gameState.hp;
            m_health.currentArmor = m_gameState.shp;
        }

        // Lets the animator keep advancing while the game is in the continue and revive states.
        m_animator.shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = true;
        m_animator.shouldUpdateInStates[StateDefinition.GAME_REVIVE] = true;
        
        m_gameHud.m_heartContainer.setHealth(m_health);
        
        // Applies SPEED scaled by the run's speed multiplier to all three movement components
        // through the speed setter.
        speed = SPEED * m_gameState.speedMultiplier;
        
        m_stepSounds.inititalize(this);
        
        // Starts hidden; Update turns it on later from health and armor.
        setCriticalSweatActive(false);
        
        changeFlashlight(m_gameState.currentFlashlight);

        // Also runs each time upgrades change. Here it sets resistances, the meter type, movement
        // mode, halo, familiars and pickups for the first time.
        applyModifications();
        
    }

    /// <summary>
    /// Builds the list of prefab names and instance counts to preload, based on active upgrades.
    /// With only the shockwave charm the result is the floor effect with 3 and the shockwave with
    /// 4; the flashlight's own non-null list is appended last.
    /// </summary>
    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        var dependencies = new List<EntityPrefabDependency>();
        // Always listed, because jump, landing and a few spawns place this effect whatever
        // upgrades are active.
        dependencies.Add(new EntityPrefabDependency(m_floorEffectParticlePrefab.name, 3));
        if(m_gameController.gameState.sugarBombGauge)
        {
            dependencies.Add(new EntityPrefabDependency("SugarBomb", 3));
        }
        if(m_gameController.gameState.candyBurstGauge)
        {
            dependencies.Add(new EntityPrefabDependency("CandyBurstProjectile", 8));
        }
        if(m_gameController.gameState.hasShockwaveCharm)
        {
            dependencies.Add(new EntityPrefabDependency(m_molliShockwave.name, 4));
        }
        if(m_gameController.gameState.dropEmberStepCount > 0)
        {
            dependencies.Add(new EntityPrefabDependency(m_molliFlamePrefab.name, 5));
        }
        if(gameController.gameState.spicyFeet)
        {
            dependencies.Add(new EntityPrefabDependency("MagmaWall", 5));
        }
        if(gameController.gameState.talvanixSpawn)
        {
            dependencies.Add(new EntityPrefabDependency(m_talvanixPrefab.name, 1));
        }
        if(gameController.gameState.zekeSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("Zeke", 1));
        }
        if(gameController.gameState.boobatSpawn)
        {
            dependencies.Add(new EntityPrefabDependency(m_boobatPrefab.name, 1));
        }
        if(gameController.gameState.bunberSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("BunberFamiliar", 1));
        }
        if(gameController.gameState.gooberSpawn)
        {
            dependencies.Add(new EntityPrefabDependency(m_gooberPrefab.name, 1));
        }
        if(gameController.gameState.reaperSpawn)
        {
            dependencies.Add(new EntityPrefabDependency(m_reaperPrefab.name, 1));
        }
        if(gameController.gameState.fireflySpawn)
        {
            dependencies.Add(new EntityPrefabDependency(m_fireflyPrefab.name, 1));
        }
        if(gameController.gameState.hopscotchSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("Hopscotch", 1));
        }
        if(gameController.gameState.bubbleGumShield)
        {
            dependencies.Add(new EntityPrefabDependency(m_bubbleGumShieldPrefab.name, 1));
        }
        if(gameController.gameState.zappyMolli)
        {
            dependencies.Add(new EntityPrefabDependency("ZappyTaffy", 1));
        }
        if(gameController.gameState.flashlightsDestroyProjectiles)
        {
            dependencies.Add(new EntityPrefabDependency("ClashEffect", 5));
        }
        if(gameController.gameState.noDamagePercent > 0)
        {
            dependencies.Add(new EntityPrefabDependency("EctoplasmPhysicsBody", 4));
        }
        if(gameController.gameState.mousseSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("Mouse", 1));
        }
        if(gameController.gameState.valroVelSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("ValroVel", 1));
        }
        if(gameController.gameState.goldenValroVelSpawn)
        {
            dependencies.Add(new EntityPrefabDependency("GoldenValroVel", 1));
        }
        // Uses Unity's object-to-bool conversion, so a missing or destroyed flashlight adds
        // nothing.
        if(flashlight)
        {
            var l = flashlight.GetPrefabDependencies();
            if(l != null)
            {
                dependencies.AddRange(l);
            }
        }
        return dependencies;
    }

    public void updateHealthAnimated()
    {
        // Skipped when there is no HUD, as in OnHeal below.
        if(m_gameHud)
        {
            m_gameHud.m_heartContainer.updateHealthAnimated();
        }
    }
    
    public void OnHeal(int hearts, int soulHearts)
    {
        if(m_gameHud)
        {
            m_gameHud.m_heartContainer.OnHeal(hearts, soulHearts);
        }
    }

    /// <summary>
    /// Returns the player to idle with a white tint. It recolors the shadow and sets its alpha to
    /// GLOBAL_SHADOW_ALPHA, or skips that when there is no shadow.
    /// </summary>
    public void setupForRoomEntrance()
    {
        m_animator.Play("idle");
        m_renderer.color = Color.white;
        if(m_shadow != null)
        {
            var v = m_shadow.GetComponent<SpriteRenderer>();
            var c = ColorUtils.ToColor("#04001e");
            c.a = GLOBAL_SHADOW_ALPHA;
            v.color = c;
        }
    }
    
    public void hideFlashlight()
    {
        m_flashlight.setActive(false);
    }
    
    public void showFlashlight()
    {
        m_flashlight.setActive(true);
    }

    /// <summary>
    /// Per-tick logic with the given delta. Animation is chosen first, then invincibility blinking,
    /// then step sounds.
    /// </summary>
    public override void update(float p_deltaTime)
    {
        updateAnimations();
        updateInvincibility(p_deltaTime);
        updateSteps();
    }

    /// <summary>
    /// Starts animations in response to changes in the Character's AnimationState.
    /// </summary>
    public void updateAnimations()
    {
        // Acts only on a state change, and only when no externally driven animation holds the
        // animator.
        if(m_animState != character.AnimationState && !m_playingAnimationFromOutside)
        {
            // Landings are checked before m_animState is overwritten, because land reads
            // m_animState to see whether the player was falling; only a FALL landing triggers
            // shockwaves and spicy feet. Only landings into WALK or IDLE_ALT0 call land. Example:
            // FALL to WALK with the shockwave charm plays the land animation, spawns two
            // shockwaves, and plays the run animation from land's callback.
            if(m_animState == AnimationState.AIRBORNE && character.AnimationState == AnimationState.WALK)
            {
                land(m_flashlight.runAnimation);
            }
            if(m_animState == AnimationState.AIRBORNE && character.AnimationState == AnimationState.IDLE_ALT0)
            {
                land("idle-wall");
            }
            if(m_animState == AnimationState.FALL && character.AnimationState == AnimationState.WALK)
            {
                land(m_flashlight.runAnimation);
            }
            if(m_animState == AnimationState.FALL && character.AnimationState == AnimationState.IDLE_ALT0)
            {
                land("idle-wall");
            }

            // Recorded even when land ran, so the next frame does not see the same transition
            // again.
            m_animState = character.AnimationState;

            // Checked again because land sets the flag to true. After a landing the switch is
            // skipped, and land's completion callback starts the follow-up animation.
            if(!m_playingAnimationFromOutside)
            {
                switch(m_animState)
                {
                    case AnimationState.IDLE:
                        m_animator.Play(m_flashlight.idleAnimation);
                        break;
                    case AnimationState.IDLE_ALT0:
                        m_animator.Play("idle-wall");
                        break;
                    case AnimationState.WALK:
                        m_animator.Play(m_flashlight.runAnimation);
                        break;
                    case AnimationState.JUMP:
                        AudioController.Play("Jump");
                        // Dust is placed at the player's x on the height of the floor the player
                        // is on, not at the player's own height.
                        var fx = m_gameController.currentRoom.Spawn(m_floorEffectParticlePrefab.name);
                        fx.position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
                        // Switches to the rising animation after the launch finishes, unless the
                        // state has moved on from JUMP or an outside animation took over in the
                        // meantime.
                        m_animator.Play("jump-launch", () => 
                        {
                            if(m_animState == AnimationState.JUMP && !m_playingAnimationFromOutside)
                            {
                                m_animator.Play(m_flashlight.risingAnimation);
                            }
                        });
                        break;
                    case AnimationState.AIRBORNE:
                        m_animator.Play(m_flashlight.risingAnimation);
                        break;
                    case AnimationState.FALL:
                        m_animator.Play(m_flashlight.fallAnimation);
                        break;
                    case AnimationState.SLIDE:
                        m_animator.Play("slide");
                        break;
                    case AnimationState.SLIDE_DIR_CHANGE:
                        m_animator.Play("slide");
                        break;
                }
            }
        }
    }
    
    /// <summary>
    /// Takes over the animator for the landing. It spawns dust, plays a sound, applies fall-only
    /// effects, and then plays nextAnim from the completion callback.
    /// </summary>
    void land(string nextAnim)
    {
        m_playingAnimationFromOutside = true;
        var fx = m_gameController.currentRoom.Spawn(m_floorEffectParticlePrefab.name);
        fx.position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
        AudioController.Play("Land");
        
        if(m_gameController.gameState.hasShockwaveCharm && m_animState == AnimationState.FALL)
        {
            spawnShockWaves();
        }

        if(m_gameController.gameState.spicyFeet && m_animState == AnimationState.FALL)
        {
            spawnSpicyFeetHazard();
        }
        
        m_animator.Play(m_flashlight.landAnimation, ()=>
        {
            // If the animator is no longer on the landing animation, the callback returns without
            // clearing the flag, leaving control with whatever replaced it.
            if(!m_animator.CurrentAnimationName.Equals(m_flashlight.landAnimation))
            {
                return;
            }
            m_playingAnimationFromOutside = false;
            // When m_player has no health and no armor left, the flag is cleared but no follow-up
            // animation starts.
            if(m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
            {
                return;
            }
            if(!m_playingAnimationFromOutside)
            {
                m_animator.Play(nextAnim);
            }
        });
    }
    
    /// <summary>
    /// While invincible, the renderer, shadow and flashlight are hidden when frameCount % 4 is 1, 2
    /// or 3 and shown when it is 0, which makes the player blink. Invincibility ends once the
    /// accumulated delta reaches gameState.invincibilityTimeMultiplier; with 1.0 and a delta of
    /// 1/60, that is the 60th tick. The timer is not reset here.
    /// </summary>
    public void updateInvincibility(float p_delta)
    {
        if(m_health.invincible)
        {
            if(GameTime.frameCount % 4 > 0)
            {
                m_renderer.enabled = false;
                m_shadow.gameObject.SetActive(false);
                m_flashlight.setActive(false);
            }
            else
            {
                m_renderer.enabled = true;
                m_shadow.gameObject.SetActive(true);
                m_flashlight.setActive(true);
            }

            m_invincibilityTimer += p_delta;
            GameState gameState = m_gameController.gameState;
            if( m_invincibilityTimer >= gameState.invincibilityTimeMultiplier )
            {
                // The end of invincibility restores visibility and re-enables the hitbox that
                // OnDamaged turned off.
                m_renderer.enabled = true;
                m_health.invincible = false;
                m_hitBox.active = true;
                m_shadow.gameObject.SetActive(true);
                m_flashlight.setActive(true);
            }
        }
    }
    
    /// <summary>
    /// Ends invincibility at once and undoes every visual and hitbox change that blinking or
    /// OnDamaged may have left.
    /// </summary>
    public void cancelInvincibility()
    {
        m_invincibilityTimer = 0.0f;
        m_renderer.enabled = true;
        m_health.invincible = false;
        m_hitBox.active = true;
        m_shadow.gameObject.SetActive(true);
        m_flashlight.setActive(true);
    }
    
    public void stopImmediate()
    {
        character.SetVelocityX( 0 );
    }
    
    /// <summary>
    /// Acts only when the state actually changes, so Update can call it every frame without
    /// restarting the sweat animation.
    /// </summary>
    public void setCriticalSweatActive(bool p_active)
    {
        if(m_criticalSweat.gameObject.activeSelf != p_active)
        {
            m_criticalSweat.gameObject.SetActive(p_active);
            if(p_active)
            {
                m_criticalSweat.Play("sweat");
            }
        }
    }
    
    /// <summary>
    /// Moves the player and flashlight to the UI layer. Familiars are restyled only when
    /// sortInFront is true, while attachments are always moved, so a shield or aura stays with the
    /// sprite.
    /// </summary>
    public void setToForeground(bool sortInFront)
    {
        sortingLayer = "UI";
        m_flashlight.setSortingLayer("UI");
        
        m_familiars.RemoveAll(x => x == null || !x.active);
        
        if(sortInFront)
        {
            for(int i = 0; i < m_familiars.Count; ++i)
            {
                m_familiars[i].setToForeground();
            }
        }
        
        attachments.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < attachments.Count; ++i)
        {
            attachments[i].setToForeground();
        }
    }
    
    /// <summary>
    /// Same pattern as setToForeground, but for the Default-Midground layer. OnDeath calls it with
    /// false, so the familiars it is about to despawn keep their layer.
    /// </summary>
    public void setToMidGround(bool sortInFront)
    {
        sortingLayer = "Default-Midground";
        m_flashlight.setSortingLayer("Default-Midground");
        
        m_familiars.RemoveAll(x => x == null || !x.active);
        
        if(sortInFront)
        {
            for(int i = 0; i < m_familiars.Count; ++i)
            {
                m_familiars[i].setToMidground();
            }
        }
        
        attachments.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < attachments.Count; ++i)
        {
            attachments[i].setToMidground();
        }
    }
    
    /// <summary>
    /// Same pattern for the Default layer. OnEnterRoom and OnGameStart call it with true so that
    /// familiars return as well.
    /// </summary>
    public void setToDefaultLayer(bool sortInFront)
    {
        sortingLayer = "Default";
        m_flashlight.setSortingLayer("Default");
        
        m_familiars.RemoveAll(x => x == null || !x.active);
        
        if(sortInFront)
        {
            for(int i = 0; i < m_familiars.Count; ++i)
            {
                m_familiars[i].setToDefaultLayer();
            }
        }
        
        attachments.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < attachments.Count; ++i)
        {
            attachments[i].setToDefaultLayer();
        }
    }
    
    /// <summary>
    /// Puts the player at order -1 and the flashlight at -2, so the flashlight draws behind.
    /// Attachments go to -1 plus their offset, so an offset of 2 gives 1. Familiars, when included,
    /// are all set to -1 without offsets.
    /// </summary>
    public void setToBackLayer(bool setFamiliars)
    {
        sortingLayer = "Default";
        sortingOrder = -1;
        m_flashlight.setSortingLayer("Default");
        m_flashlight.setSortingOrder(-2);
        
        m_familiars.RemoveAll(x => x == null || !x.active);
        
        if(setFamiliars)
        {
            for(int i = 0; i < m_familiars.Count; ++i)
            {
                m_familiars[i].setToDefaultLayer();
                m_familiars[i].sortingOrder = -1;
            }
        }
        attachments.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < attachments.Count; ++i)
        {
            attachments[i].setToDefaultLayer();
            attachments[i].sortingOrder = sortingOrder + attachments[i].sortingOffset;
        }
    }
    
    /// <summary>
    /// The flashlight goes to p_order - 1 so it stays just behind the player. Attachments always
    /// follow at p_order plus their sortingOffset, and familiars do when p_setFamiliars is true.
    /// Example: 108 from OnDamaged puts the flashlight at 107 and an attachment with offset 1 at
    /// 109.
    /// </summary>
    public void setSortingOrder(int p_order, bool p_setFamiliars)
    {
        sortingOrder = p_order;
        m_flashlight.setSortingOrder(p_order - 1);
        
        attachments.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < attachments.Count; ++i)
        {
            attachments[i].sortingOrder = p_order + attachments[i].sortingOffset;
        }
        if(p_setFamiliars)
        {
            m_familiars.RemoveAll(x => x == null || !x.active);
            for(int i = 0; i < m_familiars.Count; ++i)
            {
                m_familiars[i].sortingOrder = p_order + m_familiars[i].sortingOffset;
            }
        }
    }
    
    /// <summary>
    /// Unity's per-frame callback. It runs every rendered frame alongside base.Update, separately
    /// from the game-driven update, so the visual fixes below apply in every state.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        
        // Outside GAME_UPDATE, a blinking invincible player is forced visible along with its
        // shadow. The flashlight is shown again only in the paused, countdown and boss intro or
        // defeat states listed below.
        if(m_health != null && m_health.invincible && m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            m_renderer.enabled = true;
            TomUtils.SetActive(m_shadow, true);
            if((m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD || 
                m_stateController.currentState == StateDefinition.GAME_PAUSE || 
                m_stateController.currentState == StateDefinition.GAME_BOSS_INCOMING ||
                m_stateController.currentState == StateDefinition.GAME_COUNT_DOWN ||
                m_stateController.currentState == StateDefinition.GAME_COUNT_DOWN_CC)
                )
            {
                m_flashlight.setActive(true);
            }
        }
        
        if(m_health != null && m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            // Sweat shows when health plus armor is 1 to 4. For example, 3 health and 1 armor is 4
            // and shows it; 5 or 0 hides it.
            setCriticalSweatActive(m_health.currentHealth + m_health.currentArmor <= 4 &&
                m_health.currentHealth + m_health.currentArmor > 0);
        }
        
        if(m_halo && TomUtils.isActive(m_halo))
        {
            // The halo follows the player's current layer at one order above, so it draws on top
            // of the sprite after any layer change.
            m_halo.renderer.sortingLayerName = sortingLayer;
            m_halo.renderer.sortingOrder = sortingOrder + 1;
        }

        if(m_gameController.currentRoom != null)
        {
            // Clamps the player to the height of floor 0 so it never ends up below the room's
            // lowest floor.
            if(position.y < m_gameController.currentRoom.getFloorYPos(0))
            {
                position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(0));
            }
        }
        
        if(m_renderer && m_item && TomUtils.isActive(m_item))
        {
            if(m_renderer.transform.localScale.x < 0)
            {
                m_item.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                m_item.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        
        // Advanced with GameTime.delta every frame rather than with the tick delta passed to
        // update.
        updateFollowers(GameTime.delta);
    }

    public void updateSteps()
    {
        m_stepSounds.update();
    }
    
    /// <summary>
    /// Casts a ray from the current mouse position through the current EventSystem's raycasters,
    /// and returns true when anything is hit.
    /// </summary>
    bool isPointerOverUIObject() {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    
    /// <summary>
    /// Clears the dead flag on saved progress, refills health and re-enables the hitbox. With
    /// maxHealth 0 it grants 12 armor, reported to the HUD as soul hearts. Otherwise it reports the
    /// full health as a heart heal.
    /// </summary>
    public override void revive()
    {
        m_dataController.SetGameProgressDead(false);
        m_health.currentHealth = m_health.maxHealth;
        m_hitBox.active = true;
        if(m_health.maxHealth == 0)
        {
            m_health.currentArmor = 12;
            OnHeal(0, m_health.currentArmor);
        }
        else
        {
            OnHeal(m_health.currentHealth, 0);
        }
        
        // The player starts the revive invincible and damaging, with the flashlight hidden. It
        // holds the animator until frame 60, and m_animState is set to IDLE so the next state
        // change is seen as a transition.
        m_flashlight.setActive(false);
        m_animState = AnimationState.IDLE;
        m_playingAnimationFromOutside = true;
        m_invincibilityTimer = 0.0f;
        m_health.invincible = true;
        m_flashlight.setDamager(true);
        m_flashlight.OnPlayerRevive();
        playedContinueReviveSFX = false;
        // The callback receives the animation's current frame. It does nothing if another
        // animation has replaced revive.
        m_animator.Play("revive", frame =>
        {
            if(!m_animator.CurrentAnimationName.Equals("revive"))
            {
                return;
            }
            if(frame == 15 && !playedContinueReviveSFX)
            {
                playedContinueReviveSFX = true;
                AudioController.Play("ContinueRevive");
            }
            // Frames 24 to 35 each flash one screen color in a fixed sequence, and frame 36 stops
            // the flashing.
            if(frame == 24)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#b34ceb"));
            }
            if(frame == 25)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
            }
            if(frame == 26)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
            }
            if(frame == 27)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#b34ceb"));
            }
            if(frame == 28)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
            }
            if(frame == 29)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
            }
            if(frame == 30)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#b34ceb"));
            }
            if(frame == 31)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
            }
            if(frame == 32)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
            }
            if(frame == 33)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
            }
            if(frame == 34)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#ffffff"));
            }
            if(frame == 35)
            {
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fd87b8"));
            }
            if(frame == 36)
            {
                m_effectsController.StopScreenFlash();
            }
            // At frame 60 the revive releases the animator, shakes the screen, and clears a
            // NormalRoom's spawned entities. It then fires playerRevive and runs OnEnterRoom again
            // to restore the hitbox, flashlight, meter, halo and familiars. Talvanix is spawned
            // separately because OnEnterRoom does not spawn it.
            if(frame == 60)
            {
                m_playingAnimationFromOutside = false;
                m_effectsController.ScreenShake(1.0f);
                var normalRoom = m_gameController.currentRoom as NormalRoom;
                if(normalRoom)
                {
                    normalRoom.DespawnAll();
                }
                playerRevive();
                OnEnterRoom();
                if(m_gameController.gameState.talvanixSpawn)
                {
                    spawnTalvanix();
                }
            }
        });
    }


    /// <summary>
    /// Prunes dead entries, then inserts the new follower at index 0. It becomes the tail of the
    /// chain, furthest from m_followTarget in the update order.
    /// </summary>
    public void addFollower( IFollower p_follower )
    {
        m_followers.RemoveAll(x => x == null || x.reference == null);
        m_followers.Insert(0, p_follower );
    }
    
    public bool containsFollower(IFollower p_follower)
    {
        return m_followers.Contains(p_follower);
    }
    
    /// <summary>
    /// Compares the exact runtime type of each follower's reference, so subclasses of p_type do not
    /// match.
    /// </summary>
    public bool containsFollower(Type p_type)
    {
        return m_followers.Any(x => x.reference.GetType() == p_type);
    }
    
    public bool containsFollower(string p_id)
    {
        return m_followers.Any(x => x.id == p_id);
    }

    /// <summary>
    /// Returns the first follower with a matching id, or null when none matches.
    /// </summary>
    public IFollower getFollower(string p_id)
    {
        return m_followers.Find(x => x.id == p_id);
    }

    /// <summary>
    /// Moves every follower one smoothing step toward a target derived from the follower ahead of
    /// it, and removes followers that are gone or have reached their objective.
    /// </summary>
    public void updateFollowers(float p_delta)
    {
        if(character.PreviousVelocity.magnitude > 0)
        {
            prevVelo = character.PreviousVelocity.normalized;
        }
        
        Vector2 currentVelocity = Vector2.zero;
        // Iterates backward so RemoveAt only shifts entries that have already been visited.
        for(int i = m_followers.Count - 1; i > -1; --i)
        {
            IFollower follower = m_followers[i];
            if(follower == null || follower.reference == null)
            {
                m_followers.RemoveAt(i);
            }
            else if(follower.hasFollowObjectiveBeenReached())
            {
                // The follower is notified before it is removed, so it leaves the chain the same
                // frame it reaches its objective.
                follower.followObjectiveReached();
                m_followers.RemoveAt(i);
            }
            else
            {
                Vector2 target = m_followTarget.position - (Vector3)prevVelo * i;
                // The last follower aims at m_followTarget. The second-to-last mirrors the last
                // one's offset from the point at the player's x and the target's y. Each other
                // follower continues the line through the two followers ahead of it: if i+1 is at
                // (2,0) and i+2 is at (3,0), follower i aims at (1,0).
                if(i == m_followers.Count - 1)
                {
                    target = m_followTarget.position;
                }
                else if(i == m_followers.Count - 2)
                {
                    target = m_followers[i + 1].pos + (m_followers[i + 1].pos - (Vector2)new Vector2(position.x, m_followTarget.position.y));
                }
                else
                {
                    target = m_followers[i + 1].pos + (m_followers[i + 1].pos - m_followers[i + 2].pos);
                }
                // currentVelocity starts at zero on each call and is shared by all followers in
                // the loop, so no follower keeps its own SmoothDamp velocity between frames.
                follower.pos = Vector2.SmoothDamp(follower.pos, target, ref currentVelocity, m_followDuration, Mathf.Infinity, p_delta);
            }
        }
    }

    /// <summary>
    /// Prepares the player for a new room. It restores the layer, hitbox and flashlight, arms chain
    /// defense, picks the HUD meter, shows or hides the halo, and spawns each enabled familiar or
    /// attachment. Each spawn method destroys its previous instance first, so entering many rooms
    /// does not pile up copies.
    /// </summary>
    public void OnEnterRoom()
    {
        setToDefaultLayer(true);
        
        m_hitBox.active = true;
        m_flashlight.setActive(true);
        m_flashlight.OnEnterRoom();
        var fls = m_dataController.playerData.GetFlashlightState(m_gameController.gameState.currentFlashlight);
        // Looks up the saved state for the flashlight currently equipped; only its charm list
        // decides chain defense.
        if(fls.charms.Contains(GDEItemKeys.Charm_chainDefenseCharm))
        {
            m_chainDefended = true;
            m_chainDefenceToggle = true;
        }

        // Meter priority: ectoplasm, then soul, then soul-heart when max health is 0 or below, and
        // hearts otherwise. applyModifications repeats the same order.
        if(m_gameController.gameState.ectoMeter)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.ECTOPLASM);
        }
        else if(m_gameController.gameState.soulMeter)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.SOUL);
        }
        else if(m_player.health.maxHealth <= 0)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.SOUL_HEART);
        }
        else
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.HEART);
        }

        if(m_gameController.gameState.reviveOnDeath && m_gameController.gameState.currentFlashlight != GDEItemKeys.Flashlight_KingsBeacon)
        {
            m_halo.gameObject.SetActive(true);
            m_halo.Play("idle");
        }
        else
        {
            m_halo.gameObject.SetActive(false);
        }

        if(m_gameController.gameState.gooberSpawn)
        {
            spawnGoober();
        }
        
        if(m_gameController.gameState.boobatSpawn)
        {
            spawnBoobat();
        }

        if (m_gameController.gameState.hopscotchSpawn)
        {
            spawnHopscotch();
        }

        if(m_gameController.gameState.reaperSpawn)
        {
            spawnReaper();
        }
        
        if(m_gameController.gameState.fireflySpawn)
        {
            spawnFirefly();
        }

        if(m_gameController.gameState.bubbleGumShield)
        {
            createBubbleGumShield();
        }

        if(m_gameController.gameState.zappyMolli)
        {
            createZappyTaffyAura();
        }

        if(m_gameController.gameState.bunberSpawn)
        {
            spawnBunber();
        }

        if(m_gameController.gameState.zekeSpawn)
        {
            spawnZeke();
        }

        if(m_gameController.gameState.mousseSpawn)
        {
            spawnMouse();
        }

        if (m_gameController.gameState.valroVelSpawn)
        {
            SpawnValroVel();
        }

        if (m_gameController.gameState.goldenValroVelSpawn)
        {
            SpawnGoldenValroVel();
        }
    }
    
    public void OnGameStart()
    {
        // Enables input, resets layers and hands animation back to the state-driven logic once the
        // run begins.
        input.active = true;
        setToDefaultLayer(true);
        m_flashlight.OnGameStart();
        m_playingAnimationFromOutside = false;
    }
    
    /// <summary>
    /// Familiars are destroyed here, while OnExitRoom and OnDeath only despawn them.
    /// </summary>
    public void OnBossDefeated()
    {
        m_flashlight.OnBossDefeated();
        m_familiars.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < m_familiars.Count; ++i)
        {
            m_familiars[i].destroy();
        }
    }

    public void OnExitRoom()
    {
        m_flashlight.OnExitRoom();
        m_familiars.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < m_familiars.Count; ++i)
        {
            m_familiars[i].despawn();
        }
    }

    /// <summary>
    /// Checks run in order and the first match decides. No damage outside GAME_UPDATE or from floor
    /// hazards with immunity. After that, a fully charged ZappyTaffy, a bubble gum shield with
    /// defense left, or the noDamagePercent roll can absorb the hit. Each absorbing branch starts
    /// invincibility with a zeroed timer, so the usual grace period follows.
    /// </summary>
    public override bool CanBeDamaged(DamageInfo p_damageInfo, Entity p_entity)
    {
        if(m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            return false;
        }

        if(m_gameController.gameState.floorHazardImmunity && p_damageInfo.floorHazard)
        {
            return false;
        }

        // Freezes game time with timeScale 0 and raises the player to order 15 while the shock
        // plays.
        if(zappyTaffy != null && zappyTaffy.fullyCharged)
        {
            m_invincibilityTimer = 0f;
            m_health.invincible = true;
            setSortingOrder(15, false);
            GameTime.timeScale = 0f;
            zappyTaffy.Shock();
            return false;
        }

        // Each absorbed hit calls doDamage. Once m_defense is 0 or below the shield pops, and the
        // hit is still absorbed.
        if(m_bubbleGumShield != null && m_bubbleGumShield.m_defense > 0)
        {
            m_invincibilityTimer = 0f;
            m_health.invincible = true;
            m_bubbleGumShield.doDamage();

            if(m_bubbleGumShield.m_defense <= 0)
            {
                m_bubbleGumShield.pop();
            }
            return false;
        }

        // noDamagePercent is compared directly with Random.value, so it works as a probability
        // from 0 to 1. A value of 0.25 cancels about one hit in four, and 1 or more cancels every
        // hit.
        if(gameController.gameState.noDamagePercent > 0)
        {
            float selected = UnityEngine.Random.value;
            if(selected <= gameController.gameState.noDamagePercent)
            {
                m_invincibilityTimer = 0f;
                m_health.invincible = true;
                setSortingOrder(15, false);
                GameTime.timeScale = 0f;
                luckyBreak.PlayLuckyAnimations();
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Runs after a hit is accepted. It calls base first, then holds the animator, starts
    /// invincibility with the hitbox off, and raises the player to order 108 until the damaged
    /// animation ends.
    /// </summary>
    public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
    {
        base.OnDamaged(p_damageInfo, p_entity);
        
        m_playingAnimationFromOutside = true;
        m_invincibilityTimer = 0.0f;
        m_health.invincible = true;
        m_hitBox.active = false;
        
        m_flashlight.OnPlayerDamaged(p_damageInfo, p_entity);
        
        setSortingOrder(108, false);
        m_effectsController.ScreenFlashHitEffect();
        AudioController.Play("Damage");
        // With the chain-defense charm armed, a hit at a combo above 10 keeps the chain and
        // disarms the toggle. The next hit breaks the chain and re-arms it, so the protection
        // alternates. Without the charm, every hit breaks the chain.
        if(m_chainDefended && m_chainDefenceToggle && m_gameHud.m_chainGauge.currentCombo > 10)
        {
            m_chainDefenceToggle = false;
        }
        else
        {
            m_chainDefenceToggle = m_chainDefended;
            m_gameHud.m_chainGauge.chainBreak();
        }
        // When the damaged animation ends, control returns to the state-driven logic. m_animState
        // is set to IDLE so the next frame treats the current state as a fresh transition.
        m_animator.Play("damaged", () =>
        {
            
            m_playingAnimationFromOutside = false;
            m_effectsController.StopScreenFlashHitEffect();
            setSortingOrder(ORIGINAL_SORTING_ORDER, false);
            m_animState = AnimationState.IDLE;
        });

        // Poison body deals 1 physical damage, with id "flashlight", back to the entity that
        // caused the hit, if that entity has health.
        if(m_gameController.gameState.poisonBody && p_entity && p_entity.health)
        {
            p_entity.health.damage(new DamageInfo()
            {
                id = "flashlight",
                amount = 1,
                type = DamageType.PHYSICAL,
                floorHazard = false
            }, this);
        }
    }
    
    public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
    {
        // Returns early while the death animation is already playing, so further fatal hits do not
        // restart the sequence.
        if(m_animator.CurrentAnimationName.Equals("death"))
        {
            return;
        }

        // Progress is marked dead only when revive-on-death is off; revive clears the flag again.
        if(!m_gameState.reviveOnDeath)
        {
            m_dataController.SetGameProgressDead(true);
        }

        // Subscribers are notified before familiars despawn and the death effects start.
        playerDeath();
        
        setToMidGround(false);
        m_familiars.RemoveAll(x => x == null || !x.active);
        for(int i = 0; i < m_familiars.Count; ++i)
        {
            m_familiars[i].despawn();
        }

        m_halo.gameObject.SetActive(false);
        m_renderer.enabled = true;
        m_shadow.gameObject.SetActive(true);
        
        m_effectsController.ScreenShake(2.0f);
        m_flashlight.OnPlayerDeath();
        m_playingAnimationFromOutside = true;
        m_health.invincible = true;
        m_flashlight.setDamager(false);
        
        // Counts a kill in the bestiary entry keyed by the damage id, but only when an enemy dealt
        // the blow and that entry exists.
        if(p_entity && p_damageInfo != null && p_entity is EnemyEntity)
        {
            var data = m_dataController.playerData.beastiaryData.GetBestiaryState(p_damageInfo.id);
            if(data != null)
            {
                data.timesKilledMolli++;
            }
        }
        
        AudioController.PauseMusic( 0.5f );
        AudioController.Play("DeathHit");
        AudioController.Play("DeathMusic", 1f, 0.622f);
        
        // Frame-driven death sequence. Frames 1 and 2 flash the screen, frame 3 stops the flash
        // and starts an exclusion blend fade, and frames 12, 15 and 20 play the three sequence
        // sounds, with the flashlight hidden at 12 and a shake at 20.
        m_animator.Play("death", frame =>
        {
            if(frame == 1)
            {
                m_effectsController.ScreenFlashInstant(Color.white);
            }
            
            if(frame == 2)
            {
                m_renderer.enabled = true;
                m_effectsController.ScreenFlashInstant(ColorUtils.ToColor("#fc1d73"));
            }
            
            if(frame == 3)
            {
                m_renderer.enabled = true;
                m_effectsController.StopScreenFlash();
                m_effectsController.BlendModeFade(ColorUtils.ToColor("#3c2f88"), 
                    BlendModes.BlendMode.Exclusion, 0.0f, 1f, 1f);
            }

            if(frame == 12)
            {
                m_effectsController.StopScreenFlash();
                m_renderer.enabled = true;
                AudioController.Play("DeathSeq1");
                m_flashlight.setActive(false);
            }

            if(frame == 15)
            {
                m_effectsController.StopScreenFlash();
                m_renderer.enabled = true;
                AudioController.Play("DeathSeq2");
            }

            if(frame == 20)
            {
                m_effectsController.StopScreenFlash();
                m_renderer.enabled = true;
                AudioController.Play("DeathSeq3");
                m_effectsController.ScreenShake(1.0f);
            }
        });
    }

    /// <summary>
    /// Copies the fire, poison and physical damage multipliers from the game state into the health
    /// component's table.
    /// </summary>
    public void updateResistances()
    {
        m_gameState = m_gameController.gameState;
        m_health.damageMultipliers[DamageType.FIRE] = m_gameState.fireDamageMultiplier;
        m_health.damageMultipliers[DamageType.POISON] = m_gameState.poisonDamageMultiplier;
        m_health.damageMultipliers[DamageType.PHYSICAL] = m_gameState.physicalDamageMultipler;
    }

    /// <summary>
    /// Re-applies every setting that comes from the game state; it runs from initialize and again
    /// after upgrades change. Reaper and firefly spawn only when missing, while the shield, aura,
    /// Bunber, Zeke and mouse are destroyed and recreated on every call.
    /// </summary>
    public void applyModifications()
    {
        m_gameState = m_gameController.gameState;
        updateResistances();
        m_flashlight.applyModifications();
        
        m_gameHud.heartContainer.updateHealthAnimated();

        if (m_gameController.gameState.ectoMeter)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.ECTOPLASM);
        }
        else if (m_gameController.gameState.soulMeter)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.SOUL);
        }
        else if (m_player.health.maxHealth <= 0)
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.SOUL_HEART);
        }
        else
        {
            m_gameHud.m_chainGauge.setMeterType(ChainGauge.MeterType.HEART);
        }
        
        speed = SPEED * m_gameState.speedMultiplier;
        // Slippery runs make the physics ground movement the Character's default; otherwise the
        // digital one is the default. The choice is written as that movement's index in the
        // Movements list.
        if(m_gameState.slippery)
        {
            DebugConsole.Log("I'm tryin gto setup physics movement!");
            if(m_character != null && m_character.Movements != null) {
                m_character.DefaultGroundMovementIndex = m_character.Movements.ToList().IndexOf(physicsMovement);
            }
            else {
                DebugConsole.LogWarningFormat("character = {0} movements = {1}", m_character, m_character != null ? m_character.Movements : null);
            }
        }
        else
        {
            if(m_character != null && m_character.Movements != null) {
                m_character.DefaultGroundMovementIndex = m_character.Movements.ToList().IndexOf(groundMovement);
            }
        }
        
        if(m_gameController.gameState.reviveOnDeath && m_gameController.gameState.currentFlashlight != GDEItemKeys.Flashlight_KingsBeacon)
        {
            m_halo.gameObject.SetActive(true);
            m_halo.Play("idle");
        }
        else
        {
            m_halo.gameObject.SetActive(false);
        }

        if(m_gameState.reaperSpawn && m_reaper == null)
        {
            spawnReaper();
        }

        if(m_gameState.fireflySpawn && m_firefly == null)
        {
            spawnFirefly();
        }

        if(m_gameState.bubbleGumShield)
        {
            createBubbleGumShield();
        }

        if(m_gameState.zappyMolli)
        {
            createZappyTaffyAura();
        }

        if(m_gameState.bunberSpawn)
        {
            spawnBunber();
        }

        if(m_gameState.zekeSpawn)
        {
            spawnZeke();
        }
        if(m_gameController.gameState.mousseSpawn)
        {
            spawnMouse();
        }
        
        // While the machine is enabled, a phantom token pickup selector is added to the entity
        // controller's pickup pool only if none is present. When the machine is disabled, every
        // such entry is removed.
        if(m_gameState.maltoseMachineEnabled)
        {
            if(!m_entityController.m_pickups.Any(x => x.data.Key.Equals(GDEItemKeys.Pickup_phantomToken)))
            {
                var p = new PickupSelector()
                {
                    data = new GDEPickupData(GDEItemKeys.Pickup_phantomToken),
                    gameController = m_gameController
                };
                m_entityController.m_pickups.Add(p);
            }
        }
        else
        {
            m_entityController.m_pickups.RemoveAll(x => x.data.Key == GDEItemKeys.Pickup_phantomToken);
        }
    }
    
    /// <summary>
    /// Coroutine that runs the player to the door at 3 units per second of Unity time, and snaps
    /// into place once within 0.1 units. A door 1.5 units away takes about half a second.
    /// m_playingAnimationFromOutside is still true when it finishes.
    /// </summary>
    public IEnumerator playWalkThroughDoorAnimation(Vector2 m_doorPosition)
    {
        m_playingAnimationFromOutside = true;
        m_animator.Play("run");
        float dist = float.PositiveInfinity;
        while(dist > 0.1f)
        {
            position = Vector2.MoveTowards(position, m_doorPosition, 3f * Time.deltaTime);
            dist = Vector2.Distance(position, m_doorPosition);
            yield return null;
        }
        position = m_doorPosition;
    }
    
    /// <summary>
    /// Plays the local explosion effect and hides it when it ends, then drops a SugarBomb at the
    /// player's x on the floor they stand on.
    /// </summary>
    public void playSugarBombExplosion()
    {
        TomUtils.SetActive(m_sugarBombExplosionEffect, true);
        m_sugarBombExplosionEffect.Play("explode",
            () => {
                TomUtils.SetActive(m_sugarBombExplosionEffect, false);
            }
        );
        
        Bomb p_bomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "SugarBomb", true, true);
        p_bomb.position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
    }
    
    /// <summary>
    /// Plays the burst effect, then fires four CandyBurstProjectile bullets from the pivot at speed
    /// 2, one in each direction: up, right, down and left.
    /// </summary>
    public void playCandyBurstExplosion()
    {
        TomUtils.SetActive(m_candyPulseExplosionEffect, true);
        m_candyPulseExplosionEffect.Play("explode",
            () => {
                TomUtils.SetActive(m_candyPulseExplosionEffect, false);
            }
        );
        
        Bullet p_bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "CandyBurstProjectile", true, true);
        p_bullet.position = m_pivot.position;
        p_bullet.shootDefault(2.0f, Vector2.up, false, false);

        p_bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "CandyBurstProjectile", true, true);
        p_bullet.position = m_pivot.position;
        p_bullet.shootDefault(2.0f, Vector2.right, false, false);

        p_bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "CandyBurstProjectile", true, true);
        p_bullet.position = m_pivot.position;
        p_bullet.shootDefault(2.0f, Vector2.down, false, false);

        p_bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "CandyBurstProjectile", true, true);
        p_bullet.position = m_pivot.position;
        p_bullet.shootDefault(2.0f, Vector2.left, false, false);
    }
    
    /// <summary>
    /// Destroys the current flashlight, then loads the prefab named by the data from Resources
    /// under Prefabs/Flashlights. It parents the new flashlight at the player's origin with unit
    /// scale, initializes it before applying the data, and matches the player's sorting order.
    /// </summary>
    public void changeFlashlight(string p_flashlightId)
    {
        if(m_flashlight != null)
        {
            m_flashlight.destroy();
        }
        GDEFlashlightData l_data = new GDEFlashlightData(p_flashlightId);
        GameObject l_flashlightPrefab = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Flashlights/"+l_data.prefab));
        m_flashlight = l_flashlightPrefab.GetComponent<FlashlightEntity>();
        m_flashlight.transform.SetParent(transform);
        m_flashlight.transform.localPosition = Vector2.zero;
        m_flashlight.transform.localScale = Vector3.one;
        m_flashlight.initialize();
        m_flashlight.applyFlashlight(l_data);
        m_flashlight.setSortingOrder(sortingOrder);
    }

    /// <summary>
    /// Coroutine run before a room starts; when Talvanix is enabled it spawns it and waits one
    /// second.
    /// </summary>
    public IEnumerator playAnimationsBeforeRoomStarts()
    {
        if(m_gameController.gameState.talvanixSpawn)
        {
            spawnTalvanix();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Fires two shockwaves along the floor, starting 0.25 units to either side of the player and
    /// moving outward at speed 4.
    /// </summary>
    public void spawnShockWaves()
    {
        Bullet shockWave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_molliShockwave.name, true, true);
        shockWave.position = new Vector2(position.x + 0.25f, m_gameController.currentRoom.getFloorYPos(getFloor()));
        shockWave.shootDefault(4f, Vector2.right, true, false);

        shockWave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_molliShockwave.name, true, true);
        shockWave.position = new Vector2(position.x - 0.25f, m_gameController.currentRoom.getFloorYPos(getFloor()));
        shockWave.shootDefault(4f, Vector2.left, true, false);
    }

    protected virtual void spawnSpicyFeetHazard()
    {
        TileEffect sugarWall = m_player.gameController.currentRoom.Spawn<TileEffect>(EntityType.UNDEFINED, "MagmaWall", true, true);
        // Places the magma wall just above the player, at 0.5 / 16 = 0.03125 units up, and places
        // it facing down.
        sugarWall.position = m_player.position + Vector2.up * 0.5f / 16;
        sugarWall.place(Vector2.down);
    }

    public void spawnFlame()
    {
        FlambeauFlame flame = m_gameController.currentRoom.Spawn<FlambeauFlame>(EntityType.PROJECTILE, m_molliFlamePrefab.name, true, true);
        // The flame appears 0.5 units behind the player and 0.5 up, and is shot at speed 0.5
        // moving opposite to the facing direction.
        flame.position = new Vector2(position.x - facingDireciton * 0.5f, position.y + 0.5f);
        flame.shoot(0.5f, Vector2.down, -facingDireciton);
    }

    /// <summary>
    /// Every spawn method below follows the same pattern. It destroys the previous instance, spawns
    /// a new one from the current room's pool, positions it, calls spawn and adds it to
    /// m_familiars. Talvanix appears on the player's position.
    /// </summary>
    public void spawnTalvanix()
    {
        if(m_talvanix) {
            m_talvanix.destroy();
        }
        m_talvanix = m_gameController.currentRoom.Spawn<TalvanixFamiliar>(EntityType.FAMILIAR, m_talvanixPrefab.name, false, true);
        m_talvanix.position = position;
        m_talvanix.spawn();
        m_familiars.Add(m_talvanix);
    }

    public void spawnGoober()
    {
        if(m_goober != null)
        {
            m_goober.destroy();
        }
        m_goober = m_gameController.currentRoom.Spawn<Goober>(EntityType.FAMILIAR, m_gooberPrefab.name, false, true);
        // Spawns half a unit behind the player on the current floor; facing right at x = 4, that
        // is x = 3.5.
        m_goober.position = new Vector2(position.x - 0.5f * facingDireciton, m_gameController.currentRoom.getFloorYPos(getFloor()));
        m_goober.spawn();
        m_familiars.Add(m_goober);
    }
    
    public void spawnBoobat()
    {
        if(m_boobat != null)
        {
            m_boobat.destroy();
        }
        m_boobat = m_gameController.currentRoom.Spawn<Boobat>(EntityType.FAMILIAR, m_boobatPrefab.name, false, true);
        m_boobat.position = m_boobat.getPositionNextToMolli();
        // Face the player: scale 1 when the player is to the right of the spawn point, and -1
        // otherwise.
        m_boobat.scaleX = position.x > m_boobat.position.x ? 1 : -1;
        m_boobat.spawn();
        m_familiars.Add(m_boobat);
    }

    public void spawnHopscotch()
    {
        if (hopscotch != null)
        {
            hopscotch.destroy();
        }
        hopscotch = m_gameController.currentRoom.Spawn<Hopscotch>(EntityType.FAMILIAR, "Hopscotch", false, true);
        // Placed on floor 0 rather than the player's current floor.
        hopscotch.position = new Vector2(position.x - 0.5f * facingDireciton, m_gameController.currentRoom.getFloorYPos(0));
        hopscotch.spawn();
        m_familiars.Add(hopscotch);
    }

    public void spawnReaper()
    {
        if(m_reaper != null)
        {
            m_reaper.destroy();
        }
        m_reaper = m_gameController.currentRoom.Spawn<Reaper>(EntityType.FAMILIAR, m_reaperPrefab.name, false, true);
        m_reaper.position = m_reaper.getPlayerOffsetPoint();
        m_reaper.scaleX = position.x > m_reaper.position.x ? 1 : -1;
        m_reaper.spawn();
        m_familiars.Add(m_reaper);
    }

    public void spawnBunber()
    {
        if(bunber != null)
        {
            bunber.destroy();
        }
        bunber = m_gameController.currentRoom.Spawn<BunberFamiliar>(EntityType.FAMILIAR, "BunberFamiliar", false, true);
        // Unlike the others, Bunber spawns half a unit in front of the player and then turns to
        // face back toward them.
        bunber.position = new Vector2(position.x + 0.5f * facingDireciton, m_gameController.currentRoom.getFloorYPos(getFloor()));
        bunber.scaleX = position.x > bunber.position.x ? 1 : -1;
        bunber.spawn();
        m_familiars.Add(bunber);
    }

    public void spawnZeke()
    {
        if(zeke != null)
        {
            zeke.destroy();
        }
        zeke = m_gameController.currentRoom.Spawn<Zeke>(EntityType.FAMILIAR, "Zeke", false, true);
        // Starts at the world origin; its later placement is not handled here.
        zeke.position = Vector2.zero;
        zeke.spawn();
        m_familiars.Add(zeke);
    }

    public void spawnFirefly()
    {
        if(m_firefly != null)
        {
            m_firefly.destroy();
        }
        
        m_firefly = m_gameController.currentRoom.Spawn<FireflyFamiliar>(EntityType.FAMILIAR, m_fireflyPrefab.name, false, true);

        // In treasure rooms it appears beside the player; elsewhere it starts at the world origin.
        if(m_gameController.currentRoom is TreasureRoom)
        {
            m_firefly.position = m_firefly.getPositionNextToMolli();
        }
        else
        {
            m_firefly.position = Vector2.zero;
        }
        
        m_firefly.spawn();
        m_familiars.Add(m_firefly);
    }

    public void spawnMouse()
    {
        if(mouse != null)
        {
            mouse.destroy();
        }

        mouse = m_gameController.currentRoom.Spawn<Mouse>(EntityType.FAMILIAR, "Mouse", false, true);
        // No position is set here, so placement is left to the Mouse itself.
        mouse.spawn();
        m_familiars.Add(mouse);
    }

    public void SpawnValroVel()
    {
        if(valroVel != null)
        {
            valroVel.destroy();
        }

        valroVel = m_gameController.currentRoom.Spawn<ValroVel>(EntityType.FAMILIAR, "ValroVel", false, true);
        valroVel.position = new Vector2(position.x - 0.5f * facingDireciton, m_gameController.currentRoom.getFloorYPos(getFloor()));
        valroVel.spawn();
        m_familiars.Add(valroVel);
    }

    public void SpawnGoldenValroVel()
    {
        if(goldenValroVel != null)
        {
            goldenValroVel.destroy();
        }

        goldenValroVel = m_gameController.currentRoom.Spawn<ValroVel>(EntityType.FAMILIAR, "GoldenValroVel", false, true);
        // The golden variant sits 0.25 units behind the player, closer than the regular ValroVel's
        // 0.5.
        goldenValroVel.position = new Vector2(position.x - 0.25f * facingDireciton, m_gameController.currentRoom.getFloorYPos(getFloor()));
        goldenValroVel.spawn();
        m_familiars.Add(goldenValroVel);
    }

    /// <summary>
    /// The shield is parented to the sprite renderer's transform so it moves with the sprite. Its
    /// defense comes from bubbleGumShieldHealth, and it is added to attachments so the sorting
    /// methods keep it at the player's order plus its offset.
    /// </summary>
    public void createBubbleGumShield()
    {
        if(m_bubbleGumShield != null)
        {
            m_bubbleGumShield.destroy();
        }
        m_bubbleGumShield = m_gameController.currentRoom.Spawn<BubbleGumShield>(EntityType.UNDEFINED,
            m_bubbleGumShieldPrefab.name, false, true);
        
        m_bubbleGumShield.transform.SetParent(m_renderer.transform);
        m_bubbleGumShield.position = m_renderer.transform.position;
        m_bubbleGumShield.scaleX = 1f;
        m_bubbleGumShield.m_defense = m_gameController.gameState.bubbleGumShieldHealth;
        m_bubbleGumShield.sortingOrder = sortingOrder + m_bubbleGumShield.sortingOffset;
        attachments.Add(m_bubbleGumShield);
    }

    /// <summary>
    /// Same attachment setup as the shield: parented to the sprite, sorted at the player's order
    /// plus its offset, and tracked in attachments. CanBeDamaged checks whether it is fully
    /// charged.
    /// </summary>
    public void createZappyTaffyAura()
    {
        if(zappyTaffy != null)
        {
            zappyTaffy.destroy();
        }
        zappyTaffy = m_gameController.currentRoom.Spawn<ZappyTaffy>(EntityType.UNDEFINED, "ZappyTaffy",
            false, true);
        
        zappyTaffy.transform.SetParent(m_renderer.transform);
        zappyTaffy.position = m_renderer.transform.position;
        zappyTaffy.scaleX = 1f;
        zappyTaffy.sortingOrder = sortingOrder + zappyTaffy.sortingOffset;
        attachments.Add(zappyTaffy);
    }
}

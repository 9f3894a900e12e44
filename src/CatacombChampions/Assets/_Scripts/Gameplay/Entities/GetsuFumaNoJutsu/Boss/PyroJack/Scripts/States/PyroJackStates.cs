/*
 * Runs a pumpkin-headed boss through a set of states that all share one boss object through
 * m_jack: an intro coroutine, a vine attack state, a corner wait state where only his head shows,
 * and a bomb-mine state. Each state's enter sets up animations and flags. Each update advances
 * timers or reacts to exact animator frames, so the frame numbers and animation names here must
 * match the animation data. States pass control on with changeState and a named state, or with
 * nextState. Spawned bombs go into m_jack.bombs and vine barriers into m_jack.vineBarriers, so
 * later states can explode or remove them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using BlendModes;
using DG.Tweening;

/// <summary>
/// Base for these states. It casts the generic boss to PyroJack once so subclasses can use its
/// members directly; if the boss is not a PyroJack, the 'as' cast leaves m_jack null.
/// </summary>
public class PyroJackState : BossState
{
    public PyroJack m_jack;

    public PyroJackState(BossEntity p_boss) : base(p_boss)
    {
        m_jack = m_boss as PyroJack;
    }
}

public class PyroJackIntroState : PyroJackState
{
    /// <summary>
    /// Keeps a handle on the effects controller's shared heat filter so the tween lambdas can still
    /// reach it after the coroutine has moved on.
    /// </summary>
    public CameraFilterPack_Distortion_Wave_Horizontal heatDistortion;

    public PyroJackIntroState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        base.enter();
        // Damager and hit box are switched off before the coroutine starts, so the boss can
        // neither deal nor take damage during the intro.
        m_jack.damager.active = false;
        m_jack.hitBox.active = false;
        // The coroutine runs on the boss MonoBehaviour, so it stops if that object is disabled or
        // destroyed.
        m_jack.StartCoroutine(intro());
    }

    public IEnumerator intro()
    {
        // The boss is kept at (0, -100) and is moved onto floor 2 only after the 2-second wait
        // below.
        m_jack.position = new Vector2(0, -100f);
        var room = m_gameController.currentRoom;
        
        m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#FFBD6B"), BlendMode.ColorDodge);
        heatDistortion = m_effectsController.heat;
        heatDistortion.enabled = true;
        heatDistortion.WaveIntensity = 22f;
        
        // Two ember bombs at x = -0.8 and 0.8 on floor 2 flank the spot at x = 0 where the boss
        // appears. Their 2-second explosion time matches the wait below, so he appears as they go
        // off.
        var emberBomb = room.Spawn<Bomb>(EntityType.UNDEFINED, "EmberBomb");
        emberBomb.m_explosionTime = 2f;
        emberBomb.position = new Vector2(-0.8f, room.getFloorYPos(2));

        emberBomb = room.Spawn<Bomb>(EntityType.UNDEFINED, "EmberBomb");
        emberBomb.m_explosionTime = 2f;
        emberBomb.position = new Vector2(0.8f, room.getFloorYPos(2));
        
        yield return new WaitForSeconds(2f);

        m_jack.position = new Vector2(0, room.getFloorYPos(2));

        AudioController.Play("GhostKing-Reappear");
        m_jack.animator.Play("spawn");
        // Tweens the heat wave from its current intensity down to 0 over 1 second, and disables
        // the filter only when the tween completes.
        DOTween.To(() => heatDistortion.WaveIntensity, x => heatDistortion.WaveIntensity = x, 0f, 1f).OnComplete(() => {
            heatDistortion.enabled = false;
        });
        
        // Waits for whatever length the animator reports for the animation now playing, so the
        // laugh follows the spawn animation.
        yield return new WaitForSeconds(m_jack.animator.GetCurrentAnimationLength());
        m_jack.animator.Play("laugh");
        
        // The boss health bar is only shown now, after the entrance, and its fill animates during
        // the laugh.
        m_jack.gameHud.m_bossHealthView.gameObject.SetActive(true);
        m_jack.gameHud.m_bossHealthView.animateFill();
        AudioController.Play("Jack-SpecialLaugh");

        yield return new WaitForSeconds(m_jack.animator.GetCurrentAnimationLength());
        m_jack.animator.Play("idle");

        m_gameController.currentRoom.PlayBossMusic();
        
        m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#FFBD6B"), BlendMode.ColorDodge, 1f, 0f);
        
        yield return new WaitForSeconds(1f);
        
        // Sets the intro as finished and hands control to the boss's next state; this is the only
        // exit from the intro.
        m_jack.finishedIntro = true;
        m_jack.nextState();
    }
}

/// <summary>
/// Vine attack state: the boss keeps teleporting to the side of the room away from the player. Each
/// time he points, either to spawn one vine on his own floor or vines on every other floor, and
/// after the last attack he leaves for one of two states.
/// </summary>
public class PyroJackVineTrickery : PyroJackState
{
    /// <summary>
    /// Seconds the boss stays parked between a teleport and his next appearance.
    /// </summary>
    public const float DELAY_BEFORE_SPAWN = 1.0f;

    /// <summary>
    /// Attacks left in this visit. It is set by phase on enter and lowered at frame 17 of each
    /// point animation.
    /// </summary>
    public int pendingAttacks;
    /// <summary>
    /// Counts visits for the life of this state object and is not reset in enter. It decides
    /// whether vertical bombs drop, how many drop, and which state follows.
    /// </summary>
    public int timesInVineAttackState;
    /// <summary>
    /// True while the countdown in timer runs; update ignores animator frames in the meantime.
    /// </summary>
    public bool updateSpawnTimer;
    public float timer;
    public bool multi;
    /// <summary>
    /// One-shot guards so the bubble and the vines fire once each, even when the animator reports
    /// the same frame over several updates.
    /// </summary>
    public bool shownAttackBubble;
    public bool spawnedVines;

    private bool spawnVineWalls;

    public PyroJackVineTrickery(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        // The boss stays invincible for the whole vine sequence; the corner wait state is where he
        // is made vulnerable again.
        m_jack.setInvincible(true);
        timer = 0f;
        timesInVineAttackState++;
        updateSpawnTimer = false;
        shownAttackBubble = false;
        spawnedVines = false;
        m_jack.sortingOrder = 4;

        // Phase check: at or below half health (for example 50 of 100) he makes 6 attacks and
        // spawns vine walls; at 51 of 100 he makes 4 attacks and spawns no walls.
        if (m_jack.health.currentHealth <= m_jack.health.maxHealth * 0.5f)
        {
            // 2nd phase
            pendingAttacks = 6;
            spawnVineWalls = true;
        }
        else
        {
            // 1st phase
            pendingAttacks = 4;
            spawnVineWalls = false;
        }

        if (spawnVineWalls == true)
        {
            m_jack.spawnVineWalls();
        }
        
        // Vine barriers are removed on every entry, whatever the phase.
        m_jack.despawnVineBarriers();

        // If the body is not visible, it is shown and OnAfterTeleport runs at once. Otherwise the
        // teleport animation plays first and calls OnAfterTeleport when it ends.
        if (m_jack.bodyVisible() == false)
        {
            m_jack.spriteRenderer.SetActive(true);
            OnAfterTeleport();
        }
        else
        {
            AudioController.Play("GhostKing-Disappear");
            m_jack.animator.Play("teleport", OnAfterTeleport);
        }
    }

    /// <summary>
    /// Runs after every teleport in this state, including those between attacks. From the second
    /// visit on, each call drops a fresh set of vertical bombs. It then parks the boss and starts
    /// the DELAY_BEFORE_SPAWN countdown that update uses to bring him back.
    /// </summary>
    private void OnAfterTeleport()
    {
        if (timesInVineAttackState > 1)
        {
            spawnVerticalBombs();
        }
        
        m_jack.position = new Vector2(0f, -100f);
        timer = DELAY_BEFORE_SPAWN;
        updateSpawnTimer = true;
        shownAttackBubble = false;
        spawnedVines = false;
    }

    /// <summary>
    /// Places the boss on the player's floor, on the opposite side. A player at x = 0.7 puts him at
    /// x = -1.5 with scaleX -1; a player at x = 0 or less puts him at 1.5 with scaleX 1.
    /// </summary>
    private void SpawnToAttackPosition()
    {
        var floor = m_gameController.player.getFloor();
        var xPos = m_gameController.player.position.x > 0 ? -1.5f : 1.5f;
        var yPos = m_gameController.currentRoom.getFloorYPos(floor);

        m_jack.scaleX = xPos > 0 ? 1 : -1;
        m_jack.position = new Vector2(xPos, yPos);

        // The int overload of Random.Range excludes its upper bound, so this gives 0 or 1 and
        // multi is true half the time.
        var multiChance = UnityEngine.Random.Range(0, 2);
        multi = multiChance > 0;

        if (multi == true)
        {
            AudioController.Play("Jack-SpecialLaugh");
        }
        else
        {
            AudioController.Play("Jack-NormalAttack");
        }
        m_jack.animator.Play("spawn-invincible");
    }

    /// <summary>
    /// Works in two phases. While updateSpawnTimer is set, it only counts down. After that it
    /// reacts to frames: frame 4 of spawn-invincible shows the bubble for a multi attack, frame 19
    /// switches to point, frame 6 of point spawns the vines, and frame 17 of point ends the attack.
    /// </summary>
    public override void update(float p_delta)
    {
        if (updateSpawnTimer == true)
        {
            timer -= p_delta;
            if (timer <= 0)
            {
                updateSpawnTimer = false;
                SpawnToAttackPosition();
            }
        }
        else
        {
            if (m_jack.animator.CurrentAnimationName.Equals("spawn-invincible"))
            {
                if (m_jack.animator.CurrentFrame == 4 && multi == true && shownAttackBubble == false)
                {
                    shownAttackBubble = true;
                    // The bubble is chosen by facing: scaleX > 0 means the boss stands at x = 1.5,
                    // so the right-hand bubble is used.
                    if (m_jack.scaleX > 0)
                    {
                        m_jack.hahaBubbleRight.SetActive(true);
                        m_jack.hahaBubbleRight.Play("spawn");
                    }
                    else
                    {
                        m_jack.hahaBubbleLeft.SetActive(true);
                        m_jack.hahaBubbleLeft.Play("spawn");
                    }
                } 
                else if (m_jack.animator.CurrentFrame == 19)
                {
                    m_jack.animator.Play("point");
                }
            }
            else if (m_jack.animator.CurrentAnimationName.Equals("point"))
            {
                if (m_jack.animator.CurrentFrame == 6 && spawnedVines == false)
                {
                    spawnedVines = true;
                    if (multi == true)
                    {
                        spawnMultiVine();
                    }
                    else
                    {
                        spawnVine();
                    }
                }

                // At frame 17 the attack counts as done. Either the state ends, or the boss
                // teleports away and comes back for the next attack.
                if (m_jack.animator.CurrentFrame == 17)
                {
                    if (multi == true)
                    {
                        despawnHahaBubble();
                    }
                    
                    pendingAttacks--;
                    if (pendingAttacks <= 0)
                    {
                        // Odd visits (1, 3, ...) go to the corner wait state and even visits (2,
                        // 4, ...) go to the vine assault, so the two alternate.
                        if (timesInVineAttackState % 2 == 0)
                        {
                            m_jack.changeState(PyroJack.State.VINE_ASSAULT);
                        }
                        else
                        {
                            m_jack.changeState(PyroJack.State.MOVE_TO_CORNER_AND_WAIT);
                        }
                    }
                    else
                    {
                        AudioController.Play("GhostKing-Disappear");
                        m_jack.animator.Play("teleport", OnAfterTeleport);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Spawns one vine on the boss's own floor, at x = 2.5 or -2.5 on his side. For example, a boss
    /// at -1.5 gets a vine at -2.5 with scaleX -1. moveOutDelay is set to 0.5 before startBurst is
    /// called.
    /// </summary>
    private void spawnVine()
    {
        var vine = m_gameController.currentRoom.Spawn<GiantVine>(EntityType.UNDEFINED, "GiantVineCCH");
        var floor = m_jack.getFloor();
        var xPos = m_jack.position.x > 0 ? 2.5f : -2.5f;
        var yPos = m_gameController.currentRoom.getFloorYPos(floor);
        vine.scaleX = xPos > 0 ? 1 : -1;
        vine.position = new Vector2(xPos, yPos);
        vine.moveOutDelay = 0.5f;
        vine.startBurst();
    }

    /// <summary>
    /// Walks floors 0 to 3 and skips the boss's own floor, so three vines appear at once on his
    /// side of the room.
    /// </summary>
    private void spawnMultiVine()
    {
        var jackFloor = m_jack.getFloor();

        for (int i = 0; i < 4; i++)
        {
            if (jackFloor == i)
            {
                continue;
            }

            var vine = m_gameController.currentRoom.Spawn<GiantVine>(EntityType.UNDEFINED, "GiantVineCCH");
            var xPos = m_jack.position.x > 0 ? 2.5f : -2.5f;
            var yPos = m_gameController.currentRoom.getFloorYPos(i);
            vine.scaleX = xPos > 0 ? 1 : -1;
            vine.position = new Vector2(xPos, yPos);
            vine.moveOutDelay = 0.5f;
            vine.startBurst();
        }
    }

    /// <summary>
    /// Uses the same scaleX test as update to pick the bubble, and deactivates it only after its
    /// despawn animation ends.
    /// </summary>
    private void despawnHahaBubble()
    {
        if (m_jack.scaleX > 0)
        {
            m_jack.hahaBubbleRight.Play("despawn", () =>
            {
                m_jack.hahaBubbleRight.SetActive(false);
            });
        }
        else
        {
            m_jack.hahaBubbleLeft.Play("despawn", () =>
            {
                m_jack.hahaBubbleLeft.SetActive(false);
            });
        }
    }
    /// <summary>
    /// Drops 2 pumpkin bombs, or 3 from the third visit on, onto a grid of 4 floors by 4 spots. It
    /// then sets each bomb's idle animation by whether other bombs share its spot on nearby floors.
    /// The grid lists are rebuilt here, so each call starts with an empty grid.
    /// </summary>
    public void spawnVerticalBombs(){
        m_usedFloors = new List<bool>{false, false, false, false};
        m_usedCount = new List<int>{0, 0, 0, 0};
        m_usedSpots = new List<List<Bomb>>{
            new List<Bomb>{null, null, null, null},
            new List<Bomb>{null, null, null, null},
            new List<Bomb>{null, null, null, null},
            new List<Bomb>{null, null, null, null}
        };

        var spawnedBombs = 0;
        var bombsToSpawn = 2;
        if(timesInVineAttackState > 2){
            bombsToSpawn = 3;
        }
        while(spawnedBombs < bombsToSpawn){
            spawnedBombs ++;
                
            int floor;
            int spot;
            var pumpkin = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "FirePillarPumpkinBomb");
            getRandomFloorPosition(out floor, out spot);
            // The spot index maps to x as spot - 1.5, so spots 0 to 3 land at x = -1.5, -0.5, 0.5
            // and 1.5.
            pumpkin.position = new Vector2(spot-1.5f, m_gameController.currentRoom.getFloorYPos(floor));
            m_usedSpots[floor][spot] = pumpkin;
            // Tracked in m_jack.bombs, the same list that the bomb-mine state fills.
            m_jack.bombs.Add(pumpkin);
        }

        // For each bomb it looks at the same spot one floor away, and two floors away if that is
        // empty, both above and below. Both found gives idle-middle, only below gives idle-bottom,
        // only above gives idle-top, and none clears the override. Example: bombs in spot 2 on
        // floors 0 and 1 give floor 0 idle-bottom and floor 1 idle-top.
        for(int i = 0; i < m_usedSpots.Count; i++){ //update animations
            var hasBotBomb = false;
            var hasTopBomb = false;

            for(int j = 0; j < m_usedSpots[i].Count; j++){
                if(m_usedSpots[i][j]==null){
                    continue;
                }
                // Check if theres a bomb on row below
                if(i < m_usedSpots.Count - 1){
                    hasBotBomb = m_usedSpots[i+1][j] != null;
                }
                // Check if theres a bomb on row above
                if(i > 0){
                    hasTopBomb = m_usedSpots[i-1][j] != null;
                }
                // Check two pumpkins below/above
                if(i < m_usedSpots.Count - 2 && !hasBotBomb){
                    hasBotBomb = m_usedSpots[i+2][j] != null;
                }
                // Check two pumpkins below/above
                if(i > 1 && !hasTopBomb){
                    hasTopBomb = m_usedSpots[i-2][j] != null;
                }
                // if bomb on top and bottom
                if(hasBotBomb && hasTopBomb){
                    m_usedSpots[i][j].m_useDamagerIdleAnimationOverride = true;
                    m_usedSpots[i][j].m_damagerIdleAnimationOverride = "idle-middle";
                }
                // if bomb on bottom
                else if (hasBotBomb){
                    m_usedSpots[i][j].m_useDamagerIdleAnimationOverride = true;
                    m_usedSpots[i][j].m_damagerIdleAnimationOverride = "idle-bottom";
                }
                // if bomb on top
                else if (hasTopBomb){
                    m_usedSpots[i][j].m_useDamagerIdleAnimationOverride = true;
                    m_usedSpots[i][j].m_damagerIdleAnimationOverride = "idle-top";
                }
                else{
                    m_usedSpots[i][j].m_useDamagerIdleAnimationOverride = false;
                    m_usedSpots[i][j].m_damagerIdleAnimationOverride = String.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Grid state for one spawnVerticalBombs call: whether each floor is full, how many bombs each
    /// floor holds, and the bomb at each [floor][spot].
    /// </summary>
    private List<bool> m_usedFloors;
    private List<int> m_usedCount;
    private List<List<Bomb>> m_usedSpots;

    /// <summary>
    /// Draws random floors until it finds one not marked full. A floor is marked full on its second
    /// bomb, so no floor takes more than two. It then draws random spots on that floor until it
    /// finds an empty one. The floor's count is raised as soon as the floor is chosen, before a
    /// spot is found.
    /// </summary>
    private void getRandomFloorPosition(out int floor, out int spot){
        var rand = -1;

        floor = -1;
        while(floor < 0){
            rand = UnityEngine.Random.Range(0,4);
            if(!m_usedFloors[rand]){
                floor = rand;
                m_usedCount[floor] ++;
                if(m_usedCount[floor] >= 2){ //floor is used twice
                    m_usedFloors[floor] = true; 
                }
            }
        }

        spot = -1;
        while(spot < 0){
            rand = UnityEngine.Random.Range(0,4);
            if(m_usedSpots[floor][rand]==null){
                spot = rand;
            }
        }
    }
}

/// <summary>
/// Corner wait state: the boss teleports away and becomes vulnerable. After TELEPORT_DELAY his
/// spinning head appears at x = ±1.8 on floor 0, and after WAIT_TIME seconds he moves on through
/// nextState.
/// </summary>
public class PyroJackMoveToCornerAndWaitState : PyroJackState
{
    public const float TELEPORT_DELAY = 1.0f;
    public const float WAIT_TIME = 10f;

    /// <summary>
    /// Limits the floor-1 vine barrier to one per visit; enter resets it.
    /// </summary>
    private bool spawnedVine = false;

    private bool m_isWaiting;

    private bool teleporting;
    private float teleportTimer;

    private float m_waitTimer;

    public PyroJackMoveToCornerAndWaitState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        m_isWaiting = false;
        teleporting = false;
        m_waitTimer = 0f;
        spawnedVine = false;
        AudioController.Play("GhostKing-Disappear");
        m_jack.animator.Play("teleport", OnAfterTeleport);
        
    }

    private void OnAfterTeleport()
    {
        // This call ends the invincibility set by the vine state. The head's hit box is only
        // enabled later, in OnSpawn.
        m_jack.setInvincible(false);
        m_jack.position = new Vector2(0, -100f);
        
        teleporting = true;
        teleportTimer = 0f;
    }

    /// <summary>
    /// Picks x = -1.8 or 1.8 with equal chance on floor 0. It hides the body sprite and shows the
    /// head, whose spawn animation then calls OnSpawn.
    /// </summary>
    private void OnTeleportDelay()
    {
        var multiChance = UnityEngine.Random.Range(0, 2);
        var xPos = multiChance > 0 ? -1.8f : 1.8f;
        var yPos = m_gameController.currentRoom.getFloorYPos(0);
        
        m_jack.position = new Vector2(xPos, yPos);

        m_jack.spriteRenderer.gameObject.SetActive(false);
        m_jack.head.gameObject.SetActive(true);
        
        AudioController.Play("GhostKing-Reappear");
        m_jack.head.Play("spawn", OnSpawn);
    }

    /// <summary>
    /// The wait countdown starts, and the head becomes hittable, only here. So WAIT_TIME counts
    /// from the end of the head's spawn animation.
    /// </summary>
    private void OnSpawn()
    {
        m_isWaiting = true;
        m_jack.headHitBox.active = true;
        m_jack.head.Play("spin");
    }

    /// <summary>
    /// The three checks are independent and all run on every update; the vine check works even
    /// before the head has appeared.
    /// </summary>
    public override void update(float p_delta)
    {
        if (teleporting == true)
        {
            teleportTimer += p_delta;
            if (teleportTimer >= TELEPORT_DELAY)
            {
                teleporting = false;
                OnTeleportDelay();
            }
        }

        if (m_isWaiting == true)
        {
            m_waitTimer += p_delta;
            if (m_waitTimer >= WAIT_TIME)
            {
                m_isWaiting = false;
                cancelToVineAttack();
            }
        }

        if (spawnedVine == false)
        {
            // Fires once the player is more than 0.5 below floor 1's y. For example, with floor 1
            // at y = 2 it triggers below y = 1.5. The vine stays until it is removed through
            // vineBarriers.
            if (m_gameController.player.position.y < m_gameController.currentRoom.getFloorYPos(1) - 0.5f)
            {
                spawnedVine = true;
                var vine = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "TiledVine");
                vine.despawnAfterTime = false;
                vine.spawnOnFloor(1);
                m_jack.vineBarriers.Add(vine);
            }
        }
    }

    private void cancelToVineAttack()
    {
        // Timeout path: the hit box is switched off before the head despawns, then OnDespawn hides
        // the head and calls nextState.
        m_jack.headHitBox.active = false;
        m_jack.head.Play("despawn", OnDespawn);
    }

    private void OnDespawn()
    {
        m_jack.head.gameObject.SetActive(false);
        m_jack.nextState();
    }
}

/// <summary>
/// Bomb-mine state: the head plays its damaged animation and vanishes, and the full boss appears at
/// the first point of a random formation on his side. He summons one bomb per remaining formation
/// point and laughs while vulnerable. After BOMB_EXPLOSION_TIME he explodes all tracked bombs and
/// moves on.
/// </summary>
public class PyroJackBombMineState : PyroJackState
{
    /// <summary>
    /// Used both as each bomb's explosion time and as the wait after the last bomb before
    /// explodeBombs is called.
    /// </summary>
    private const float BOMB_EXPLOSION_TIME = 5.0f;
    /// <summary>
    /// At most one bomb is spawned per update, and no sooner than this many seconds after the
    /// previous one.
    /// </summary>
    private const float PUMPKIN_SPAWN_DELAY = 0.06f;

    private Transform bombFormation;
    private bool summonBombs;
    private float currentBombSpawnTimer;
    private int bombSummonCount;
    private int currentBombCount;
    private int currentEmberBombCount;
    private bool tickCounter;
    private float waitTimer;

    private bool spawnedVine = false;

    public PyroJackBombMineState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        summonBombs = false;
        // The formation side follows the boss's x on entry: x > 0 picks a right-side formation.
        bombFormation = m_jack.position.x > 0 ? m_jack.bombFormations.getRandomRight() : m_jack.bombFormations.getRandomLeft();
        m_jack.headHitBox.active = false;
        m_jack.head.Play("damaged", OnJacksHeadDespawn);

        tickCounter = false;
        waitTimer = 0f;
        // He is invincible until frame 38 of summon-bombs, vulnerable during the laugh loop, and
        // invincible again just before the explosion.
        m_jack.setInvincible(true);
        spawnedVine = false;
    }

    public override void update(float p_delta)
    {
        if (tickCounter == true)
        {
            waitTimer += p_delta;
            // waitTimer only starts after the last bomb is placed. With 10 formation points, the
            // explosion comes about 5 seconds after the ninth bomb.
            if (waitTimer >= BOMB_EXPLOSION_TIME)
            {
                m_jack.setInvincible(true);
                m_jack.explodeBombs();
                m_jack.nextState(); 
            }
        }
        
        if (m_jack.animator.CurrentAnimationName.Equals("summon-bombs"))
        {
            // Frame 3 starts the bomb stream once. Frame 38 makes the boss vulnerable, removes the
            // vine barriers and blocks any new barrier for the rest of this visit.
            if (m_jack.animator.CurrentFrame == 3 && summonBombs == false)
            {
                startSpawnBombs();
            }
            else if (m_jack.animator.CurrentFrame == 38)
            {
                AudioController.Play("Jack-SpecialLaugh");
                m_jack.animator.Play("laugh-loop");
                m_jack.setInvincible(false);
                m_jack.despawnVineBarriers();
                spawnedVine = true;
            }
        }

        if (summonBombs == true)
        {
            currentBombSpawnTimer += p_delta;
            if (currentBombSpawnTimer >= PUMPKIN_SPAWN_DELAY)
            {
                currentBombSpawnTimer = 0f;
                // Random.value > 0.8 makes about one bomb in five an ember bomb, capped at 4 per
                // visit; the rest are pumpkin bombs.
                var bombToSpawn = currentEmberBombCount < 4 && UnityEngine.Random.value > 0.8 ? "EmberBomb" : "PumpkinBombNew";
                var pumpkin = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, bombToSpawn);
                // currentBombCount starts at 1 because child 0 is where the boss himself stands.
                pumpkin.position = bombFormation.GetChild(currentBombCount).position;
                pumpkin.m_explosionTime = BOMB_EXPLOSION_TIME;
                m_jack.bombs.Add(pumpkin);

                currentBombCount++;

                if (bombToSpawn == "EmberBomb")
                {
                    currentEmberBombCount += 1; 
                }
            }
    
            // Once every child index from 1 to childCount - 1 has a bomb, the stream stops and the
            // explosion countdown begins.
            if (currentBombCount >= bombSummonCount)
            {
                tickCounter = true;
                summonBombs = false;
            }
        }

        // Same floor-1 barrier as in the corner state, but only when no barrier exists yet.
        if (m_jack.vineBarriers.Count == 0 && spawnedVine == false)
        {
            if (m_gameController.player.position.y < m_gameController.currentRoom.getFloorYPos(1) - 0.5f)
            {
                spawnedVine = true;
                var vine = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "TiledVine");
                vine.despawnAfterTime = false;
                vine.spawnOnFloor(1);
                m_jack.vineBarriers.Add(vine);
            }
        }
    }

    private void OnJacksHeadDespawn()
    {
        m_jack.head.gameObject.SetActive(false);
        m_jack.animator.gameObject.SetActive(true);
        // The boss appears at formation child 0 and faces by side: scaleX is 1 when x > 0 and -1
        // otherwise.
        m_jack.position = bombFormation.GetChild(0).position;
        m_jack.scaleX = m_jack.position.x > 0 ? 1 : -1;
        AudioController.Play("GhostKing-Reappear");
        m_jack.animator.Play("spawn", OnJackSpawn);
    }

    private void OnJackSpawn()
    {
        m_jack.animator.Play("summon-bombs");
    }

    private void startSpawnBombs()
    {
        summonBombs = true;
        currentBombCount = 1;
        currentEmberBombCount = 0;
        // Starting the timer at PUMPKIN_SPAWN_DELAY makes the first bomb appear on the very next
        // update.
        currentBombSpawnTimer = PUMPKIN_SPAWN_DELAY;
        bombSummonCount = bombFormation.childCount;
    }
}

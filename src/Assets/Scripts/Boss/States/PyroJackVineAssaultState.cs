/*
 * Runs the boss's vine-assault phase as a per-frame state. On entry the boss moves to the top or
 * bottom floor away from the player, invincible, with a tiled vine barrier and, at half health or
 * below, vine walls. After its spawn animation it runs four waves. Each wave spawns a GiantVine
 * per enabled lane once the wave timer reaches that lane's delay, and ends when every spawned vine
 * has its kill flag set. After the fourth wave the boss laughs, loses invincibility and its
 * barriers are removed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PyroJackVineAssaultState : PyroJackState
{
    /// <summary>
    /// Three parallel arrays indexed by lane 0 to 2. vineEnabled marks lanes still to spawn and is
    /// cleared as each one spawns. vineSpawnDelay is the wave time in seconds for that lane.
    /// vineDirection picks the side: a positive value spawns at x 2.5, anything else at -2.5, and
    /// disabled lanes hold 0.
    /// </summary>
    private struct VineConfiguration
    {
        public bool[] vineEnabled;
        public float[] vineSpawnDelay;
        public int[] vineDirection;

        public VineConfiguration(bool[] p_vineEnabled, float[] p_vineSpawnDelay, int[] p_vineDirection)
        {
            vineEnabled = p_vineEnabled;
            vineSpawnDelay = p_vineSpawnDelay;
            vineDirection = p_vineDirection;
        }
    }

    private VineConfiguration vineConfiguration;
    /// <summary>
    /// Request flag: true asks update to build a new wave, and update clears it as soon as it does.
    /// </summary>
    private bool vineFormationNeedsConfiguration;
    private bool updateVineAssaults;

    private const float MOVE_OUT_DELAY = 0.1f;
    private const float MOVE_IN_DELAY = 0.25f;
    /// <summary>
    /// The middle delay in formations 6 to 17, giving spawns at 0, 1.5 and 3 seconds.
    /// </summary>
    private const float DELAY_BETWEEN_VINES = 1.5f;

    /// <summary>
    /// Decided once on entry: true when current health is at most half of max, for example 50 of
    /// 100.
    /// </summary>
    private bool spawnVineWalls;
    private int totalAssaults;
    /// <summary>
    /// The formation stored for the next configureVineFormation call, which applies it and replaces
    /// it. It starts at 0.
    /// </summary>
    private int lastFormation;
    private float timer;
    private List<GiantVine> vines;

    public PyroJackVineAssaultState(BossEntity p_boss) : base(p_boss)
    {
    }

    /// <summary>
    /// Both wave flags are cleared so no wave runs before the boss has spawned. A hidden boss is
    /// shown and placed at once; a visible one teleports first and is placed in the animation
    /// callback.
    /// </summary>
    public override void enter()
    {
        updateVineAssaults = false;
        vineFormationNeedsConfiguration = false;
        m_jack.sortingOrder = 1;
        totalAssaults = 4;
        spawnVineWalls = (m_jack.health.currentHealth <= m_jack.health.maxHealth * 0.5f);
        m_jack.despawnVineBarriers();
        if (!m_jack.bodyVisible())
        {
            TomUtils.SetActive(m_jack.spriteRenderer, true);
            OnAfterTeleport();
        }
        else
        {
            spawnOnTopOrBottomFloor();
        }
    }

    public override void update(float p_delta)
    {
        if (updateVineAssaults && !vineFormationNeedsConfiguration)
        {
            timer += p_delta;
            for (var i = 0; i < vineConfiguration.vineEnabled.Length; i++)
            {
                // Each enabled lane spawns once, in the first frame the timer reaches its delay,
                // and is then disabled.
                if (vineConfiguration.vineEnabled[i] && vineConfiguration.vineSpawnDelay[i] <= timer)
                {
                    GiantVine l_vine = m_gameController.currentRoom.Spawn<GiantVine>(EntityType.UNDEFINED, "GiantVineCCH");
                    // With the boss on floor 0, lanes 0, 1 and 2 map to floors 1, 2 and 3; on any
                    // other floor they map to floors 0, 1 and 2.
                    var floor = m_jack.getFloor() == 0 ? i + 1 : i;
                    var xPos = vineConfiguration.vineDirection[i] > 0 ? 2.5f : -2.5f;
                    var yPos = m_gameController.currentRoom.getFloorYPos(floor);
                    l_vine.scaleX = xPos > 0 ? 1 : -1;
                    l_vine.position = new Vector2(xPos, yPos);
                    l_vine.moveInDelay = MOVE_IN_DELAY;
                    l_vine.moveOutDelay = MOVE_OUT_DELAY;
                    l_vine.startTell();
                    vines.Add(l_vine);
                    vineConfiguration.vineEnabled[i] = false;
                }
            }

            // Checked every frame after the spawn loop, against the vines spawned so far.
            var complete = vines.TrueForAll(x => x.kill);
            if (complete)
            {
                updateVineAssaults = false;
                totalAssaults--;
                // After the last wave both flags are false, so later updates only run the
                // animation check below.
                if (totalAssaults <= 0)
                {
                    vineFormationNeedsConfiguration = false;
                    AudioController.Play("Jack-SpecialLaugh");
                    m_jack.animator.Play(JackAnimations.laughLoop);
                    m_jack.setInvincible(false);
                    m_jack.despawnVineBarriers();
                }
                else
                {
                    // The configuration block later in this same call builds the next wave in the
                    // same frame.
                    vineFormationNeedsConfiguration = true;
                }
            }
        }

        // Once the summon animation reaches frame 38, it is replaced by the looping magic-hands
        // animation.
        if (m_jack.animator.CurrentAnimationName.Equals(JackAnimations.summonBombs) &&
            m_jack.animator.CurrentFrame == 38)
        {
            m_jack.animator.Play(JackAnimations.magicHandsLoop);
        }

        if (vineFormationNeedsConfiguration)
        {
            updateVineAssaults = true;
            vineFormationNeedsConfiguration = false;
            configureVineFormation();
        }
    }


    private void spawnOnTopOrBottomFloor()
    {
        AudioController.Play("GhostKing-Disappear");
        m_jack.animator.Play(JackAnimations.teleport, OnAfterTeleport);
    }

    /// <summary>
    /// A player on floor 0 or 1 sends the boss to floor 3; otherwise it goes to floor 0. The tiled
    /// vine goes on floor 1 when the boss is on floor 0, and on floor 3 otherwise. It is kept in
    /// the boss's vineBarriers with despawnAfterTime off. The boss then turns invincible, moves to
    /// x 0 on its floor and plays the spawn animation, whose end starts the waves.
    /// </summary>
    private void OnAfterTeleport()
    {
        var playerFloor = m_gameController.player.getFloor();
        var jackFloor = (playerFloor == 0 || playerFloor == 1) ? 3 : 0;
        AudioController.Play("Jack-SpecialLaugh");
        TiledVine l_vine = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "TiledVine");
        l_vine.despawnAfterTime = false;
        l_vine.spawnOnFloor(jackFloor == 0 ? 1 : 3);
        m_jack.vineBarriers.Add(l_vine);
        float yPos = m_gameController.currentRoom.getFloorYPos(jackFloor);
        if (spawnVineWalls)
        {
            m_jack.spawnVineWalls();
        }

        m_jack.setInvincible(true);
        m_jack.position = new Vector2(0, yPos);
        AudioController.Play("GhostKing-Reappear");
        m_jack.animator.Play(JackAnimations.spawnInvincible, OnJackSpawn);
    }

    /// <summary>
    /// Only requests the first wave; update builds it on its next call while summonBombs plays.
    /// </summary>
    private void OnJackSpawn()
    {
        updateVineAssaults = false;
        vineFormationNeedsConfiguration = true;
        m_jack.animator.Play(JackAnimations.summonBombs);
    }

    /// <summary>
    /// The formation applied is the one stored by the previous call. The loop draws integers 0 to
    /// 17 until one differs from it, and stores that for next time. So the first call applies
    /// formation 0, and two consecutive waves never share a formation.
    /// </summary>
    private void configureVineFormation()
    {
        timer = 0;
        vines = new List<GiantVine>();
        var newFormation = lastFormation;
        while (newFormation == lastFormation)
        {
            lastFormation = UnityEngine.Random.Range(0, 18);
        }

        // Formations 0 to 5 spawn two vines at once. In 0 to 2 both vines take the positive side;
        // in 3 to 5 they take opposite sides.
        if (newFormation == 0)
        {
            var l_vineEnabled = new[] {true, false, true};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {1, 0, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 1)
        {
            var l_vineEnabled = new[] {true, true, false};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {1, 1, 0};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 2)
        {
            var l_vineEnabled = new[] {false, true, true};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {0, 1, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 3)
        {
            var l_vineEnabled = new[] {true, false, true};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {-1, 0, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 4)
        {
            var l_vineEnabled = new[] {true, true, false};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {1, -1, 0};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 5)
        {
            var l_vineEnabled = new[] {false, true, true};
            var l_vineSpawnDelay = new[] {0f, 0f, 0f};
            var l_vineDirection = new[] {0, 1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 6)
        {
            // Formations 6 to 17 use all three lanes at 0, 1.5 and 3 seconds. Each group of three
            // shares a delay order and cycles the same three direction sets. For example,
            // formation 9 spawns lane 2 at 0 s, lane 0 at 1.5 s and lane 1 at 3 s.
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 0f, 3f};
            var l_vineDirection = new[] {-1, 1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 7)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 0f, 3f};
            var l_vineDirection = new[] {1, -1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 8)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 0f, 3f};
            var l_vineDirection = new[] {-1, 1, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 9)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 3f, 0f};
            var l_vineDirection = new[] {-1, 1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 10)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 3f, 0f};
            var l_vineDirection = new[] {1, -1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 11)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {DELAY_BETWEEN_VINES, 3f, 0f};
            var l_vineDirection = new[] {-1, 1, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 12)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {0f, 3f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {-1, 1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 13)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {0f, 3f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {1, -1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 14)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {0f, 3f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {-1, 1, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 15)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {3f, 0f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {-1, 1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 16)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {3f, 0f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {1, -1, -1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
        else if (newFormation == 17)
        {
            var l_vineEnabled = new[] {true, true, true};
            var l_vineSpawnDelay = new[] {3f, 0f, DELAY_BETWEEN_VINES};
            var l_vineDirection = new[] {-1, 1, 1};
            this.vineConfiguration = new VineConfiguration(l_vineEnabled, l_vineSpawnDelay, l_vineDirection);
        }
    }
}

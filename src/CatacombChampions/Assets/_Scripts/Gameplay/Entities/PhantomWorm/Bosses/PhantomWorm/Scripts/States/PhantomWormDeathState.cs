/*
 * Plays the worm's death. enter stops all shooting, clears pooled projectiles and shakes the
 * screen. A coroutine then explodes the parts from tail to head and spawns the boss key. update
 * waits 1 second, makes the key jump for 4 seconds while making the door available, and finally
 * ends the fight, returns to normal game update and destroys the worm.
 */
using DG.Tweening;
using UnityEngine;

public class PhantomWormDeathState : PhantomWormBossState
{
    private Key m_key;
    private float m_duration;
    private float m_timer;
    private float m_keyJumpDuration;
    private float m_keyJumpTimer;
    private bool m_keyIsJumping;
    private bool m_startKeyUpdate;

    public PhantomWormDeathState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        m_duration = 1f;
        m_keyJumpDuration = 4f;
        m_keyJumpTimer = 0f;
        m_keyIsJumping = false;
        m_timer = m_duration;
        m_startKeyUpdate = false;

        m_effectsController.ScreenFlash(3);
        m_effectsController.ScreenTremble(2, 3.0f);

        m_effectsController.heat.enabled = false;
        m_worm.shooting = false;
        m_worm.shootPropertiesActive = false;
        
        // Shooting is switched off on each part as well as on the worm itself; the room cast that
        // follows requires the current room to be a NormalRoom.
        for (int i = m_worm.m_parts.Count - 1; i > -1; i--)
        {
            m_worm.m_parts[i].DisableShooting();
        }

        ((NormalRoom)m_gameController.currentRoom).DestroyPoolGroup(EntityType.PROJECTILE);

        m_worm.StartCoroutine(deathSequence());
    }

    private System.Collections.IEnumerator deathSequence()
    {
        m_worm.head.animator.Play("pre-death");

        // With n parts the explosions take n × 0.25 seconds (8 parts take 2 seconds), and the
        // head's pre-death length is waited after that.
        for (int i = m_worm.m_parts.Count - 1; i > -1; i--)
        {
            yield return new WaitForSeconds(0.25f);
            m_worm.m_parts[i].PlayDeathExplosion();
        }

        yield return new WaitForSeconds(m_worm.head.animator.GetCurrentAnimationLength());
        
        m_key = m_gameController.currentRoom.Spawn<Key>(EntityType.UNDEFINED, "BossKey");
        m_key.initialize();
        m_key.position = m_worm.keySpawnPosition;
        // update does nothing until this flag is set, so the key timers only start once the key
        // exists.
        m_startKeyUpdate = true;
        
        AudioController.Play("Key_Spawn");
    }

    public override void update(float p_delta)
    {
        if (m_startKeyUpdate == true)
        {
            m_timer -= p_delta;
            // m_keyIsJumping limits the jump and makeDoorAvailable to a single call once m_timer
            // runs out.
            if (m_timer <= 0f && m_keyIsJumping == false)
            {
                m_keyIsJumping = true;
                m_keyJumpTimer = m_keyJumpDuration;
                m_key.jumpToPosition(m_keyJumpDuration);
                m_gameController.makeDoorAvailable();
            }
            
            if (m_keyIsJumping == true)
            {
                m_keyJumpTimer -= p_delta;
                if (m_keyJumpTimer <= 0f)
                {
                    // This point is reached about 5 seconds after the key spawns: the 1-second
                    // delay plus the 4-second jump.
                    m_worm.OnDeathEnd();
                    m_stateController.changeState(StateDefinition.GAME_UPDATE);
                    m_worm.destroy();
                }
            }
        }
    }
}

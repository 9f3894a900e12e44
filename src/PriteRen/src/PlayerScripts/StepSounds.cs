/*
 * Plays footstep sounds from horizontal distance travelled instead of time. update measures x
 * movement each frame, counts distance only while the character is grounded and walking or turning
 * on a slide, and emits one step for each STEP_LENGTH covered. Each step alternates through the
 * sound list and may drop a flame every dropEmberStepCount steps. inititalize must run first, or
 * update does nothing.
 */
using UnityEngine;
using PlatformerPro;

public class StepSounds : MonoBehaviour
{
    public const float STEP_LENGTH = 0.375f;

    public string[] m_stepSounds = { "Step1", "Step2" };

    Player m_player;
    float m_lastX;
    float m_distance;
    int m_stepCount;

    public void inititalize(Player p_player)
    {
        m_player = p_player;
        m_lastX = p_player.position.x;
        m_distance = 0f;
        m_stepCount = 0;
    }

    public void update()
    {
        if (m_player == null || m_player.character == null)
        {
            return;
        }

        float l_x = m_player.position.x;
        // Position is taken every frame even when not running, so movement while airborne is never
        // counted later.
        float l_moved = Mathf.Abs(l_x - m_lastX);
        m_lastX = l_x;

        AnimationState l_state = m_player.character.AnimationState;
        bool l_running = m_player.character.Grounded && (l_state == AnimationState.WALK || l_state == AnimationState.SLIDE_DIR_CHANGE);
        if (!l_running)
        {
            // Leaving the run resets the partial distance, so each new run starts a full step from
            // its first sound.
            m_distance = 0f;
            return;
        }

        m_distance += l_moved;
        // Several steps can fire in one frame: 0.8 units covered from 0 gives 2 steps with 0.05
        // left over.
        while (m_distance >= STEP_LENGTH)
        {
            m_distance -= STEP_LENGTH;
            step();
        }
    }

    void step()
    {
        if (m_stepSounds.Length > 0)
        {
            AudioController.Play(m_stepSounds[m_stepCount % m_stepSounds.Length]);
        }
        m_stepCount++;

        int l_emberEvery = m_player.gameController.gameState.dropEmberStepCount;
        // A value of 0 or less turns embers off; with 4, a flame drops on steps 4, 8, 12 and so
        // on.
        if (l_emberEvery > 0 && m_stepCount % l_emberEvery == 0)
        {
            m_player.spawnFlame();
        }
    }
}

/*
 * Links Unity Animator events and sprite display to a BusterBlade9001 that has no sprite animator.
 * Animation events are forwarded to spawnSlashEffect and slashEnd, and Update picks run sprites by
 * the player's frame or sends the Animator back to idle. initialize must run first, because Update
 * returns until a blade is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BusterBladeAnimationEvents : MonoBehaviour
{
    public SpriteRenderer m_renderer;
    public Animator m_animator;
    public List<Sprite> m_busterBladeRunSprites;

    private SpriteAnimation m_playerAnimator;
    private BusterBlade9001 m_busterBlade;

    public void initialize(SpriteAnimation p_playerAnim, BusterBlade9001 p_busterBlade)
    {
        m_playerAnimator = p_playerAnim;
        m_busterBlade = p_busterBlade;
    }

    public void Update()
    {
        // Carries on only for a set blade whose own sprite animator is missing.
        if (m_busterBlade == null || m_busterBlade.animator != null)
        {
            return;
        }

        if (!m_busterBlade.slashing)
        {
            if (m_playerAnimator.CurrentAnimationName.Equals(m_busterBlade.runAnimation))
            {
                // The sprite index follows the player's run frame; for example, frame 2 shows
                // m_busterBladeRunSprites[2].
                m_renderer.sprite = m_busterBladeRunSprites[m_playerAnimator.CurrentFrame];
            }
            else if (m_playerAnimator.CurrentAnimationName.Equals("idle-wall"))
            {
                m_animator.enabled = true;
                AnimatorStateInfo l_stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
                // Only a run state is switched back to idle; other states keep playing.
                if (!l_stateInfo.IsName("idle") && l_stateInfo.IsName("run"))
                {
                    m_animator.Play("idle");
                }
            }
            else if (m_playerAnimator.CurrentAnimationName.Equals("idle"))
            {
                m_animator.enabled = true;
                AnimatorStateInfo l_stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
                if (!l_stateInfo.IsName("idle") && l_stateInfo.IsName("run"))
                {
                    m_animator.Play("idle");
                }
            }
        }
    }

    /// <summary>
    /// Called from animation events and forwarded to the blade.
    /// </summary>
    public void OnSpawnSlashEffect()
    {
        m_busterBlade.spawnSlashEffect();
    }

    public void OnSlashEnd()
    {
        m_busterBlade.slashEnd();
    }
}

/*
 * Runs the worm's entrance as two coroutines on the worm. One punches the parts in turn, one every
 * PUNCH_DELAY. The other moves the parts along the path until part 0 finishes, then shows the
 * health bar, starts the boss music and fades the effects out. The shared m_punchWorm flag stops
 * the punching. Parts that lay bombs do so every 0.5 seconds during the intro and every 2 to 3
 * seconds afterwards, and the state ends in PATH_ATTACK.
 */
using System.Collections;
using System.Collections.Generic;
using BlendModes;
using DG.Tweening;
using UnityEngine;

public class PhantomWormIntroState : PhantomWormBossState
{
    private bool m_punchWorm;
    public CameraFilterPack_Distortion_Wave_Horizontal heatDistortion;

    public PhantomWormIntroState(BossEntity p_boss) : base(p_boss)
    {

    }
    
    public override void enter()
    {
        // The flag must be true before punchWorm starts, or its outer loop would exit at once.
        m_punchWorm = true;
        m_worm.setDamager(false);
        m_worm.setInvincible(true);
        m_worm.StartCoroutine(intro());
        m_worm.StartCoroutine(punchWorm());
    }

    public IEnumerator punchWorm()
    {
        while (m_punchWorm)
        {
            for (int i = 0; i < m_worm.m_parts.Count; i++)
            {
                // The flag is checked before each punch, so punching stops within one PUNCH_DELAY
                // of the intro clearing it rather than at the end of a full cycle.
                if (m_punchWorm == false)
                {
                    yield break;
                }
                m_worm.m_parts[i].punch();
                yield return new WaitForSeconds(PhantomWormPathState.PUNCH_DELAY);
            }
        }
    }

    public IEnumerator intro()
    {
        for (int i = 0; i < m_worm.m_parts.Count; i++)
        {
            if (m_worm.m_parts[i].laysBombs)
            {
                m_worm.m_parts[i].m_layBombMinTime = 0.5f;
                m_worm.m_parts[i].m_layBombMaxTime = 0.5f;
                m_worm.m_parts[i].m_layBombTimer = 0.5f;
            }
        }
        
        m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#4FB741"), BlendMode.DarkerColor);
        heatDistortion = m_effectsController.heat;
        heatDistortion.enabled = true;
        heatDistortion.WaveIntensity = 22f;

        while (m_worm.m_parts[0].PathFinished == false)
        {
            for (int i = m_worm.m_parts.Count - 1; i > -1; i--)
            {
                if (m_worm.m_parts[i] != null)
                {
                    m_worm.m_parts[i].UpdatePathMovement();
                }
            }
            // Yielding a plain value makes Unity resume the coroutine on the next frame, so the
            // parts move once per frame.
            yield return false;
        }
        DOTween.To(() => heatDistortion.WaveIntensity, x => heatDistortion.WaveIntensity = x, 0f, 1f).OnComplete(() => {
            heatDistortion.enabled = false;
        });

        m_worm.gameHud.m_bossHealthView.gameObject.SetActive(true);
        m_worm.gameHud.m_bossHealthView.animateFill();

        m_gameController.currentRoom.PlayBossMusic();
        
        m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#4FB741"), BlendMode.DarkerColor, 1f, 0f);
        m_punchWorm = false;
        
        yield return new WaitForSeconds(1f);
        
        for (int i = 0; i < m_worm.m_parts.Count; i++)
        {
            if (m_worm.m_parts[i].laysBombs)
            {
                m_worm.m_parts[i].m_layBombMinTime = 2f;
                m_worm.m_parts[i].m_layBombMaxTime = 3f;
                // The int overload of Random.Range excludes its upper bound, so this timer always
                // starts at 2.
                m_worm.m_parts[i].m_layBombTimer = UnityEngine.Random.Range(2, 3);
            }
        }

        m_worm.finishedIntro = true;
        m_worm.changeState(PhantomWorm.State.PATH_ATTACK);
    }
}

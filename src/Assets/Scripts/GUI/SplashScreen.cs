/*
 * Plays a two-stage splash: the first logo fades in and holds, then the first screen crossfades
 * into the second, whose logo fades in before m_finished is set. Each array needs at least two
 * entries.
 */
using DG.Tweening;
using UnityEngine;

public class SplashScreen : View
{
    public bool m_finished = false;
    public CanvasGroup[] m_splashScreens;
    public CanvasGroup[] m_logos;

    public override void open()
    {
        m_finished = false;
        Sequence data = DOTween.Sequence();

        for (int i = 0; i < m_logos.Length; i++)
        {
            m_logos[i].alpha = 0.0f;
        }

        m_splashScreens[0].alpha = 1.0f;
        m_splashScreens[1].alpha = 0.0f;

        m_logos[1].alpha = 1f;
        // Timeline: the first logo fades in from 0 to 1 s and holds to 1.5 s, the crossfade runs
        // from 1.5 to 2.5 s, the second logo fades from 2.5 to 3.5 s, and then the flag is set.
        data.Append(m_logos[0].DOFade(1f, 1f));
        data.AppendInterval(0.5f);
        data.Append(m_logos[0].DOFade(0f, 1f));
        data.Join(m_splashScreens[0].DOFade(0f, 1f));
        data.Join(m_splashScreens[1].DOFade(1f, 1f));
        data.Append(m_logos[1].DOFade(1f, 1f));
        data.AppendCallback(() => { m_finished = true; });
    }

    public override void close()
    {
        // base.close runs only after the half-second fade-out completes.
        m_splashScreens[1].DOFade(0f, 0.5f).OnComplete(base.close);
    }
}

/*
 * Briefly turns the first SpriteRenderer found on this object or its children white by setting the
 * shader float _FlashAmount to 1 for m_duration seconds and then back to 0.
 */
using System.Collections;
using UnityEngine;

public class FlashWhiteEffect : MonoBehaviour
{
    public float m_duration = 0.1f;

    private SpriteRenderer m_renderer;

    public void flash()
    {
        if (m_renderer == null)
        {
            m_renderer = GetComponentInChildren<SpriteRenderer>();
        }
        if (m_renderer == null)
        {
            return;
        }

        // Restarting the routine makes a new flash run for its full duration even when an earlier
        // flash is still running.
        StopAllCoroutines();
        StartCoroutine(flashRoutine());
    }

    IEnumerator flashRoutine()
    {
        m_renderer.material.SetFloat("_FlashAmount", 1f);
        yield return new WaitForSeconds(m_duration);
        m_renderer.material.SetFloat("_FlashAmount", 0f);
    }
}

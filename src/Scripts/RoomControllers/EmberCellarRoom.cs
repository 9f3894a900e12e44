/*
 * NormalRoom that keeps the base initialization and adds two calls that show or hide the
 * GameObject of an assigned ember particle system.
 */
using UnityEngine;

public class EmberCellarRoom : NormalRoom
{
    public ParticleSystem m_embersExtreme;

    public override void initialize()
    {
        base.initialize();
    }

    public void turnOnExtremeEmbers()
    {
        m_embersExtreme.gameObject.SetActive(true);
    }

    public void turnOffExtremeEmbers()
    {
        m_embersExtreme.gameObject.SetActive(false);
    }
}

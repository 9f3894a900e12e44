/*
 * Shakes the camera from two sources, a steady or fading tremble and a short decaying shake.
 * LateUpdate adds them into one pixel amplitude each frame. The sum is converted to world units
 * with the view controller's pixelsPerUnit and applied as a random offset from the origin recorded
 * in Initialize, so zero amplitude returns the camera exactly to that origin.
 */
using UnityEngine;

public class GameScreen : Controller
{
    public const float SHAKE_TIME = 0.3f;

    public Camera cam;

    private Vector3 m_camOrigin;
    private float m_trembleDisplacement;
    private float m_trembleDecayTime;
    private float m_trembleTimer;
    private float m_shakeForce;
    private float m_shakeTimer;

    public override void Initialize()
    {
        base.Initialize();
        m_camOrigin = cam.transform.localPosition;
    }

    /// <summary>
    /// A decay time of 0 keeps the tremble at full strength until stopTremble; a positive time
    /// fades it linearly to zero.
    /// </summary>
    public void tremble(int p_maxPixelDisplacement, float p_timeUntilDecay = 0)
    {
        m_trembleDisplacement = p_maxPixelDisplacement;
        m_trembleDecayTime = p_timeUntilDecay;
        m_trembleTimer = 0;
    }

    public void stopTremble()
    {
        m_trembleDisplacement = 0;
    }

    public void shake(float p_force)
    {
        m_shakeForce = p_force;
        m_shakeTimer = SHAKE_TIME;
    }

    void LateUpdate()
    {
        float pixels = 0;

        if (m_trembleDisplacement > 0)
        {
            if (m_trembleDecayTime > 0)
            {
                m_trembleTimer += Time.deltaTime;
                // Worked example: displacement 4 with a 2 second decay gives 4 × (1 − 0.5/2) = 3
                // pixels at 0.5 seconds, and ends the tremble at 2 seconds.
                if (m_trembleTimer >= m_trembleDecayTime)
                    m_trembleDisplacement = 0;
                else
                    pixels += m_trembleDisplacement * (1 - m_trembleTimer / m_trembleDecayTime);
            }
            else
            {
                pixels += m_trembleDisplacement;
            }
        }

        if (m_shakeTimer > 0)
        {
            m_shakeTimer -= Time.deltaTime;
            // Fades linearly over SHAKE_TIME; force 6 with 0.15 seconds left gives 6 × 0.15 / 0.3
            // = 3 pixels.
            pixels += m_shakeForce * Mathf.Max(0, m_shakeTimer) / SHAKE_TIME;
        }

        // A random point in the unit circle, so the offset never exceeds the amplitude converted
        // to world units.
        Vector2 offset = Random.insideUnitCircle * (pixels / m_viewController.pixelsPerUnit);
        cam.transform.localPosition = m_camOrigin + new Vector3(offset.x, offset.y, 0);
    }
}

/*
 * Floods the lower part of the room during its wave. On wave start it shakes the screen and
 * switches one extra floor collider to a solid layer. Two seconds later it raises the water
 * sprites, a damage collider and a bubble effect at 0.5 units per second. Once full, the water
 * bobs gently. On wave end the collider goes back to pass-through and everything drains at the
 * same rate until the sprites reach zero height, after which the bubbles are hidden. Progress
 * lives in the flags m_updateFlood, m_fill, m_fillComplete and m_updateRemove. Only one branch of
 * Update runs per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloodWaveEvent : WaveEventBehaviour
{
    public const float FLOOD_DELAY = 2;
    public const float FILL_SPEED = 0.5f;
    public const float TARGET_FILL_SIZE = 1.5f;
    public const int FLOOR_TO_SOLIDIFY = 1;
    public int m_solidLayer;
    public int m_passthroughLayer;
    public List<SpriteRenderer> m_floodParts;
    public Damager m_floodDamager;
    public Transform m_bubbles;

    private bool m_updateFlood;
    private float m_floodTimer;
    private bool m_fill;
    private bool m_fillComplete;
    private bool m_updateRemove;

    public override void initialize(Wave p_wave)
    {
        base.initialize(p_wave);

        // Every water sprite and the damage collider start at zero height, and the damager is
        // inactive until filling begins.
        for (int i = 0; i < m_floodParts.Count; i++)
            m_floodParts[i].size = new Vector2(m_floodParts[i].size.x, 0);
        m_floodDamager.initialize(null);
        m_floodDamager.active = false;
        m_floodDamager.boxCollider.size = new Vector2(m_floodDamager.boxCollider.size.x, 0);

        m_bubbles.gameObject.SetActive(false);
    }

    public override void OnWaveStart()
    {
        m_updateFlood = true;
        m_floodTimer = 0;
        m_fill = false;
        m_fillComplete = false;
        m_updateRemove = false;
        m_effectsController.ScreenTremble(2, 2f);
        // The extra floor collider at index 1 is made solid for the whole flood and is restored to
        // the pass-through layer in OnWaveEnd.
        m_wave.room.m_extraFloorColliders[FLOOR_TO_SOLIDIFY].changeLayer(m_solidLayer);
    }

    public override void OnWaveEnd()
    {
        m_updateFlood = false;
        m_floodTimer = 0;
        m_fill = false;
        m_fillComplete = false;
        m_updateRemove = true;
        m_wave.room.m_extraFloorColliders[FLOOR_TO_SOLIDIFY].changeLayer(m_passthroughLayer);
        m_effectsController.ScreenTremble(2, 2f);
    }

    private void Update()
    {
        if (m_stateController == null)
            return;

        CnCState state = (CnCState)m_stateController.getState();
        if (!state.updateEntities)
            return;

        if (m_updateFlood)
        {
            // Phase one waits for FLOOD_DELAY seconds of game time, then turns on the damager and
            // starts the bubbles at zero height.
            if (!m_fill && !m_fillComplete)
            {
                m_floodTimer += GameTime.delta;
                if (m_floodTimer >= FLOOD_DELAY)
                {
                    m_fill = true;
                    m_floodDamager.active = true;
                    m_bubbles.gameObject.SetActive(true);
                    m_bubbles.localScale = new Vector3(1, 0, 1);
                }
            }
            else if (m_fill)
            {
                for (int i = 0; i < m_floodParts.Count; i++)
                {
                    m_floodParts[i].size = new Vector2(m_floodParts[i].size.x, m_floodParts[i].size.y + FILL_SPEED * GameTime.delta);
                    // Each pass through the loop overwrites both flags, so the height of the last
                    // part in the list decides when filling stops. At 0.5 per second, a part
                    // reaches 1.5 after 3 seconds.
                    m_fillComplete = m_floodParts[i].size.y >= TARGET_FILL_SIZE;
                    m_fill = !m_fillComplete;
                }
                // The collider grows at the same rate but is capped at 0.6. Its offset stays at
                // half its height, so its bottom edge remains at local y 0 while it grows upward.
                m_floodDamager.boxCollider.size = new Vector2(m_floodDamager.boxCollider.size.x, Mathf.Clamp(m_floodDamager.boxCollider.size.y + FILL_SPEED * GameTime.delta, 0, 0.6f));
                m_floodDamager.boxCollider.offset = new Vector2(0, m_floodDamager.boxCollider.size.y * 0.5f);

                m_bubbles.localScale = new Vector3(1, m_bubbles.localScale.y + FILL_SPEED * GameTime.delta, 1);
                // The bubble scale is capped at 1, which it reaches after about 2 seconds, and its
                // position keeps its base anchored at local y 0.
                if (m_bubbles.localScale.y > 1)
                    m_bubbles.localScale = Vector3.one;
                m_bubbles.localPosition = new Vector2(0, m_bubbles.localScale.y * 0.5f);
            }
            else if (m_fillComplete)
            {
                // The bob uses Time.time rather than game time. It varies the height by up to 0.1
                // either side of 1.5.
                float extra = Mathf.Sin(Time.time) * 0.1f;
                for (int i = 0; i < m_floodParts.Count; i++)
                {
                    m_floodParts[i].size = new Vector2(m_floodParts[i].size.x, TARGET_FILL_SIZE + extra);
                }
            }
        }

        else if (m_updateRemove)
        {
            for (int i = 0; i < m_floodParts.Count; i++)
            {
                m_floodParts[i].size = new Vector2(m_floodParts[i].size.x, m_floodParts[i].size.y - FILL_SPEED * GameTime.delta);
                // As with filling, the last part decides when draining ends. A part that drops to
                // zero or below is clamped at exactly 0.
                m_updateRemove = m_floodParts[i].size.y > 0;
                if (!m_updateRemove)
                    m_floodParts[i].size = new Vector2(m_floodParts[i].size.x, 0);
            }

            if (m_updateRemove)
            {
                m_floodDamager.boxCollider.size = new Vector2(m_floodDamager.boxCollider.size.x, m_floodDamager.boxCollider.size.y - FILL_SPEED * GameTime.delta);
                m_floodDamager.boxCollider.offset = new Vector2(0, m_floodDamager.boxCollider.size.y * 0.5f);
                m_bubbles.localScale = new Vector3(1, m_bubbles.localScale.y - FILL_SPEED * GameTime.delta, 1);
                if (m_bubbles.localScale.y < 0)
                    m_bubbles.localScale = new Vector3(1, 0, 1);
                m_bubbles.localPosition = new Vector2(0, m_bubbles.localScale.y * 0.5f);
            }
            else
            {
                // Once drained, the collider height is zeroed and the bubbles are hidden.
                // m_updateRemove stays false, so Update does nothing more after this.
                m_floodDamager.boxCollider.size = new Vector2(m_floodDamager.boxCollider.size.x, 0);
                m_bubbles.gameObject.SetActive(false);
            }
        }
    }
}

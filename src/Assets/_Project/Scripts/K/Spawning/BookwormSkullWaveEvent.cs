/*
 * Runs a skull hazard while its wave is active, dropping one skull at a time from above the screen
 * in one of three columns. OnWaveStart sets the speed, the interval between skulls and the column
 * history. Update counts the interval down in game time and calls startNextWave whenever it
 * expires. OnWaveEnd stops any further skulls.
 */
using UnityEngine;

public class BookwormSkullWaveEvent : WaveEventBehaviour
{
    public const float SKULL_SIZE = 1.3f;
    public const float MAX_X_OFFSET = 1.5f;

    private bool m_updateSkulls;
    private float m_timer;
    private float m_waveLength;

    private float m_speed;

    private int m_lastColumn;

    public override void OnWaveStart()
    {
        m_speed = 1f;
        m_updateSkulls = true;
        // The interval is how long a skull needs to cross the screen height plus its own size.
        // With a screen height of 10 at speed 1, that is (1 / 1) * 11.3 = 11.3 seconds between
        // skulls.
        m_waveLength = (1f / m_speed) * (m_viewController.screenHeight + SKULL_SIZE);
        // A zero timer makes the first skull spawn on the first Update after the wave starts.
        m_timer = 0;
        // The value -2 is outside the rolled range, so the first roll can never be rejected.
        m_lastColumn = -2;
    }

    private void startNextWave()
    {
        // Random.Range with ints excludes the upper bound, so the roll is -1, 0 or 1. The loop
        // rerolls so the same column never comes up twice in a row.
        int offset = Random.Range(-1, 2);
        while (offset == m_lastColumn)
            offset = Random.Range(-1, 2);
        m_lastColumn = offset;
        // The skull starts half a screen plus one skull size above the centre, so it enters from
        // beyond the top edge.
        float yOffset = m_viewController.screenHeight * 0.5f + SKULL_SIZE;
        float xOffset = MAX_X_OFFSET * m_lastColumn;
        Bullet bookwormSkull = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "BookwormSkull", true, true);
        bookwormSkull.position = new Vector2(xOffset, yOffset);
        bookwormSkull.shootDefault(m_speed, Vector2.down, false, false);
        // The slice component is set up in this order each time a skull is spawned: initialize
        // first, then slicing is enabled, then setupSlicer and checkForOtherSlicers run.
        BookwormSkullEyeSlice slice = bookwormSkull.GetComponent<BookwormSkullEyeSlice>();
        slice.initialize();
        slice.slicingEnabled = true;
        slice.setupSlicer();
        slice.checkForOtherSlicers();
        // The timer is reset to the full interval, and any overshoot from the frame that triggered
        // it is dropped.
        m_timer = m_waveLength;
    }

    public void Update()
    {
        if (m_stateController == null || m_stateController.currentState != StateDefinition.GAME_UPDATE)
            return;
        if (!m_updateSkulls)
            return;

        m_timer -= GameTime.delta;
        if (m_timer <= 0)
        {
            startNextWave();
        }
    }

    public override void OnWaveEnd()
    {
        m_updateSkulls = false;
    }
}

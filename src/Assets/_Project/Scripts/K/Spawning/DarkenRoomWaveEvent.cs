/*
 * Darkens the current room for the length of the wave and fires a bullet sideways along a random
 * floor every 4 seconds of game time. The room is cast to PhantomKingRoom in initialize, and that
 * cast is what darkenRoom, getFloorYPos and lightenRoom are called on. Each bullet fired is kept
 * in a list. When the wave ends, the room is lightened and every listed bullet is exploded.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DarkenRoomWaveEvent : WaveEventBehaviour
{
    public const float BULLET_SPEED = 1f;
    public const float SPAWN_BULLET_AFTER_UNITS = 4f;

    public Bullet m_bullet;

    private bool m_updateShooting;
    private int m_lastFloorIndex;
    private int m_shootCount;
    private float m_bulletSpawnTimer;
    private float m_bulletSpawnDelay;
    private PhantomKingRoom m_room;
    private List<Bullet> m_bullets;

    public override void initialize(Wave p_wave)
    {
        base.initialize(p_wave);
        m_room = m_gameController.currentRoom as PhantomKingRoom;
        m_bulletSpawnDelay = SPAWN_BULLET_AFTER_UNITS;
        m_bulletSpawnTimer = 0;
        m_updateShooting = false;
        m_shootCount = 0;
        // Floor 0 counts as already used, so the first shot can never land on floor 0.
        m_lastFloorIndex = 0;
    }

    public override void OnWaveStart()
    {
        base.OnWaveStart();
        m_bulletSpawnTimer = 0;
        m_updateShooting = true;
        m_room.darkenRoom(true, true);
        m_bullets = new List<Bullet>();
    }

    void Update()
    {
        if (!m_updateShooting)
            return;

        CnCState state = m_stateController.getState() as CnCState;
        // Nothing is fired or timed while the current state is not updating entities.
        if (!state.updateEntities)
            return;
        m_bulletSpawnTimer += GameTime.delta;
        if (m_bulletSpawnTimer >= m_bulletSpawnDelay)
        {
            // Resetting to zero rather than subtracting the delay drops any overshoot, so shots
            // stay at least 4 seconds apart.
            m_bulletSpawnTimer = 0;
            shoot();
            m_shootCount++;
        }
    }

    private void shoot()
    {
        int newFloor = m_lastFloorIndex;
        // The loop rerolls from floors 0 to 3 until the floor differs from the last one used.
        while (newFloor == m_lastFloorIndex)
            newFloor = Random.Range(0, 4);
        m_lastFloorIndex = newFloor;

        // Shots alternate direction. Shot 0 travels right and starts at x -2.5, shot 1 travels
        // left and starts at x 2.5, so every bullet enters from the side opposite its heading.
        Vector2 direction = m_shootCount % 2 == 0 ? Vector2.right : Vector2.left;
        Bullet bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_bullet.name, true, true);
        bullet.position = new Vector2(2.5f * -direction.x, m_room.getFloorYPos(newFloor));
        bullet.shootDefault(BULLET_SPEED, direction, false, false);
        m_bullets.Add(bullet);
    }

    public override void OnWaveEnd()
    {
        base.OnWaveEnd();
        m_updateShooting = false;
        m_room.lightenRoom();
        for (int i = 0; i < m_bullets.Count; i++)
            m_bullets[i].explode();
        // The list is recreated on the next OnWaveStart.
        m_bullets = null;
    }
}

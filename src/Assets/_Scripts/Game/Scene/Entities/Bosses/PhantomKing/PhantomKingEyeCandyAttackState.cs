/*
 * Runs the eye-candy attack: the king fades out, its eyes reappear at preset spots and fire aimed
 * projectiles, and after a random number of shots it returns to the fade-in-and-out state. enter
 * builds the table of spots from the room's first three floors, darkens a PhantomKingRoom and
 * plays "fade-out". OnFadeOut, FireProjectile and OnAfterFireProjectile then form a loop: each
 * finished eye animation counts one shot and either moves the eyes for another shot or ends the
 * attack. The fire rate rises as the king's health falls.
 */
using UnityEngine;
using DG.Tweening;

public class PhantomKingEyeCandyAttackState : PhantomKingBossState
{
    public const int MIN_FIRE_PROJECTILE_TIMES = 4;
    public const int MAX_FIRE_PROJECTILE_TIMES = 8;
    public const float MIN_PLAYER_DISTANCE = 2f;
    public const float PROJECTILE_FIRE_DELAY_SLOW = 1.2f;
    public const float PROJECTILE_FIRE_DELAY_MEDIUM = 0.9f;
    public const float PROJECTILE_FIRE_DELAY_FAST = 0.6f;

    public const float RIGHT_SIDE = 1.5f;
    public const float LEFT_SIDE = -1.5f;

    /// <summary>
    /// m_projectileFireTimes is the number of eye animations to run on this visit, and
    /// m_projectileFireCount is how many have finished so far.
    /// </summary>
    private int m_projectileFireTimes;
    private int m_projectileFireCount;
    /// <summary>
    /// A 3×3 grid with x at 1.5, 0 and -1.5 on floors 1 to 3. It is rebuilt on every enter, so it
    /// follows the current room's floor heights.
    /// </summary>
    private Vector2[] m_fadePositions;

    public PhantomKingEyeCandyAttackState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        // Unity's integer Random.Range excludes its upper bound, so this gives 4 to 7 shots.
        m_projectileFireTimes = Random.Range(MIN_FIRE_PROJECTILE_TIMES, MAX_FIRE_PROJECTILE_TIMES);
        m_projectileFireCount = 0;

        float floor1 = m_gameController.currentRoom.getFloorYPos(1);
        float floor2 = m_gameController.currentRoom.getFloorYPos(2);
        float floor3 = m_gameController.currentRoom.getFloorYPos(3);

        m_fadePositions = new Vector2[]
        {
            new Vector2(RIGHT_SIDE, floor1),
            new Vector2(0.0f, floor1),
            new Vector2(LEFT_SIDE, floor1),

            new Vector2(RIGHT_SIDE, floor2),
            new Vector2(0.0f, floor2),
            new Vector2(LEFT_SIDE, floor2),

            new Vector2(RIGHT_SIDE, floor3),
            new Vector2(0.0f, floor3),
            new Vector2(LEFT_SIDE, floor3),
        };

        Room room = m_gameController.currentRoom;
        if (room is PhantomKingRoom)
        {
            PhantomKingRoom phantomRoom = room as PhantomKingRoom;
            phantomRoom.darkenRoom(true, true);
        }

        m_king.animator.Play("fade-out", OnFadeOut);
    }

    private void OnFadeOut()
    {
        m_king.animator.gameObject.SetActive(false);
        m_king.m_eyes.gameObject.SetActive(true);

        Player player = m_gameController.player;
        Vector2 nextPosition = player.position;

        // nextPosition starts at the player's own position, and its distance of 0 fails the test,
        // so at least one spot is always drawn. Draws repeat until the spot is more than 2 units
        // from the player and more than 1 unit from where the king is now, so the eyes never
        // reappear in place.
        while(Vector2.Distance(nextPosition, player.position) <= MIN_PLAYER_DISTANCE || Vector2.Distance(nextPosition, m_king.position) <= 1f)
        {
            nextPosition = m_fadePositions[Random.Range(0, m_fadePositions.Length)];
        }

        m_king.position = nextPosition;

        // For example, with max health 100: above 50 uses the slow animation and a 1.2 s delay,
        // above 25 up to 50 uses the medium one with 0.9 s, and 25 or less uses the fast one with
        // 0.6 s. The delayed call fires the shot; the animation's completion callback advances the
        // loop.
        if(m_king.health.currentHealth > m_king.health.maxHealth * 0.5f)
        {
            m_king.m_eyes.Play("fire-projectile", OnAfterFireProjectile);
            DOVirtual.DelayedCall(PROJECTILE_FIRE_DELAY_SLOW, FireProjectile);
        }
        else if(m_king.health.currentHealth > m_king.health.maxHealth * 0.25f)
        {
            m_king.m_eyes.Play("fire-projectile-medium", OnAfterFireProjectile);
            DOVirtual.DelayedCall(PROJECTILE_FIRE_DELAY_MEDIUM, FireProjectile);
        }
        else
        {
            m_king.m_eyes.Play("fire-projecitle-fast", OnAfterFireProjectile);
            DOVirtual.DelayedCall(PROJECTILE_FIRE_DELAY_FAST, FireProjectile);
        }
    }

    private void FireProjectile()
    {
        AudioController.Play("PhantomKing-ShootProjectile");

        Player player                       = m_gameController.player;
        Room room                           = m_gameController.currentRoom;

        Bullet projectile                   = room.Spawn<Bullet>(EntityType.PROJECTILE, "PhantomKingProjectile", false, true);
        projectile.position                 = m_king.position;
        
        // The direction is the normalized vector to the player's position at the moment of firing,
        // not at the moment the eyes appeared.
        projectile.shootDefault(1.0f, (player.position - m_king.position).normalized, false, false);
    }

    private void OnAfterFireProjectile()
    {
        // Each completed eye animation counts as one shot.
        m_projectileFireCount++;

        if(m_projectileFireCount >= m_projectileFireTimes)
        {
            m_king.m_eyes.gameObject.SetActive(false);

            Room room = m_gameController.currentRoom;
            if(room is PhantomKingRoom)
            {
                PhantomKingRoom phantomRoom = room as PhantomKingRoom;
                phantomRoom.lightenRoom();
            }

            m_king.changeState(PhantomKing.State.FADE_IN_AND_OUT);
        }
        else
        {
            // Reuses OnFadeOut to pick a new spot and start the next shot.
            OnFadeOut();
        }

    }
}

/*
 * Moves the king around a three-by-three grid (x of -1.5, 0 and 1.5 on floors 0 to 2) by chaining
 * fade animations, then hands over to COLUMN_ATTACK. Each fade-in ends in OnFadeIn, which counts
 * it and then either fades out again or finishes. With two fades the order is: fade out, fade in,
 * fast fade out, fade in, column attack. The king can't be hit during this state and deals damage
 * only while faded in.
 */
using UnityEngine;

public class PhantomKingFadeInAndOutState : PhantomKingBossState
{
    public const float RIGHT_SIDE = 1.5f;
    public const float LEFT_SIDE = -1.5f;
    public const float MIN_PLAYER_DISTANCE = 1f;
    public const int MIN_TIMES_TO_FADE = 2;
    public const int MAX_TIMES_TO_FADE = 4;

    private int m_timesToFade;
    private int m_fadeCount;
    private Vector2[] m_fadePositions;

    public PhantomKingFadeInAndOutState(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
    {
        Room room = m_gameController.currentRoom;
        float floor0 = room.getFloorYPos(0);
        float floor1 = room.getFloorYPos(1);
        float floor2 = room.getFloorYPos(2);

        m_fadePositions = new Vector2[]
        {
            new Vector2(RIGHT_SIDE, floor0), new Vector2(0f, floor0), new Vector2(LEFT_SIDE, floor0),
            new Vector2(RIGHT_SIDE, floor1), new Vector2(0f, floor1), new Vector2(LEFT_SIDE, floor1),
            new Vector2(RIGHT_SIDE, floor2), new Vector2(0f, floor2), new Vector2(LEFT_SIDE, floor2)
        };

        // The int overload of Random.Range excludes its maximum, so the +1 gives 2 to 4 fades.
        m_timesToFade = Random.Range(MIN_TIMES_TO_FADE, MAX_TIMES_TO_FADE + 1);
        m_fadeCount = 0;

        m_king.setInvincible(true);
        m_king.hitBox.active = false;
        m_king.damager.active = false;

        // If the sprite is hidden there is nothing to fade out of, so the king appears straight
        // away.
        if (!m_king.animator.gameObject.activeSelf)
        {
            m_king.animator.gameObject.SetActive(true);
            fadeIn();
        }
        else
        {
            fadeOut();
        }
    }

    private void fadeOut()
    {
        m_king.damager.active = false;
        m_king.animator.Play(m_fadeCount == 0 ? "fade-out" : "fade-out-fast", fadeIn);
    }

    private void fadeIn()
    {
        Player player = m_gameController.player;
        Vector2 nextPosition = player.position;

        // Starting from the player's position forces at least one pick. Picks are redrawn while
        // they are within 1 unit of the player or of the king's current spot, so the king always
        // moves.
        while (Vector2.Distance(nextPosition, player.position) <= MIN_PLAYER_DISTANCE || Vector2.Distance(nextPosition, m_king.position) <= 1f)
        {
            nextPosition = m_fadePositions[Random.Range(0, m_fadePositions.Length)];
        }

        m_king.position = nextPosition;
        m_king.animator.Play("fade-in", OnFadeIn);
    }

    private void OnFadeIn()
    {
        m_king.damager.active = true;
        m_fadeCount++;

        if (m_fadeCount >= m_timesToFade)
        {
            m_king.animator.Play("idle");
            m_king.changeState(PhantomKing.State.COLUMN_ATTACK);
        }
        else
        {
            fadeOut();
        }
    }
}

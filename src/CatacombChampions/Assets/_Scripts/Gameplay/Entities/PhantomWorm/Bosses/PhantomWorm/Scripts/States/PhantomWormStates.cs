/// <summary>
/// Moves the worm along a random path. enter turns damage on, makes the body vulnerable, and keeps
/// the head invincible unless all links are dead. Each update punches one part every PUNCH_DELAY
/// (0.12 s) in round-robin order and moves all parts from last to first. Once part 0 finishes the
/// path, it switches to PATH_ATTACK, spawning bomber slimes first for the isCCBoss variant.
/// </summary>
public class PhantomWormPathState : PhantomWormBossState
{
    public const float PUNCH_DELAY = .12f;
    
    private float m_punchTimer;
    private int m_currentPartIndex;

    public PhantomWormPathState(BossEntity p_boss) : base(p_boss)
    {

    }

    public override void enter()
    {
        m_punchTimer = 0f;
        m_currentPartIndex = 0;
        m_worm.setDamager(true);
        m_worm.setInvincible(false);
        m_worm.head.setInvincible(!m_worm.allLinksDead);
        m_worm.StartRandomPath();
    }

    public override void update(float p_delta)
    {
        m_punchTimer += p_delta;
        if (m_punchTimer >= PUNCH_DELAY)
        {
            m_punchTimer = 0f;
            // The index wraps to 0 after the last part; with 5 parts the order is 0 to 4, then 0
            // again.
            m_worm.m_parts[m_currentPartIndex].punch();
            m_currentPartIndex++;
            if (m_currentPartIndex >= m_worm.m_parts.Count)
            {
                m_currentPartIndex = 0;
            }
        }
        
        for (int i = m_worm.m_parts.Count - 1; i > -1; i--)
        {
            if (m_worm.m_parts[i] != null)
            {
                m_worm.m_parts[i].UpdatePathMovement();
            }
        }

        if (m_worm.m_parts[0].PathFinished)
        {
            if (m_worm.isCCBoss) {
                m_worm.SpawnBomberSlimes();
            }
            m_worm.changeState(PhantomWorm.State.PATH_ATTACK);
        }
    }
}

/// <summary>
/// Base for the Phantom King's states; m_king holds the boss as a PhantomKing, or null if it is not
/// one.
/// </summary>
public class PhantomKingBossState : BossState
{
    public PhantomKing m_king;

    public PhantomKingBossState(BossEntity p_boss) : base(p_boss)
    {
        m_king = p_boss as PhantomKing;
    }
}

/// <summary>
/// Base for worm states; m_worm is null if the boss is not a PhantomWorm.
/// </summary>
public class PhantomWormBossState : BossState
{
    public PhantomWorm m_worm;

    public PhantomWormBossState(BossEntity p_boss) : base(p_boss)
	{
        m_worm = p_boss as PhantomWorm;
	}
}

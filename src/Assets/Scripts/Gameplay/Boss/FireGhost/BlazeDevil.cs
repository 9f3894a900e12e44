// The Blaze Devil: the fire boss of the Catacomb Champions, faster and hotter; dies through GAME_BOSS_DEAD_CC.
public class BlazeDevil : FireBossEntity
{
	public override void initialize()
	{
		isCCBoss = true;
		m_fireballs = 5;
		m_flamePillars = 6;
		base.initialize();
	}
}

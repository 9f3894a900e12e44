/// <summary>
/// CC-death fire boss with five fireballs and six pillars.
/// </summary>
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

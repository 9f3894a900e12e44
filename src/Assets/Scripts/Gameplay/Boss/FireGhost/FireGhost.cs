/// <summary>
/// A FireBossEntity whose initialize clears isCCBoss before the base initialize runs.
/// </summary>
public class FireGhost : FireBossEntity
{
	public override void initialize()
	{
		isCCBoss = false;
		base.initialize();
	}
}

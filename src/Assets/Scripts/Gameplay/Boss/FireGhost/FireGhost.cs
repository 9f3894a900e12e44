// The Fire Ghost (the Fire Spirit of the bestiary): the fire boss of the story rooms, it leaves the boss key behind.
public class FireGhost : FireBossEntity
{
	public override void initialize()
	{
		isCCBoss = false;
		base.initialize();
	}
}

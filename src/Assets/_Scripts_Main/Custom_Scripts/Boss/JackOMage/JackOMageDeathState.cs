/// <summary>
/// Turns off Jack's head hit box, then runs the shared boss-key death.
/// </summary>
public class JackOMageDeathState : BossKeyDeathState
{
	public JackOMageDeathState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		((JackOMage)m_boss).headHitBox.active = false;
		base.enter();
	}
}

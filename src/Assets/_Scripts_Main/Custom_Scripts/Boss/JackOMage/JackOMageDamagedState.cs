/// <summary>
/// Jack's hit reaction: it makes Jack invincible and hitless, clears bombs and vines, plays the
/// damaged clip and then starts the vine attack.
/// </summary>
public class JackOMageDamagedState : JackOMageBossState
{
	public JackOMageDamagedState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		AudioController.Play("JackDamage");
		m_jack.setInvincible(true);
		m_jack.hitBox.active = false;
		m_jack.explodeBombs();
		m_jack.despawnVineBarriers();
		// The state ends only through this animation callback.
		m_jack.animator.Play(JackAnimations.damaged, OnDamageComplete);
	}

	private void OnDamageComplete()
	{
		m_jack.changeState(JackOMage.State.VINE_ATTACK);
	}
}

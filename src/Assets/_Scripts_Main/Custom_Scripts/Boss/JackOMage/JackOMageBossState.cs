/*
 * Base for JackOMage states; it caches the boss cast, which is null for any other boss.
 */
using UnityEngine;

public class JackOMageBossState : BossState
{
	public JackOMage m_jack;
	public JackOMageBossState(BossEntity p_boss):base(p_boss)
	{
		m_jack = m_boss as JackOMage;
	}
}

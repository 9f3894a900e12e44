/// <summary>
/// Base for boss states: keeps the boss as a BossEntity and caches the application and view
/// controllers.
/// </summary>
public class BossState : EntityState
{
	protected BossEntity m_boss;

	protected ApplicationController m_controller;
	protected ViewController m_viewController;

	public BossState(BossEntity p_boss) : base(p_boss)
	{
		m_boss = p_boss;

		m_controller = Singleton<ApplicationController>.Instance;
		m_viewController = m_controller.GetController<ViewController>();
	}
}

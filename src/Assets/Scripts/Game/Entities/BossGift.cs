/// <summary>
/// On initialize, the gift takes its contents from the game controller and registers itself as
/// currentGift. On destroy it clears that reference only if it is still the current gift, so a
/// newer gift stays registered.
/// </summary>
public class BossGift : Entity
{
	public GiftContents contents;

	public override void initialize()
	{
		base.initialize();
		contents = m_gameController.GetGiftContents();
		m_gameController.currentGift = this;
	}

	public override void destroy()
	{
		if (m_gameController.currentGift == this)
			m_gameController.currentGift = null;
		base.destroy();
	}
}

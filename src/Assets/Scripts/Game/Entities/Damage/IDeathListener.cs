/// <summary>
/// Callback that receives the entity whose death it is told about.
/// </summary>
public interface IDeathListener
{
	void OnEntityDeath(Entity p_entity);
}

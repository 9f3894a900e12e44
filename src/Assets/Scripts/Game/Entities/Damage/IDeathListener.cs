// Told when an entity it listens to dies.
public interface IDeathListener
{
	void OnEntityDeath(Entity p_entity);
}

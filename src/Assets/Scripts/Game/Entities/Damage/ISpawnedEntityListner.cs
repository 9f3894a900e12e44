/// <summary>
/// Callback telling an entity that another entity spawned a new one.
/// </summary>
public interface ISpawnedEntityListner
{
	void OnOtherEntitySpawnedEntity(Entity p_spawner, Entity p_entity);
}

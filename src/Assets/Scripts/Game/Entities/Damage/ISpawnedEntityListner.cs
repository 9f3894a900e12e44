// Told when an entity it listens to spawned another entity.
public interface ISpawnedEntityListner
{
	void OnOtherEntitySpawnedEntity(Entity p_spawner, Entity p_entity);
}

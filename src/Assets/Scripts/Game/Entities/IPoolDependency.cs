using System.Collections.Generic;

// A pooled prefab that is not an entity but needs other prefabs pooled too.
public interface IPoolDependency
{
	List<EntityPrefabDependency> GetPrefabDependencies();
}

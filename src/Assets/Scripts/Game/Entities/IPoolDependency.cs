/*
 * Declares a method returning the prefab dependencies its implementer needs.
 */
using System.Collections.Generic;

public interface IPoolDependency
{
	List<EntityPrefabDependency> GetPrefabDependencies();
}

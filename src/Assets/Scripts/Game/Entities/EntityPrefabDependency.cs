/// <summary>
/// Names a prefab and how many copies an entity depends on.
/// </summary>
public class EntityPrefabDependency
{
	public string name;
	public int count;

	public EntityPrefabDependency(string p_name, int p_count)
	{
		name = p_name;
		count = p_count;
	}
}

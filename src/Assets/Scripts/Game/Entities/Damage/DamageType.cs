/// <summary>
/// Enumerates three damage kinds: physical, fire and poison.
/// </summary>
public enum DamageType
{
	PHYSICAL,
	FIRE,
	POISON,
}

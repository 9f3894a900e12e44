// The pool group an entity belongs to.
public enum EntityType
{
	NONE,
	UNDEFINED,
	PLAYER,
	ENEMY,
	BOSS,
	PROJECTILE,
	PICKUP,
	FAMILIAR,
	NPC,
	DONT_DESTROY_ON_LOAD,
}

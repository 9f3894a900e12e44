/// <summary>
/// Side an entity belongs to; HitBox sets PLAYER for player-side entity types.
/// </summary>
public enum Team
{
	ENEMY,
	PLAYER,
}

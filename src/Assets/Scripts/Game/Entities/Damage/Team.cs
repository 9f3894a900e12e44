// The side of a damager or a hit box: damagers only hurt the hit boxes of the other side.
public enum Team
{
	ENEMY,
	PLAYER,
}

using System;

// What a hit does: who/what dealt it (id: the enemy's bestiary key, or "flashlight"), how much, of which kind.
[Serializable]
public class DamageInfo
{
	public string id = string.Empty;
	public int amount = 1;
	public DamageType type = DamageType.PHYSICAL;
	public bool floorHazard;
}

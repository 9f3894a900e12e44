/*
 * Serializable settings for one hit's damage: id, amount and type.
 */
using System;

[Serializable]
public class DamageInfo
{
	public string id = string.Empty;
	public int amount = 1;
	public DamageType type = DamageType.PHYSICAL;
	public bool floorHazard;
}

/*
 * Holds one set of gameplay modifiers as plain serializable public fields: integer heart changes,
 * switches for healing, revival, immunities, shields, spawns and movement effects, and float
 * modifiers for invincibility, speed, damage, drops and heart fill and drain. It has no behaviour
 * of its own, so whatever reads it decides how each value applies; every field defaults to zero or
 * false.
 */
using System;

// the heart modifiers count whole hearts (GameController.UseMaltoseMachine)
[Serializable]
public class MaltoseData
{
	public int heartsModifier;
	public int soulHeartModifier;
	public int maxHeartsModifier;
	public bool healAll;
	public bool removeAllHearts;
	public bool removeHalfHearts;
	public bool reviveOnDeath;
	public bool healAfterRoom;

	public float invincibilityTimeModifier;
	public float soulValueModifier;
	public float speedModifier;
	public float chainDrainModifier;
	public float heartFillModifier;
	public float heartDrainModifier;
	public float fireDamageModifier;
	public float poisonDamageModifier;
	public float physicalDamageModifier;
	public float projectileDamageModifier;
	public float heartDropModifier;
	public float soulHeartDropModifier;

	public bool poisonBody;
	public bool floorHazardImmunity;
	public bool bubbleGumShield;
	public int bubbleGumShieldHealth;

	public bool reaperSpawn;
	public bool fireflySpawn;
	public bool mousseSpawn;
	public bool bunberSpawn;
	public bool zekeSpawn;

	public bool spicyFeet;
	public bool voidMolli;
	public bool zappyMolli;
	public bool slippery;
}

using System;

// What one use of the maltose machine does to the run (GameController.UseMaltoseMachine):
// hearts are counted in whole hearts, the modifiers are added to the run's multipliers.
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

/*
 * Holds one run's saved progress: mode, room position, health, treasures and NPCs, collected
 * totals, and the stat multipliers and effect flags that treasures and charms set. The constructor
 * sets every multiplier to 1 and every string to empty; the other numbers and flags start at 0 or
 * false. IncrementRoomIndex moves to the next room and records whether a non-treasure room was
 * just cleared. GetCurrentBossRoom and IsCCMode then read that record, and only while the mode
 * matches the one it was recorded in. HasEffectBeenApplied checks whether a treasure's effect is
 * already active.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

[Serializable]
public class GameState
{
	public bool valid;
	public bool dead;
	public GameMode gameMode;
	public bool speedRunValid;

	public string currentRoom;
	public int currentRoomIndex;
	//the last room that was not a treasure room
	public string lastRoom;
	public int totalRoomsCleared;
	//lastRoom's boss was just defeated (in bossRoomClearedMode) and its next room not yet played
	public bool bossRoomCleared;
	public GameMode bossRoomClearedMode;

	public int hp;
	public int maxHp;
	public int shp;

	public string currentFlashlight;

	public bool generateNewTreasures;
	public List<string> queuedTreasures;
	public int currentTreasureIndex;
	public List<string> equipedTreasures;
	public List<string> npcs;
	public int currentNpcIndex;

	public int totalSoulsCollected;
	public int totalEctoplasmCollected;
	public int totalGhostsDefeated;
	public int totalPhantomTokensCollected;
	public int highestStreak;

	public bool showCompleteScreen;
	public bool collectedReward;
	public bool finishedLevelUp;
	public bool usedSoulDoubler;
	public bool doubledSoulsUsingAds;
	public bool playerRevivedUsingAds;
	public bool hasGhostGift;

	public float invincibilityTimeMultiplier;
	public float chainDrainMultiplier;
	public float heartDrainMultiplier;
	public float heartFillMultiplier;
	public float fireDamageMultiplier;
	public float poisonDamageMultiplier;
	public float physicalDamageMultipler;
	public float projectileDamageMultiplier;
	public float speedMultiplier;
	public float candiesPercent;
	public float cursesPercent;
	public float heartValue;
	public float soulHeartValue;
	public float soulValue;
	public float ectoplasmValue;
	public float heartDropMultiplier;
	public float soulHeartDropMultiplier;
	public float soulDropMultiplier;
	public float ectoplasmDropMultiplier;
	public float noDamagePercent;
	public float xpPercentBonus;
	public float magnetAttractDistance;

	public int healAfterRoomAmount;
	public int bubbleGumShieldHealth;
	public int soulRemovalAfterRoom;
	public int soulGainFromEating;
	public int dropEmberStepCount;
	public int enemyDestroyCount;
	public int soulNumber;
	public int ectoplasmNumber;

	public bool healAfterRoom;
	public bool reviveOnDeath;
	public bool poisonBody;
	public bool floorHazardImmunity;
	public bool bubbleGumShield;
	public bool slippery;
	public bool spicyFeet;
	public bool voidMolli;
	public bool zappyMolli;
	public bool flashlightsDestroyProjectiles;
	public bool hasDiscoveryCharm;
	public bool hasShockwaveCharm;
	public bool maltoseMachineEnabled;
	public bool sugarBombGauge;
	public bool candyBurstGauge;
	public bool ectoMeter;
	public bool soulMeter;

	public bool gooberSpawn;
	public bool boobatSpawn;
	public bool talvanixSpawn;
	public bool hopscotchSpawn;
	public bool valroVelSpawn;
	public bool goldenValroVelSpawn;
	public bool reaperSpawn;
	public bool fireflySpawn;
	public bool mousseSpawn;
	public bool bunberSpawn;
	public bool zekeSpawn;

	public GameState()
	{
		gameMode = GameMode.NORMAL;
		currentRoom = string.Empty;
		lastRoom = string.Empty;
		currentFlashlight = string.Empty;
		queuedTreasures = new List<string>();
		equipedTreasures = new List<string>();
		npcs = new List<string>();

		// 1 is the neutral multiplier; a 0 here would cancel the stat it scales.
		invincibilityTimeMultiplier = 1f;
		chainDrainMultiplier = 1f;
		heartDrainMultiplier = 1f;
		heartFillMultiplier = 1f;
		fireDamageMultiplier = 1f;
		poisonDamageMultiplier = 1f;
		physicalDamageMultipler = 1f;
		projectileDamageMultiplier = 1f;
		speedMultiplier = 1f;
		candiesPercent = 1f;
		cursesPercent = 1f;
		heartValue = 1f;
		soulHeartValue = 1f;
		soulValue = 1f;
		ectoplasmValue = 1f;
		heartDropMultiplier = 1f;
		soulHeartDropMultiplier = 1f;
		soulDropMultiplier = 1f;
		ectoplasmDropMultiplier = 1f;
	}

	public string GetCurrentBossRoom()
	{
		// Uses the cleared room only while the mode is unchanged; after a NORMAL clear followed by
		// a switch to BOSS_RUSH, currentRoom is returned.
		return bossRoomCleared && bossRoomClearedMode == gameMode ? lastRoom : currentRoom;
	}

	//the rooms after the Evil Room belong to the Candies 'n Curses run
	public bool IsCCMode()
	{
		// An ordinal comparison, so only an exact, case-sensitive "CC" suffix counts.
		return GetCurrentBossRoom().EndsWith("CC", StringComparison.Ordinal);
	}

	public void IncrementRoomIndex()
	{
		// Leaving a treasure room neither counts as a clear nor changes lastRoom.
		bossRoomCleared = currentRoom != GDEItemKeys.Room_TreasureRoom;
		bossRoomClearedMode = gameMode;
		if (bossRoomCleared)
		{
			lastRoom = currentRoom;
			totalRoomsCleared++;
		}

		currentRoomIndex++;
		// Past the last room, currentRoom becomes empty instead of null.
		currentRoom = GameSettings.getRoom(currentRoomIndex) ?? string.Empty;
	}

	public bool HasEffectBeenApplied(string p_treasureKey)
	{
		GDETreasureData data = new GDETreasureData(p_treasureKey);
		// True if any effect the treasure grants is already on; a treasure that grants none of
		// these always gives false.
		return (data.reviveOnDeath && reviveOnDeath) || (data.poisonBody && poisonBody)
			|| (data.floorHazardImmunity && floorHazardImmunity) || (data.bubbleGumShield && bubbleGumShield)
			|| (data.slippery && slippery) || (data.spicyFeet && spicyFeet) || (data.voidMolli && voidMolli)
			|| (data.zappyMolli && zappyMolli) || (data.summonReaper && reaperSpawn) || (data.summonFirefly && fireflySpawn)
			|| (data.summonMousse && mousseSpawn) || (data.summonBunber && bunberSpawn) || (data.summonZeke && zekeSpawn);
	}
}

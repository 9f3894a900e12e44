/*
 * Builds charm description text by replacing placeholder tokens with values from the charm's
 * upgrade record for a given level. The upgrade records are loaded from game data on first use and
 * then cached in a static list. Records are matched by a key built from the charm id and level.
 * ToDescription passes a charm's description, key and current level to
 * replacePropertiesWithValues. That method fetches the single matching record through
 * getCharmUpgradeData and applies each replacement in turn.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public static class CharmUtils 
{
	/// <summary>
	/// Cache for every charm upgrade record; it stays null until the property below is first read.
	/// </summary>
	static List<GDECharmUpgradesData> m_charmUpgradeData;

	static List<GDECharmUpgradesData> charmUpgradeData
	{
		get
		{
			// Loads the records on first access only; every later call reuses the same list.
			if (m_charmUpgradeData == null)
			{
				m_charmUpgradeData = GDEDataManager.GetAllItems<GDECharmUpgradesData>();
			}
			return m_charmUpgradeData;
		}
	}

	public static GDECharmUpgradesData getCharmUpgradeData(string p_charmId, int p_level)
	{
		// A charm id "abc" at level 2 gives the key "abc_Level_2".
		string key = string.Format("{0}_Level_{1}", p_charmId, p_level);
		// List.Find returns the first record whose key matches, or the type's default when none
		// does.
		GDECharmUpgradesData charmUpgradeData = CharmUtils.charmUpgradeData.Find(x => x.Key == key);
		return charmUpgradeData;
	}

	public static string ToDescription(this GDECharmData p_data, CharmState p_state)
	{
		string description = p_data.description;
		// Uses the charm's data key and the level held in its state, so the text reflects that
		// level's upgrade record.
		return description.replacePropertiesWithValues(p_data.Key, p_state.level);
	}

	public static string replacePropertiesWithValues(this string description, string p_key, int p_level)
	{
		// Every replacement below reads from this record, so a record must exist for this key and
		// level.
		GDECharmUpgradesData upgradeData = getCharmUpgradeData(p_key, p_level);
		// Scaled by 4 and made positive: a modifier of -0.75 is shown as 3.
		description = description.Replace("{heartsModifier}", Mathf.Abs((upgradeData.heartsModifier * 4)).ToString());
		description = description.Replace("{soulHeartModifier}", Mathf.Abs((upgradeData.soulHeartModifier * 4)).ToString());
		description = description.Replace("{heartDropMultiplier}", upgradeData.heartDropMultiplier.ToString());
		description = description.Replace("{healAfterRoomAmount}", upgradeData.healAfterRoomAmount.ToString());
		description = description.Replace("{ectoplasmDropMultiplier}", upgradeData.ectoplasmDropMultiplier.ToString());
		description = description.Replace("{heartDrainMultiplier}", upgradeData.heartDrainMultiplier.ToString());
		description = description.Replace("{healAfterRoom}", upgradeData.healAfterRoom.ToString());
		description = description.Replace("{reviveOnDeath}", upgradeData.reviveOnDeath.ToString());
		description = description.Replace("{invincibilityTimeMultiplier}", upgradeData.invincibilityTimeMultiplier.ToString());
		description = description.Replace("{soulHeartDropMultiplier}", upgradeData.soulHeartDropMultiplier.ToString());
		description = description.Replace("{chainDrainMultiplier}", upgradeData.chainDrainMultiplier.ToString());
		description = description.Replace("{fireProof}", upgradeData.fireProof.ToString());
		description = description.Replace("{poisonProof}", upgradeData.poisonProof.ToString());
		description = description.Replace("{fireDamageMultiplier}", upgradeData.fireDamageMultiplier.ToString());
		description = description.Replace("{poisonDamageMultiplier}", upgradeData.poisonDamageMultiplier.ToString());
		description = description.Replace("{physicalDamageMultiplier}", upgradeData.physicalDamageMultiplier.ToString());
		description = description.Replace("{projectileDamageMultiplier}", upgradeData.projectileDamageMultiplier.ToString());
		description = description.Replace("{speedMultiplier}", upgradeData.speedMultiplier.ToString());
		description = description.Replace("{bossHealthMultiplier}", upgradeData.bossHealthMultiplier.ToString());
		description = description.Replace("{slippery}", upgradeData.slippery.ToString());
		description = description.Replace("{poisonBody}", upgradeData.poisonBody.ToString());
		description = description.Replace("{bubbleGumShield}", upgradeData.bubbleGumShield.ToString());
		description = description.Replace("{candiesEnabled}", upgradeData.candiesEnabled.ToString());
		description = description.Replace("{cursesEnabled}", upgradeData.cursesEnabled.ToString());
		description = description.Replace("{heartCollectedMultiplier}", upgradeData.heartCollectedMultiplier.ToString());
		// Converts a fraction to a whole percent: 0.25 becomes 25, and 0.333 rounds to 33. An
		// empty format string gives the default number format.
		description = description.Replace("{noDamagePercentChance}", Mathf.RoundToInt(upgradeData.noDamagePercentChance * 100).ToString(string.Empty));
		description = description.Replace("{flashlightDestroysProjectiles}", upgradeData.flashlightDestroysProjectiles.ToString());
		description = description.Replace("{soulRemovalAfterRoom}", upgradeData.soulRemovalAfterRoom.ToString());
		// Scaled by 4 without taking the absolute value, so a negative value stays negative in the
		// text.
		description = description.Replace("{soulGainFromEating}", (upgradeData.soulGainFromEating*4).ToString());
		description = description.Replace("{dropEmberStepCount}", upgradeData.dropEmberStepCount.ToString());
		description = description.Replace("{bubbleGumShieldHealth}", upgradeData.bubbleGumShieldHealth.ToString());
		description = description.Replace("{enemyDestroyCount}", upgradeData.enemyDestroyCount.ToString());
		description = description.Replace("{ectoplasmNumber}", upgradeData.ectoplasmNumber.ToString());
		description = description.Replace("{soulNumber}", upgradeData.soulNumber.ToString());
		// Same fraction-to-percent rounding as above: 0.1 becomes 10.
		description = description.Replace("{xpPercentBonus}", Mathf.RoundToInt(upgradeData.xpPercentBonus * 100).ToString(string.Empty));
		description = description.Replace("{magnetAttractDistance}", upgradeData.magnetAttractDistance.ToString());
		// Any placeholder not listed above is left in the text unchanged.
		return description;
	}
}

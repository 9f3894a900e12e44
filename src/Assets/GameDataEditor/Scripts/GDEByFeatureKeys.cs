/*
 * Defines one string key per schema name as static fields of a single class, each holding text
 * identical to its own field name.
 */
using UnityEngine;

namespace GameDataEditor
{
	public class GDESchemaKeys
	{
		/// <summary>
		/// These fields are static but neither const nor readonly, so any assignment changes the
		/// value that every later reader sees.
		/// </summary>
		public static string Achievements = "Achievements";
		public static string JournalEntry = "JournalEntry";
		public static string Flashlight = "Flashlight";
		public static string FlashlightUpgrades = "FlashlightUpgrades";
		public static string LevelProgression = "LevelProgression";
		public static string Dialogue = "Dialogue";
		public static string LoginBonusReward = "LoginBonusReward";
		public static string Charm = "Charm";
		public static string CharmUpgrades = "CharmUpgrades";
		public static string Bestiary = "Bestiary";
		public static string Pickup = "Pickup";
		public static string Room = "Room";
		public static string Treasure = "Treasure";
		public static string Hint = "Hint";
	}
}

/*
 * Keeps the saved state of each achievement, keyed by id. Initialize adds a blank state for every
 * known id that is missing and leaves existing entries untouched, so it can run on old saves
 * without duplicating them. GetAchievement finds an entry by id, giving null when none exists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AchievementsData
{
	//the achievement names without spaces, apostrophes and dashes (AchievementsController.CompleteAchievement)
	static readonly string[] IDS = {
		"BaronBreaker", "BugCrusher", "CandyConnoisseur", "ChallengeCrusher", "ChallengeMaster", "ChallengeSeeker",
		"CharmCollector", "CharmLover", "CollectorofOddities", "ComboKid", "ComboMaster", "ComboPro", "ComboSeeker",
		"CurseBreaker", "CurseCaptor", "CurseCrusher", "EternalBlasphemy", "ExplosiveHarvest", "Exterminator",
		"FireExtinguisher", "FlameSnuffer", "FlashlightCollector", "FlashlightTinkerer", "GhostAssassin", "GhostBuster",
		"GhostExterminator", "GhostSlayer", "HistoryoftheMansion", "HuntersSocietyRecruit", "ImposterKingToppler",
		"InnerStrength", "LordofLight", "NecroExorcist", "PumpkinSmasher", "ScholarlyPursuit", "SecretCollection",
		"SoulQueen", "SoulReaper", "SovereignofSouls", "SugarRushed", "SuperStrength", "Survivor", "TheTaleofTalvanix",
		"TrinketTycoon", "UltimatePower"
	};

	public List<AchievementState> achievements;

	public AchievementsData()
	{
		achievements = new List<AchievementState>();
	}

	public void Initialize()
	{
		for (int i = 0; i < IDS.Length; i++)
		{
			if (GetAchievement(IDS[i]) == null)
			{
				// New entries start incomplete, unclaimed and with a time of 0.
				achievements.Add(new AchievementState() { id = IDS[i] });
			}
		}
	}

	public AchievementState GetAchievement(string p_id)
	{
		// Returns the first match, or null if the id is not in the list.
		return achievements.Find(x => x.id == p_id);
	}
}

[Serializable]
public class AchievementState
{
	public string id;
	public bool complete;
	public bool claimed;
	public long timeCompleted;
}

using System;
using System.Collections.Generic;

// Per leaderboard (same index as PlayerLeaderboardData.leaderboards): the weekly prize waiting to be opened
// and the last weekly version the player was checked for.
[Serializable]
public class PlayerLeaderboardSavedData
{
	public List<bool> weeklyChallengePendingPrizes;
	public List<bool> weeklyChallengePendingPrizeIsGolden;
	public List<int> weeklyChallengesVersion;

	public PlayerLeaderboardSavedData()
	{
		weeklyChallengePendingPrizes = new List<bool>();
		weeklyChallengePendingPrizeIsGolden = new List<bool>();
		weeklyChallengesVersion = new List<int>();
		for (int i = 0; i < PlayerLeaderboardData.leaderboards.Count; i++)
		{
			weeklyChallengePendingPrizes.Add(false);
			weeklyChallengePendingPrizeIsGolden.Add(false);
			weeklyChallengesVersion.Add(0);
		}
	}
}

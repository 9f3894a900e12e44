/*
 * The constructor fills three parallel lists with one entry per leaderboard, meaning no pending
 * prize, not golden and version 0, and builds the leaderboard list if nothing has read it yet.
 */
using System;
using System.Collections.Generic;

// per leaderboard, same index as PlayerLeaderboardData.leaderboards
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

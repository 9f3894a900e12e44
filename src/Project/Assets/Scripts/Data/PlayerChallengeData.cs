using System;

// Kept in the save for older versions; the daily challenges live in DailyChallengeData
// and the weekly leaderboard challenges in PlayerLeaderboardSavedData.
[Serializable]
public class PlayerChallengeData
{
}

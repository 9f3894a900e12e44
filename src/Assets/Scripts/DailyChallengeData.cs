/*
 * Saved daily challenge progress: the loot box flag, the active challenges, the ids of completed
 * ones, and when challenges were last loaded, stored as DateTime ticks.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeData
{
    public DailyChallengeLootBoxState lootBox;
    public List<DailyChallengeState> currentChallenges;
    public List<string> completedChallenges;
    public long lastLoadedDailyChallenge;

    public DailyChallengeData()
    {
        lootBox = new DailyChallengeLootBoxState();
        currentChallenges = new List<DailyChallengeState>();
        completedChallenges = new List<string>();
        // Starts at DateTime.MinValue ticks (0), earlier than any real date.
        lastLoadedDailyChallenge = DateTime.MinValue.Ticks;
    }
}

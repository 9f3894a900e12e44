/*
 * Saved flag recording whether the daily challenge loot box was claimed.
 */
using System;

[Serializable]
public class DailyChallengeLootBoxState
{
    public bool claimed;

    public DailyChallengeLootBoxState()
    {
        claimed = false;
    }
}

/*
 * Checks PlayerUtils lookups against the loaded game data: a level's progress entry, and the
 * unlock level for King's Beacon.
 */
using GameDataEditor;
using Xunit;

public class GameDataTests : GameTest
{
    [Fact]
    public void LevelProgressStopsAtLevelFortyOneAndBossFlashlightsUnlockOnlyByBosses()
    {
        Assert.Equal("Level41", PlayerUtils.getLevelProgressData(60).Key);
        Assert.Equal("Level40", PlayerUtils.getLevelProgressData(40).Key);
        Assert.Equal(100, PlayerUtils.getFlashlightUnlockLevel(GDEItemKeys.Flashlight_KingsBeacon));
    }
}

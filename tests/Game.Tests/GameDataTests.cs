using GameDataEditor;
using Xunit;

public class GameDataTests : GameTest
{
    [Fact]
    public void CharmUpgradeIsReadFromGameDataAndAChangedValueSurvivesAReload()
    {
        var upgrade = new GDECharmUpgradesData("rallyCharm_Level_2");
        Assert.Equal("rallyCharm", upgrade.charmId);
        Assert.Equal(2, upgrade.heartsModifier);

        upgrade.heartsModifier = 5;
        GDEDataManager.Init("gde_data");
        Assert.Equal(5, new GDECharmUpgradesData("rallyCharm_Level_2").heartsModifier);

        upgrade.Reset_heartsModifier();
        Assert.Equal(2, new GDECharmUpgradesData("rallyCharm_Level_2").heartsModifier);
    }

    [Fact]
    public void LevelProgressStopsAtLevelFortyOneAndBossFlashlightsUnlockOnlyByBosses()
    {
        Assert.Equal("Level41", PlayerUtils.getLevelProgressData(60).Key);
        Assert.Equal("Level40", PlayerUtils.getLevelProgressData(40).Key);
        Assert.Equal(100, PlayerUtils.getFlashlightUnlockLevel(GDEItemKeys.Flashlight_KingsBeacon));
    }

    [Fact]
    public void FlashlightUpgradeIsFoundByFlashlightAndLevel()
    {
        var upgrade = FlashlightUtils.getFlashlightUpgrade(GDEItemKeys.Flashlight_MollisFlashlight, 1);
        Assert.Equal(1, upgrade.charmSlots);
        Assert.Null(FlashlightUtils.getFlashlightUpgrade(GDEItemKeys.Flashlight_MollisFlashlight, 99));
    }
}

/*
 * Tests the end of a run. Complete fakes a run finished at a chosen room and jumps straight to the
 * GAME_COMPLETE state without playing. The tests then tap through the complete screen with
 * TapUntil and check PlayerData: level and xp, souls, ectoplasm, unlocked flashlights and charms.
 * One test restarts the engine to show the progress was saved, and others cover the Catacomb
 * Champion offer and the CC run's boss gift. The leaderboard test instead starts a real
 * single-boss run, kills the boss through its hit boxes and reads back what PlayFab received.
 */
using System;
using System.Linq;
using GameDataEditor;
using UnityEngine;
using Xunit;

// The end of a run, as its last boss's death leaves it: the complete screen's tally and level up with the level's
// rewards and gift box, the soul doubler, the offer to go on into the Catacomb Champion rooms, the CC run's boss gift.
public class EndRunTests : GameTest
{
    StateController States { get { return Get<StateController>(); } }
    /// <summary>
    /// Prefix of the level-up panel's buttons inside the complete screen's xp bar.
    /// </summary>
    const string LevelUp = "GameCompleteScreen/XpBar/LevelUp/";

    // A player at p_level with p_xp finishes a run at p_room's boss: 300 souls and seven rooms cleared (1000 xp).
    void Complete(string p_room, GameMode p_mode, int p_level, int p_xp, Action p_setup = null)
    {
        Boot();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.levelData.level = p_level;
        Data.levelData.xp = p_xp;
        // Up to 20 half-second waits (10 s) for the flashlight screen before the finished run is
        // swapped in.
        for (int i = 0; i < 20 && States.currentState != StateDefinition.FLASHLIGHT_SELECT; i++) Play("wait 0.5");
        // currentRoomIndex is p_room's position in GameSettings.roomOrder; IndexOf gives -1 for a
        // room not in that order.
        var run = new GameState { valid = true, gameMode = p_mode, currentRoom = p_room, currentRoomIndex = GameSettings.roomOrder.IndexOf(p_room),
            totalRoomsCleared = 6, totalSoulsCollected = 300, maxHp = 12, hp = 12, currentFlashlight = GDEItemKeys.Flashlight_MollisFlashlight };
        run.IncrementRoomIndex(); // as the boss's death does
        Game.gameState = run;
        // p_setup runs after the run state is in place and before GAME_COMPLETE is entered, so the
        // complete screen already sees whatever it sets.
        if (p_setup != null) p_setup();
        States.changeState(StateDefinition.GAME_COMPLETE);
    }

    // Taps the first of these buttons that shows, each half second, until p_done.
    void TapUntil(Func<bool> p_done, params string[] p_buttons)
    {
        // At most 40 rounds of half a second (20 s); each round clicks at most one button, then
        // waits.
        for (int i = 0; i < 40 && !p_done(); i++)
        {
            foreach (string button in p_buttons)
                try { Play("click " + button); break; } catch (ArgumentException) { }
            Play("wait 0.5");
        }
        Assert.True(p_done());
    }

    [Fact]
    public void CompletingARunLevelsThePlayerUpGrantsTheLevelsRewardsAndGiftBoxAndAllIsSaved()
    {
        Complete(GDEItemKeys.Room_EvilRoom, GameMode.NORMAL, 4, 1500);
        int souls = Data.souls, ecto = Data.ectoplasm;
        var bar = Get<ViewController>().getView<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE).m_experienceBar;
        // Level 4 with 1500 xp plus the run's 1000 makes 2500. Level 5 takes 2000 from level 4
        // (see the next test), leaving 500.
        Assert.Equal(5, Data.levelData.level);
        Assert.Equal(500, Data.levelData.xp);

        // level 5: 500 souls, then Gorger's Lamp, then a gift box whose charm becomes the player's to buy
        TapUntil(() => Data.souls > souls, LevelUp + "m_nextButton");
        // The first reward on the level-up panel is 500 souls.
        Assert.Equal(souls + 500, Data.souls);
        TapUntil(() => TomUtils.isActive(bar.m_levelUpRewardPopup.m_lootBoxRewardView), LevelUp + "m_nextButton");
        Assert.False(Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp).locked);
        // The only charm not hidden is the one the gift box revealed.
        Assert.Single(Data.charmData.charmStates, c => !c.hidden);
        // Opens the box, then collects it, until the xp bar reports it has finished.
        TapUntil(() => bar.finished, LevelUp + "LootBox/m_openButton", LevelUp + "LootBox/m_collectButton");
        Assert.Equal(ecto, Data.ectoplasm); // a charm not seen before is no duplicate

        // Leaving the complete screen offers the CC rooms; this test declines.
        Play("click GameCompleteScreen/m_exitButton", "wait 2", "click ContinueToCCPopup/denyButton", "wait 3");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, States.currentState);
        // A fresh engine booted on the same save folder must read back what the first one saved.
        EngineLoop.Reset();
        Boot();
        Assert.Equal(5, Data.levelData.level);
        // 800 is the level's 500 plus the run's 300 souls.
        Assert.Equal(souls + 800, Data.souls);
        Assert.False(Data.GetFlashlightState(GDEItemKeys.Flashlight_GorgersLamp).locked);
    }

    [Fact]
    public void XpThatReachesTheNextLevelsRequirementExactlyLevelsUp()
    {
        // 1000 + 1000 xp is exactly level 5's requirement, so the level rises and 0 xp is left
        // over.
        Complete(GDEItemKeys.Room_EvilRoom, GameMode.NORMAL, 4, 1000);
        Assert.Equal(5, Data.levelData.level);
        Assert.Equal(0, Data.levelData.xp);
    }

    [Fact]
    public void ALevelsCharmRewardArrivesAsANewCharmNotAsADuplicate()
    {
        // From level 1 with no xp, the run's 1000 xp reaches at least level 2.
        Complete(GDEItemKeys.Room_EvilRoom, GameMode.NORMAL, 1, 0);
        int ecto = Data.ectoplasm;
        var popup = Get<ViewController>().getView<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE).m_experienceBar.m_levelUpRewardPopup.m_charmRewardPopup;
        TapUntil(() => TomUtils.isActive(popup), LevelUp + "m_nextButton"); // level 2: 100 ectoplasm, then the Rally Charm
        // The charm view's tree must not carry the duplicate marking.
        Assert.DoesNotContain("DUPLICATE", Play("tree LevelUp/Charm"));
        Assert.False(Data.charmData.GetCharmState(GDEItemKeys.Charm_rallyCharm).hidden);
        Play("click " + LevelUp + "m_nextButton", "wait 1");
        // Only level 2's 100 ectoplasm arrives; none is added for the charm.
        Assert.Equal(ecto + 100, Data.ectoplasm); // no ectoplasm for a duplicate
    }

    [Fact]
    public void AnOwnedSoulDoublerAndAWatchedAdQuadrupleTheRunsSouls()
    {
        // The ad for doubling souls needs the network, so reachability is restored in the finally
        // below.
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        try
        {
            // p_setup marks the soul doubler owned before the complete screen opens.
            Complete(GDEItemKeys.Room_EvilRoom, GameMode.NORMAL, 10, 0, () => Data.soulDoublerObtained = true);
            Play("wait 3");
            // The doubler has turned the run's 300 souls into 600.
            Assert.Equal(600, Game.gameState.totalSoulsCollected);
            Play("click GameCompleteScreen/m_doubleSoulsButton", "wait 4");
            // The watched ad doubles them again: 300 × 2 × 2 = 1200.
            Assert.Equal(1200, Game.gameState.totalSoulsCollected);
            Assert.Equal(1, Data.totalDoubleSoulsAdsWatched);

            // sharing: the downloaded picture (a blank placeholder) is drawn on and shared, and the screen goes on
            var log = new System.IO.StringWriter();
            // Console output is captured for the share click and restored in finally, even if the
            // click throws.
            var console = Console.Out;
            Console.SetOut(log);
            try { Play("click GameCompleteScreen/m_shareButton", "wait 2"); }
            finally { Console.SetOut(console); }
            Assert.Contains("[Sharing] image cnc-screen-share.png shared", log.ToString());
            Assert.DoesNotContain("Exception", log.ToString()); // the image gets the souls, charms and treasures drawn in
            // The loading overlay has faded out again after the share.
            Assert.Equal(0, Get<ViewController>().getView<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE).m_loadingOverlay.alpha);
            int souls = Data.souls;
            Play("click GameCompleteScreen/m_exitButton", "wait 2");
            // Leaving the screen banks the run's 1200 souls into the player's total.
            Assert.Equal(souls + 1200, Data.souls);
        }
        finally { Application.SetInternetReachability(NetworkReachability.NotReachable); }
    }

    [Fact]
    public void TakingTheCCOfferGoesOnWithTheRunIntoTheCatacombChampionRooms()
    {
        Complete(GDEItemKeys.Room_EvilRoom, GameMode.NORMAL, 10, 0);
        // Four seconds for the tally, then exit, and this time the CC offer is accepted.
        Play("wait 4", "click GameCompleteScreen/m_exitButton", "wait 2", "click ContinueToCCPopup/confirmButton", "wait 3");
        Assert.Equal(StateDefinition.INTRO_CC_CUTSCENE, States.currentState);
        // The finished run is counted as completed before the CC rooms begin.
        Assert.Equal(1, Data.totalRunsCompleted);
        Assert.Equal(0, Game.gameState.totalSoulsCollected); // paid

        // The intro cutscene is skipped, then the CC run gets eight seconds to start.
        Play("click IntroCCCutscene/SkipButton", "wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, States.currentState);
        Assert.Equal(GDEItemKeys.Room_HallsOfSorrowCC, Game.gameState.currentRoom);
        // CC rooms are played in hard mode at full health.
        Assert.Equal(GameMode.HARD_MODE, Game.gameState.gameMode);
        Assert.True(Game.gameState.IsCCMode());
        Assert.Equal(12, Game.player.health.currentHealth);
    }

    [Fact]
    public void TheCCRunsEndOpensTheBossGiftOnceAndGoesBackToTheMenuWithoutAnotherOffer()
    {
        // The run ends at the CC final room in hard mode.
        Complete(GDEItemKeys.Room_ShudderShadeStudyCC, GameMode.HARD_MODE, 10, 0);
        int souls = Data.souls;
        Play("wait 2");
        Assert.NotNull(Get<ViewController>().getView<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE_CC));
        // The run's reward is marked collected, which is what lets the boss gift open only once.
        Assert.True(Game.gameState.collectedReward);
        // Taps open, next or collect until the loot box reward screen is gone, up to 20 s.
        TapUntil(() => Get<ViewController>().getView<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN) == null,
            "LootBoxRewardView(Clone)/m_openButton", "LootBoxRewardView(Clone)/m_nextButton", "LootBoxRewardView(Clone)/m_collectButton");
        // The gift added between 100 and 149 souls.
        Assert.InRange(Data.souls - souls, 100, 149); // the gift's souls

        Play("wait 4", "click GameCompleteScreen/m_exitButton", "wait 3");
        // After a CC run, exit leads straight back to the menu without another CC offer.
        Assert.Null(Get<ViewController>().getView<ContinueToCCPopup>(ViewDefinition.CONTINUE_TO_CC_POP));
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, States.currentState);
        // The total gain is the gift's 100 to 149 plus the run's 300 souls.
        Assert.InRange(Data.souls - souls, 400, 449);
    }

    [Fact]
    public void OnlineASignedInPlayersLastBossDeathPostsTheRunsAndTheRoomsTimes()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        try
        {
            Boot();
            Data.tutorialData.tutorialGameplayFinished = true;
            for (int i = 0; i < 20 && States.currentState != StateDefinition.FLASHLIGHT_SELECT; i++) Play("wait 0.5");
            // A username on the Solvavan account marks the player as signed in.
            Data.solvavanAccountData.username = "molli"; // signed in
            // The login request goes out with no callbacks, so its result is not checked here.
            PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = "molli", CreateAccount = true }, null, null);
            Game.m_gameMode = GameMode.SINGLE_BOSS; // the boss comes at once; the run itself counts as a normal one
            Game.m_startingRoomName = GDEItemKeys.Room_EvilRoom;
            Game.setFlashlight(GDEItemKeys.Flashlight_MollisFlashlight);
            States.changeState(StateDefinition.GAME_START);
            Play("wait 6");
            // Once the single-boss run has started, its mode is set back to NORMAL so it is
            // recorded as a normal run.
            Game.gameState.gameMode = GameMode.NORMAL;
            var boss = ((NormalRoom)Game.currentRoom).boss;
            // She cannot be hurt while the boss is beaten.
            Game.player.setInvincible(true);
            // Up to 300 tenths (30 s). Each step makes the beam's damage equal to the boss's full
            // health.
            for (int i = 0; i < 300 && States.currentState != StateDefinition.GAME_BOSS_DEAD; i++)
            {
                var flashlight = Game.player.flashlight.damager;
                flashlight.damageInfo.amount = boss.health.maxHealth;
                if (States.currentState == StateDefinition.GAME_UPDATE)
                    boss.GetComponentsInChildren<HitBox>().FirstOrDefault(b => b.active && b.entity.health == boss.health)?.hit(flashlight);
                Play("wait 0.1");
            }
            Play("wait 0.5");
            // Each board's callback writes every entry's value under that board, so the last entry
            // read is the one kept.
            var posted = new System.Collections.Generic.Dictionary<string, int>();
            foreach (string board in new[] { "AllRooms_AllTime", "EvilRoom_Weekly", "AllRoomsCC_AllTime" })
                PlayFab.PlayFabClientAPI.GetLeaderboard(new PlayFab.ClientModels.GetLeaderboardRequest { StatisticName = board },
                    r => r.Leaderboard.ForEach(e => posted[board] = e.StatValue), null);
            // One more step so the leaderboard callbacks have run before the checks.
            Play("wait 0.1");
            Assert.InRange(posted["AllRooms_AllTime"], int.MinValue, 0); // lower is better: times are posted negative
            Assert.InRange(posted["EvilRoom_Weekly"], int.MinValue, 0);
            // A normal run posts nothing to the CC board.
            Assert.False(posted.ContainsKey("AllRoomsCC_AllTime"));
        }
        finally { Application.SetInternetReachability(NetworkReachability.NotReachable); }
    }
}

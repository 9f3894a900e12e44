/*
 * Plays whole runs with Play's scripted input, starting from a fresh boot with StartRun or from a
 * GameState handed to Resume. Helpers set up the situations several tests share: LastHit leaves
 * the player one hit from death, CollectDrops moves dropped pickups onto the player, and
 * ResumeInTreasureRoom and TalkToHector place the player in a treasure room with fixed treasures
 * and NPC. Tests read the game through Game, Room and DataController and check StateDefinition
 * after fixed waits or bounded polling loops, so a slow step fails an assertion instead of
 * hanging.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A normal run of a returning player: the first room, its waves, the flashlight, pickups, the boss's door,
// pause, death with continue or game over, a saved run resumed, the treasure room and its NPC, the complete screen.
public class RunTests : GameTest
{
    /// <summary>
    /// Offline by default; the ad tests switch to online before StartRun.
    /// </summary>
    public RunTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    /// <summary>
    /// The cast throws InvalidCastException when the current room isn't a NormalRoom, so use it
    /// only in a wave room, never in the treasure room.
    /// </summary>
    NormalRoom Room { get { return (NormalRoom)Game.currentRoom; } }

    // From the flashlight screen into the first room, as a returning player does.
    void StartRun()
    {
        Boot();
        // The flag is set after Boot loads the save but before the menus are tapped, so the run
        // starts as for a player past the gameplay tutorial.
        Get<DataController>().playerData.tutorialData.tutorialGameplayFinished = true;
        Play("wait 6", "click m_startButton", "wait 2", "click m_playButton", "wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
    }

    // Down to one hit point and no soul hearts (once a room ghost's hit has worn off), then a ghost on the player's hit box.
    void LastHit()
    {
        // Polls up to 3 seconds for the invincibility from an earlier hit to end, so the final hit
        // can land.
        for (int i = 0; i < 30 && Game.player.health.invincible; i++) Play("wait 0.1");
        Game.player.health.currentHealth = 1;
        Game.player.health.currentArmor = 0;
        GhostAt(-0.2f);
        // Five seconds cover the death before the caller checks GAME_CONTINUE.
        Play("wait 5");
    }

    // Brings the dropped pickups to the player; souls and ectoplasm count at once.
    void CollectDrops()
    {
        Play("wait 1");
        var drops = Live<PickupEntity>();
        // Drops move in two steps, to 2 units above and then 0.25, with a short wait between; only
        // souls and ectoplasm must be gone, and other pickups may remain.
        foreach (var drop in drops) drop.position = Game.player.position + Vector2.up * 2f;
        Play("wait 0.05");
        foreach (var drop in drops) drop.position = Game.player.position + Vector2.up * 0.25f;
        Play("wait 0.1");
        Assert.DoesNotContain(drops, d => d.active && (d is SoulPickup || d is EctoplasmPickup));
        // The collected totals can exceed the drops counted here, because earlier ones may already
        // have reached the player.
        Assert.True(Game.gameState.totalSoulsCollected + Game.gameState.totalEctoplasmCollected >= drops.Count(d => d is SoulPickup || d is EctoplasmPickup));
    }

    [Fact]
    public void TheFirstRoomSpawnsGhostsThatTheFlashlightDefeatsAndTheirSoulsAreCollected()
    {
        StartRun();
        Assert.Equal(GameDataEditor.GDEItemKeys.Room_HauntedRoom, Game.gameState.currentRoom);
        Assert.Equal(12, Game.player.health.maxHealth); // three hearts of four
        Assert.NotEmpty(Live<Ghost>());

        Play("swipe up", "wait 1");
        // An upward swipe lifts the player to floor 1's height, to two decimals; the left arrow
        // then turns them to face -1.
        Assert.Equal(Room.getFloorYPos(1), Game.player.position.y, 2);
        Play("key LeftArrow", "wait 0.5");
        Assert.Equal(-1, Game.player.facingDireciton);

        int defeated = Room.destroyedCount;
        Ghost ghost = GhostAt(0.6f);
        Play("wait 0.1");
        Assert.False(ghost.active);
        // Every defeat also counts in the run's totalGhostsDefeated, which equals the room's
        // destroyed count at this point.
        Assert.True(Room.destroyedCount > defeated);
        Assert.Equal(Room.destroyedCount, Game.gameState.totalGhostsDefeated);
        Assert.True(Live<PickupEntity>().Any() || Game.gameState.totalSoulsCollected > 0); // a soul flies to the player at once
        CollectDrops();
    }

    [Fact]
    public void EachDefeatedGhostAddsToTheChainNumberOnTheHud()
    {
        StartRun();
        GhostAt(0.6f);
        Play("wait 0.1");
        Assert.True(Game.gameState.totalGhostsDefeated > 0);
        // The chain gauge's first number label shows the defeat count, and its font must hold a
        // sprite for the leading digit.
        UISpriteFont number = Get<ViewController>().getView<GameHud>(ViewDefinition.GAME_HUD).m_chainGauge.m_gauges[0].numberLabel;
        Assert.Equal(Game.gameState.totalGhostsDefeated.ToString(), number.text);
        Assert.NotNull(number.GetSprite(number.text.Substring(0, 1)));
    }

    [Fact]
    public void PauseStopsTheRoomAndPlayGoesBackThroughTheCountDown()
    {
        StartRun();
        Play("click GameHud/m_pauseButton", "wait 2");
        Assert.Equal(StateDefinition.GAME_PAUSE, State);
        Vector2 at = Game.player.position;
        Play("swipe left", "wait 1");
        // While paused, a swipe doesn't move the player; resuming shows a 3 second countdown
        // before GAME_UPDATE.
        Assert.Equal(at, Game.player.position);

        Play("click PauseScreen/m_playButton", "wait 1");
        Assert.Equal(StateDefinition.GAME_COUNT_DOWN, State);
        Assert.Contains("\"3\"", Play("tree GameCountdownScreen"));
        Play("wait 3.5");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Assert.True(Game.player && Game.currentRoom);
    }

    [Fact]
    public void ARunLeftFromThePauseScreenIsGoneAndTheNextRunHasTheNewFlashlightAndCharm()
    {
        StartRun();
        Player first = Game.player;
        // Exiting through the confirm popup destroys the player object, and Unity's == reports a
        // destroyed object as equal to null.
        Play("click GameHud/m_pauseButton", "wait 1", "click PauseScreen/m_exitButton", "wait 1", "click GenericPopupChoice/m_continueButton", "wait 3");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        Assert.True(first == null);

        PlayerData data = Get<DataController>().playerData;
        FlashlightState lamp = data.GetFlashlightState(GameDataEditor.GDEItemKeys.Flashlight_GorgersLamp);
        lamp.locked = false;
        lamp.purchased = true;
        // Up to 12 clicks forward until the current flashlight is the lamp, which is unlocked and
        // bought in data first.
        for (int i = 0; i < 12 && data.currentFlashlight != lamp.id; i++) Play("click FlashlightScreen/m_nextButton", "wait 0.2");
        data.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_rallyCharm).purchased = true;
        // The rally charm is bought and equipped on the lamp; the next run uses the lamp, and its
        // HUD reads 16/16 rather than the 12 seen elsewhere.
        lamp.charms.Add(GameDataEditor.GDEItemKeys.Charm_rallyCharm);
        Play("click m_playButton", "wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Assert.StartsWith(lamp.id, Game.player.flashlight.name);
        Assert.Contains("\"16/16\"", Play("tree GameHud/m_heartContainer"));
    }

    [Fact]
    public void ASecondTapOnPauseWhileThePauseMenuOpensIsRefused()
    {
        StartRun();
        Play("click GameHud/m_pauseButton");
        // A second click while the pause menu opens makes Play throw ArgumentException, so the
        // button is refused at that moment; the pause still completes.
        Assert.Throws<System.ArgumentException>(() => Play("click GameHud/m_pauseButton"));
        Play("wait 2");
        Assert.Equal(StateDefinition.GAME_PAUSE, State);
    }

    [Fact]
    public void TheHudHeartsDropAtAGhostsHitAndRiseAtAHeartPickup()
    {
        StartRun();
        // Waits out any invincibility, up to 3 seconds, so the ghost's hit lands.
        for (int i = 0; i < 30 && Game.player.health.invincible; i++) Play("wait 0.1");
        int before = Game.player.health.currentHealth;
        GhostAt(-0.2f);
        Play("wait 0.2");
        int hurt = Game.player.health.currentHealth;
        Assert.True(hurt < before);
        // The HUD shows current health over the maximum of 12, so a hit that took 2 would read
        // "10/12".
        Assert.Contains("\"" + hurt + "/12\"", Play("tree GameHud/m_heartContainer"));

        // The HUD spawns a heart pickup, which is moved onto the player after 2.5 seconds to
        // appear.
        Game.spawnHeartFromHud();
        Play("wait 2.5");
        Live<HeartPickup>().First().position = Game.player.position + Vector2.up * 0.25f;
        Play("wait 0.1");
        Assert.True(Game.player.health.currentHealth > hurt);
        Assert.Contains("\"" + Game.player.health.currentHealth + "/12\"", Play("tree GameHud/m_heartContainer"));
    }

    [Fact]
    public void AtDeathTheRewardedAdRevivesThePlayerInTheSameRoom()
    {
        // Online, so the rewarded ad revive is offered.
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        StartRun();
        LastHit();
        Assert.Equal(StateDefinition.GAME_CONTINUE, State);

        // The ad restores full health, marks the run as revived by ad and adds one to the saved
        // count of revive ads watched.
        Play("wait 5", "click m_reviveWithRewardedAdsButton", "wait 9");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Assert.Equal(Game.player.health.maxHealth, Game.player.health.currentHealth);
        Assert.True(Game.gameState.playerRevivedUsingAds);
        Assert.Equal(1, Get<DataController>().playerData.totalReviveAdsWatched);
    }

    [Fact]
    public void OnlineTheCountDownTakesTheReviveAwayAndTheAdDoublesTheRunsSoulsOnTheCounter()
    {
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        StartRun();
        // Up to 10 ghosts are defeated until some souls are collected, so the later doubling has a
        // non-zero amount to double.
        for (int i = 0; i < 10 && Game.gameState.totalSoulsCollected == 0; i++)
        {
            GhostAt(0.6f);
            Play("wait 0.2");
            CollectDrops();
        }
        LastHit();
        for (int i = 0; i < 20 && Get<ViewController>().getView<ContinueScreen>(ViewDefinition.CONTINUE) == null; i++) Play("wait 0.5");
        var screen = Get<ViewController>().getView<ContinueScreen>(ViewDefinition.CONTINUE);
        // Sixteen seconds let the continue countdown run out into GAMEOVER, after which the revive
        // button can no longer be clicked.
        Play("wait 16");
        Assert.Equal(ContinueScreen.State.GAMEOVER, screen.m_currentState);
        Assert.Throws<System.ArgumentException>(() => Play("click m_reviveWithRewardedAdsButton"));
        int souls = Game.gameState.totalSoulsCollected;
        // N0 formats with the current culture's thousands separator, so 1500 shows as "1,500"
        // under English.
        Assert.Contains("\"" + souls.ToString("N0") + "\"", Play("tree ContinueScreen/m_soulsEarnedCounter"));

        Play("click ContinueScreen/m_doubleSoulsButton", "wait 4");
        // While the doubling ad plays, the skip button can't be clicked; 8 seconds in, the souls
        // and the counter read double, so 40 becomes 80.
        Assert.Throws<System.ArgumentException>(() => Play("click m_skipContinueButton"));
        Play("wait 4");
        Assert.Equal(souls * 2, Game.gameState.totalSoulsCollected);
        Assert.Contains("\"" + (souls * 2).ToString("N0") + "\"", Play("tree ContinueScreen/m_soulsEarnedCounter"));
    }

    [Fact]
    public void OfflineDeathIsGameOverAndExitPaysTheSoulsAndGoesBackToTheFlashlightScreen()
    {
        StartRun();
        // Either souls or ectoplasm is enough here, because exit pays both.
        for (int i = 0; i < 10 && Game.gameState.totalSoulsCollected + Game.gameState.totalEctoplasmCollected == 0; i++)
        {
            GhostAt(0.6f);
            Play("wait 0.2");
            CollectDrops();
        }
        LastHit();
        Assert.Equal(StateDefinition.GAME_CONTINUE, State);
        // the screen opens once the player has landed, and shows game over after its intro
        for (int i = 0; i < 20 && Get<ViewController>().getView<ContinueScreen>(ViewDefinition.CONTINUE) == null; i++) Play("wait 0.5");
        Play("wait 1");
        var screen = Get<ViewController>().getView<ContinueScreen>(ViewDefinition.CONTINUE);
        // Polls up to 30 seconds until exit is interactable, then reads the run's and the save's
        // totals before exiting.
        for (int i = 0; i < 30 && !screen.m_exitButton.interactable; i++) Play("wait 1");
        Assert.Equal(ContinueScreen.State.GAMEOVER, screen.m_currentState);
        int souls = Game.gameState.totalSoulsCollected, ecto = Game.gameState.totalEctoplasmCollected;
        int before = Get<DataController>().playerData.souls, beforeEcto = Get<DataController>().playerData.ectoplasm;
        Assert.True(souls + ecto > 0);

        Play("click ContinueScreen/m_exitButton", "wait 2");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
        // Exit adds the run's souls and ectoplasm to the save, invalidates the run and counts one
        // completed run.
        Assert.Equal(before + souls, Get<DataController>().playerData.souls);
        Assert.Equal(beforeEcto + ecto, Get<DataController>().playerData.ectoplasm);
        Assert.False(Game.gameState.valid);
        Assert.Equal(1, Get<DataController>().playerData.totalRunsCompleted);
    }

    [Fact]
    public void TenGhostsBringTheBossWhoseDefeatOpensTheDoorToTheTreasureRoom()
    {
        StartRun();
        // With the boss door still closed, walking left doesn't leave the room.
        Play("swipe left", "wait 2");
        Assert.Equal(StateDefinition.GAME_UPDATE, State); // the closed door let the player run past
        // Up to 100 passes of 0.3 seconds defeat ghosts until 10 are destroyed, which brings the
        // GhostKing.
        for (int i = 0; i < 100 && Room.destroyedCount < 10; i++)
        {
            if (Live<Ghost>().Length > 0) GhostAt(0.6f);
            Play("wait 0.3");
        }
        Assert.Equal(StateDefinition.GAME_BOSS_INCOMING, State);
        var boss = Assert.IsType<GhostKing>(Room.boss);

        var flashlight = Game.player.flashlight.damager;
        for (int i = 0; i < 400 && boss.health.currentHealth > 0; i++)
        {
            // Hits are made only while updating, so none are spent during the boss's intro; the
            // loop allows up to 400 passes of 0.1 seconds.
            if (State == StateDefinition.GAME_UPDATE) boss.realGhost.hitBox.hit(flashlight);
            Play("wait 0.1");
        }
        Assert.Equal(StateDefinition.GAME_BOSS_DEAD, State);
        // At the boss's death the GhostKing music still plays and the run's room is already the
        // treasure room, before the player walks through the door.
        Assert.Equal("GhostKing", AudioController.CurrentMusic);
        Assert.Equal(GameDataEditor.GDEItemKeys.Room_TreasureRoom, Game.gameState.currentRoom);
        Play("wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);

        // Right, then left, walks through the opened door into the TreasureRoom, counting one room
        // cleared.
        Play("swipe right", "wait 1", "swipe left", "wait 7");
        Assert.IsType<TreasureRoom>(Game.currentRoom);
        Assert.Equal(1, Game.gameState.totalRoomsCleared);
    }

    [Fact]
    public void ASavedRunIsResumedInItsRoom()
    {
        StartRun();
        // A live run is saved as valid progress.
        GameState saved = Get<DataController>().GetGameProgress();
        Assert.True(saved.valid);

        // A reset and reboot offer the saved run; loading it restarts in the same room with the
        // saved hp, and the resumed run no longer counts for speed runs.
        EngineLoop.Reset();
        Boot();
        Play("wait 6");
        Assert.Equal(StateDefinition.LOAD_GAME_PROGRESS, State);
        Play("click m_loadProgressButton", "wait 3");
        Assert.Equal(StateDefinition.GAME_START, State);
        Assert.Equal(saved.currentRoom, Game.gameState.currentRoom);
        Assert.Equal(saved.hp, Game.player.health.currentHealth);
        Assert.False(Game.gameState.speedRunValid);
        Play("wait 5");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
    }

    // Standing at the door of a treasure room whose three treasures and NPC are already drawn.
    void ResumeInTreasureRoom(string p_npc)
    {
        // queuedTreasures fixes the three treasures and npcs the single NPC; SoulTaffy comes first
        // and is the treasure offered on arrival.
        Resume(new GameState { currentRoom = GameDataEditor.GDEItemKeys.Room_TreasureRoom, currentRoomIndex = 1,
            queuedTreasures = new System.Collections.Generic.List<string> { "SoulTaffy", "ServantsCurse", "ZappyTaffy" },
            npcs = new System.Collections.Generic.List<string> { p_npc } });
    }

    [Fact]
    public void InTheTreasureRoomTheChosenCandyIsEatenAndItsDoorLeadsToTheHellRoom()
    {
        ResumeInTreasureRoom("NPC_NONE");
        Assert.Equal(StateDefinition.GAME_TREASURE_THINK, State);
        Assert.Equal("SoulTaffy", Game.currentPedastal.treasure.treasure.Key);

        Play("swipe left", "wait 0.5");   // walking away leaves it
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Play("swipe right", "wait 1");    // coming back offers it again
        Assert.Equal(StateDefinition.GAME_TREASURE_THINK, State);

        // Taking the candy equips it; six seconds later the door has led to the Hell Room.
        Play("click m_treasureTakeButtonCandies", "wait 3");
        Assert.Contains("SoulTaffy", Game.gameState.equipedTreasures);
        Play("wait 6");
        Assert.Equal(GameDataEditor.GDEItemKeys.Room_HellRoom, Game.gameState.currentRoom);
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Play("wait 4");                   // the Hell Room's waves: ghosts and flambeaus
        Assert.NotEmpty(Live<Ghost>());
        Assert.NotEmpty(Live<Flambeau>());
    }

    [Fact]
    public void TalkingToAnNPCInTheTreasureRoomStopsThePlayerUntilTheTalkEnds()
    {
        ResumeInTreasureRoom("HECTOR");
        // Left, up two floors, then right brings the player to the NPC and starts the talk.
        Play("swipe left", "wait 0.3", "swipe up", "wait 1", "swipe up", "wait 1", "swipe right", "wait 0.5");
        Assert.Equal(StateDefinition.TALK_TO_NPC, State);
        Assert.IsType<Hector>(Game.currentNPC);
        Vector2 at = Game.player.position;
        Assert.Contains("Hector: ", Play("tree DialogueMenu/DialogueBox", "wait 1"));
        Assert.Equal(at, Game.player.position);

        // Clicks next until the dialogue reports finished, at most 20 times; the player is then
        // free again and Hector is saved as met.
        for (int i = 0; i < 20 && !DialogueMenu.instance.finished; i++) Play("click DialogueMenu/NextButton", "wait 0.2");
        Play("wait 1");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Assert.True(Get<DataController>().playerData.npcData.hectorState.met);
    }

    // Up to Hector in a resumed treasure room; returns every line he says.
    string TalkToHector()
    {
        ResumeInTreasureRoom("HECTOR");
        Play("swipe left", "wait 0.3", "swipe up", "wait 1", "swipe up", "wait 1", "swipe right", "wait 0.5");
        string shown = "";
        // The box's text is read before each next click, so every line is kept in order.
        for (int i = 0; i < 20 && !DialogueMenu.instance.finished; i++) shown += Play("tree DialogueMenu/DialogueBox", "click DialogueMenu/NextButton", "wait 0.2");
        return shown;
    }

    [Fact]
    public void HectorsQuestNamesTheEnemyAndCountToDefeatAndTheNextRunRemindsOfIt()
    {
        Boot();
        Play("wait 6");
        PlayerData data = Get<DataController>().playerData;
        // With Hector met and only Ghost seen in the bestiary, his quest names Ghosts; saving
        // before Reset lets the resumed runs read this data.
        data.npcData.hectorState.met = true;
        foreach (BeastiaryState enemy in data.beastiaryData.beastiaryStates) enemy.seen = enemy.id == "Ghost";
        Get<DataController>().Save();
        EngineLoop.Reset();
        Assert.Contains("\"Hector: Defeat 200 Ghosts.\"", TalkToHector());
        Play("wait 1", "click GameHud/m_pauseButton", "wait 1", "click PauseScreen/m_exitButton", "wait 1",
            "click GenericPopupChoice/m_continueButton", "wait 4"); // the run left: the data is saved
        EngineLoop.Reset();
        // The second talk, after the quest was saved, expects the reminder rather than a new
        // quest.
        Assert.Contains("\"Hector: Defeat 200 Ghosts, then come back to me.\"", TalkToHector());
    }

    [Fact]
    public void AFinishedRunResumesOnTheCompleteScreen()
    {
        // A resumed state with showCompleteScreen goes straight to GAME_COMPLETE instead of into a
        // room.
        Resume(new GameState { showCompleteScreen = true, currentRoom = GameDataEditor.GDEItemKeys.Room_EvilRoom,
            currentRoomIndex = 10, totalRoomsCleared = 6, totalSoulsCollected = 300 });
        Play("wait 2");
        Assert.Equal(StateDefinition.GAME_COMPLETE, State);
    }
}

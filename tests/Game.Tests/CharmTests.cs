/*
 * Drives equipped charms and eaten treasures through the live game and checks what they do to the
 * player, the ghosts and the HUD. A test gets into play in one of two ways. StartRun boots, marks
 * charms bought on the current flashlight and presses play; EatTreasure and the other tests
 * instead pass a prepared GameState to Resume. Play then advances the engine by scripted waits and
 * taps. Each wait sits in a bounded polling loop, so a missing effect fails the assertion after it
 * instead of hanging. GhostOnPlayer moves the first live ghost onto the player to force a hit.
 */
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;
using Xunit;

// What equipped charms and the treasure room's candies and curses do in a run: the familiars they bring, the
// hearts, the multipliers, the bubble gum shield, the halo that revives once.
public class CharmTests : GameTest
{
    /// <summary>
    /// Runs after GameTest's constructor has reset the engine, so these settings apply to the
    /// engine this test boots.
    /// </summary>
    public CharmTests()
    {
        // Every test here runs offline; the EndRunTests that need a network switch it on and set
        // NotReachable again in their finally blocks.
        Application.SetInternetReachability(NetworkReachability.NotReachable);
        GameTime.timeScale = 1f; // a hit stop (lucky break, zappy shock) left by an earlier test's engine
    }

    /// <summary>
    /// The cast throws if the current room is no NormalRoom, so it is read only once StartRun has
    /// reached play.
    /// </summary>
    NormalRoom Room { get { return (NormalRoom)Game.currentRoom; } }

    // A returning player with these charms bought and equipped on the flashlight starts a run.
    void StartRun(params string[] p_charms)
    {
        Boot();
        // The data is read after Boot, and the tutorial flag is set before the start button is
        // tapped, so the menu takes the returning-player path.
        PlayerData data = Get<DataController>().playerData;
        data.tutorialData.tutorialGameplayFinished = true;
        // Six seconds for the main menu, a tap on start, then two seconds for the flashlight
        // screen, whose current flashlight gets the charms.
        Play("wait 6", "click m_startButton", "wait 2");
        FlashlightState flashlight = data.GetFlashlightState(data.currentFlashlight);
        flashlight.level = 3;
        foreach (string charm in p_charms)
        {
            // The charm is marked purchased as well as put in the flashlight's list, so both the
            // shop state and the loadout carry it.
            data.charmData.GetCharmState(charm).purchased = true;
            flashlight.charms.Add(charm);
        }
        Play("click m_playButton");
        // Up to 40 quarter-second waits (10 s of game time); if play never starts, the assertion
        // below fails.
        for (int i = 0; i < 40 && State != StateDefinition.GAME_UPDATE; i++) Play("wait 0.25");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
    }

    // Eats the treasure of the treasure room's first pedestal and walks on into the Hell Room.
    void EatTreasure(string p_treasure, string p_button)
    {
        // The save sits in the treasure room at index 1 with three queued treasures: p_treasure
        // first, then two SoulTaffy.
        Resume(new GameState { currentRoom = GDEItemKeys.Room_TreasureRoom, currentRoomIndex = 1,
            queuedTreasures = new List<string> { p_treasure, "SoulTaffy", "SoulTaffy" }, npcs = new List<string> { "NPC_NONE" } });
        Assert.Equal(StateDefinition.GAME_TREASURE_THINK, State);
        // Checks that the first queued treasure landed on the current pedestal before its take
        // button is pressed.
        Assert.Equal(p_treasure, Game.currentPedastal.treasure.treasure.Key);
        // p_button is the take button for candies or curses, and it must match the treasure's
        // kind.
        Play("click " + p_button, "wait 3");
        Assert.Contains(p_treasure, Game.gameState.equipedTreasures);
        // Six seconds for the walk out of the treasure room into the Hell Room.
        Play("wait 6");
        Assert.Equal(GDEItemKeys.Room_HellRoom, Game.gameState.currentRoom);
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
    }

    // A living ghost put just behind the player, on her hit box.
    Ghost GhostOnPlayer()
    {
        // First throws if no ghost is live, so callers either wait for a spawn or rely on the
        // room's own ghosts.
        Ghost ghost = Live<Ghost>().First();
        // The x offset is flipped by facing direction: facing right (1) it is -0.2, facing left
        // (-1) it is +0.2. Either way the ghost ends up behind her, 0.3 up.
        ghost.position = Game.player.position + new Vector2(-0.2f * Game.player.facingDireciton, 0.3f);
        return ghost;
    }

    [Fact]
    public void TheEquippedPupCharmBringsGooberWhoLeapsOnTheGhosts()
    {
        StartRun(GDEItemKeys.Charm_pupCharm);
        Assert.Single(Live<Goober>());
        Game.player.flashlight.setDamager(false); // only Goober hurts them now
        // Baseline of the room's defeat counter; Goober must add two to it.
        int defeated = Room.destroyedCount;
        // At most 80 quarter-seconds (20 s). Health is topped back up to 12 every step, so ghost
        // hits cannot end the run before Goober has leapt twice.
        for (int i = 0; i < 80 && Room.destroyedCount < defeated + 2; i++)
        {
            Game.player.health.currentHealth = 12;
            Play("wait 0.25");
        }
        Assert.True(Room.destroyedCount >= defeated + 2); // leap after leap
    }

    [Fact]
    public void TheRallyCharmAddsAHeartToTheRun()
    {
        StartRun(GDEItemKeys.Charm_rallyCharm);
        // A run's usual maximum is 12 (Resume sets it), so the heart is worth four points: 12 + 4
        // = 16.
        Assert.Equal(16, Game.player.health.maxHealth);
        // tree prints the heart container's subtree, whose text must read 16/16 in quotes.
        Assert.Contains("\"16/16\"", Play("tree GameHud/m_heartContainer"));
    }

    [Fact]
    public void ThePauseScreenListsTheEatenTreasureAndTheEquippedCharmAndPlayAndExitWork()
    {
        StartRun(GDEItemKeys.Charm_rallyCharm);
        // The treasure is added to the run's list directly, not eaten, so only the pause screen's
        // listing is under test.
        Game.gameState.equipedTreasures.Add(GDEItemKeys.Treasure_SoulTaffy);
        Play("click GameHud/m_pauseButton", "wait 2");
        var screen = Get<ViewController>().getView<PauseScreen>(ViewDefinition.PAUSE_SCREEN);
        // The treasure icon is the first child of its layout, while the charm is checked at child
        // 1 of the charm layout.
        Assert.Equal(GDEItemKeys.Treasure_SoulTaffy, screen.m_treasureIconLayout.GetChild(0).GetComponent<UITreasureDisplay>().Key);
        Assert.Equal(GDEItemKeys.Charm_rallyCharm, screen.m_charmIconLayout.GetChild(1).GetComponent<CharmView>().charmData.Key);

        // Play does not resume at once; it goes through the count-down state.
        Play("click PauseScreen/m_playButton", "wait 1");
        Assert.Equal(StateDefinition.GAME_COUNT_DOWN, State);
        // Waits 3.5 s for the count-down to end before pausing again. Exit asks for confirmation
        // in GenericPopupChoice, and continuing leads back to the flashlight screen.
        Play("wait 3.5", "click GameHud/m_pauseButton", "wait 2", "click PauseScreen/m_exitButton", "wait 1",
            "click GenericPopupChoice/m_continueButton", "wait 3");
        Assert.Equal(StateDefinition.FLASHLIGHT_SELECT, State);
    }

    [Fact]
    public void ZappyTaffySpeedsThePlayerUpAndOnceChargedShocksTheGhostsInsteadOfAHit()
    {
        EatTreasure(GDEItemKeys.Treasure_ZappyTaffy, "m_treasureTakeButtonCandies");
        // Ten percent over Player.SPEED, compared to three decimal places.
        Assert.Equal(Player.SPEED * 1.1f, Game.player.speed, 3);
        ZappyTaffy aura = Assert.Single(Live<ZappyTaffy>());

        // With spawning off, the aura charges for up to 40 half-second waits (20 s).
        Game.disableSpawning = true;
        for (int i = 0; i < 40 && !aura.fullyCharged; i++) Play("wait 0.5");
        Assert.True(aura.fullyCharged);
        // Spawning comes back on only until a ghost is live, because GhostOnPlayer needs one; it
        // is switched off again so that ghost is the only one to reach her.
        Game.disableSpawning = false;
        for (int i = 0; i < 40 && Live<Ghost>().Length == 0; i++) Play("wait 0.25");
        Game.disableSpawning = true;
        Game.player.health.currentHealth = 12;
        GhostOnPlayer();
        Play("wait 2");
        // Health is unchanged, the ghost is gone and the charge is spent: the shock took the hit's
        // place.
        Assert.Equal(12, Game.player.health.currentHealth);
        Assert.Empty(Live<Ghost>());
        Assert.False(aura.fullyCharged);
    }

    [Fact]
    public void TheServantsCurseTakesAHeartAndBunberDigsInTheNextRoom()
    {
        EatTreasure(GDEItemKeys.Treasure_ServantsCurse, "m_treasureTakeButtonCurses");
        // The curse takes one four-point heart off the maximum: 12 - 4 = 8.
        Assert.Equal(8, Game.player.health.maxHealth);
        Assert.True(Game.gameState.bunberSpawn);
        BunberFamiliar bunber = Assert.Single(Live<BunberFamiliar>());
        // Up to 20 half-second waits (10 s) for Bunber's first bomb.
        for (int i = 0; i < 20 && bunber.bombs.Count == 0; i++) Play("wait 0.5");
        Assert.NotEmpty(bunber.bombs);
    }

    [Fact]
    public void TheHaloRevivesOnceAndTheNextDeathIsTheContinueScreen()
    {
        Resume(new GameState { currentRoom = GDEItemKeys.Room_HauntedRoom, reviveOnDeath = true });
        // The tree of the player's clone must show the halo while the revive is still unused.
        Assert.Contains("Halo", Play("tree Player(Clone)"));
        // One point left, so the ghost's hit is lethal.
        Game.player.health.currentHealth = 1;
        GhostOnPlayer();
        Game.disableSpawning = true;
        Play("wait 2");
        // Even with the halo, the death passes through GAME_CONTINUE; six seconds later play
        // resumes at full health with the flag cleared.
        Assert.Equal(StateDefinition.GAME_CONTINUE, State);
        Play("wait 6");
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        Assert.Equal(12, Game.player.health.currentHealth);
        Assert.False(Game.gameState.reviveOnDeath);

        // Spawning on again for three seconds; the second lethal hit, with the flag now false,
        // stays on the continue screen.
        Game.disableSpawning = false;
        Play("wait 3");
        Game.player.health.currentHealth = 1;
        GhostOnPlayer();
        Play("wait 8");
        Assert.Equal(StateDefinition.GAME_CONTINUE, State);
        Assert.NotNull(Get<ViewController>().getView<ContinueScreen>(ViewDefinition.CONTINUE));
    }

    [Fact]
    public void TheBubbleGumShieldTakesTwoHitsThenPops()
    {
        StartRun(GDEItemKeys.Charm_bubbleGumCharm);
        BubbleGumShield shield = Assert.Single(Live<BubbleGumShield>());
        // The shield starts with two points of defence.
        Assert.Equal(2, shield.m_defense);
        // ghosts thrown at her whenever she can be hit: the shield takes the first two, the third hurts
        for (int i = 0; i < 100 && Game.player.health.currentHealth == 12; i++)
        {
            // A ghost is placed only while she is not invincible, so each placement lands one hit.
            // The loop runs at most 100 tenths (10 s) and stops at the first lost health point.
            if (!Game.player.health.invincible && Live<Ghost>().Length > 0) GhostOnPlayer();
            Play("wait 0.1");
        }
        // Two hits emptied the shield and the third cost one point: 12 to 11.
        Assert.Equal(0, shield.m_defense);
        Assert.Equal(11, Game.player.health.currentHealth);
        // The emptied shield is gone after one more second.
        Play("wait 1");
        Assert.Empty(Live<BubbleGumShield>());
    }

    [Fact]
    public void TheLillipadCharmBringsHopscotchWhoEatsTheDroppedSoulsAndHopsOffToLeap()
    {
        StartRun(GDEItemKeys.Charm_lillipadCharm);
        Hopscotch hopscotch = Assert.Single(Live<Hopscotch>());
        Play("wait 1");
        // One second in, Hopscotch is still charging and has not yet hopped.
        Assert.Equal(Hopscotch.State.CHARGING, hopscotch.currentState);
        for (int i = 0; i < HopscotchChargingState.SOULS_TO_CHARGE; i++) // thrown down through the floor, they fly back to him
            Get<EntityController>().spawnSmallSoulPickup(Vector2.down, hopscotch.position + new Vector2(1.5f, 0.3f));
        // Up to 40 tenths (4 s) for the souls to reach him and end his charging.
        for (int i = 0; i < 40 && hopscotch.currentState.Equals(Hopscotch.State.CHARGING); i++) Play("wait 0.1");
        Assert.NotEqual(Hopscotch.State.CHARGING, hopscotch.currentState);
    }

    [Fact]
    public void ALuckyBreakTurnsTheHitAwayAndThrowsOutEctoplasm()
    {
        // With noDamagePercent at 1f, the ghost's hit in this test is turned away.
        Resume(new GameState { currentRoom = GDEItemKeys.Room_HauntedRoom, noDamagePercent = 1f });
        Game.disableSpawning = true;
        // Baseline of the run's ectoplasm total before the hit.
        int ectoplasm = Game.gameState.totalEctoplasmCollected;
        GhostOnPlayer();
        Play("wait 1.5");
        Assert.Equal(12, Game.player.health.currentHealth);
        // The lucky break's hit stop is over after 1.5 s and time runs at normal speed again.
        Assert.Equal(1f, GameTime.timeScale);
        // thrown out at her, she takes them at once
        Assert.Equal(ectoplasm + LuckyBreak.ECTOPLASM_COUNT * (int)new GDEPickupData(GDEItemKeys.Pickup_ectoplasm).value,
            Game.gameState.totalEctoplasmCollected);
    }

    [Fact]
    public void AFullMeterWithTheCandyBurstGaugeShootsCandiesOut()
    {
        // The candy burst gauge is on, and heart fill is multiplied by 40 so a kill fills the
        // meter quickly.
        Resume(new GameState { currentRoom = GDEItemKeys.Room_HauntedRoom, candyBurstGauge = true, heartFillMultiplier = 40f });
        int defeated = Game.gameState.totalGhostsDefeated;
        // Polls up to 60 tenths (6 s) for the first ghost defeat, which should set off the burst.
        for (int i = 0; i < 60 && Game.gameState.totalGhostsDefeated == defeated; i++) Play("wait 0.1");
        Assert.NotEmpty(Live<Bullet>("CandyBurstProjectile"));
    }

    [Fact]
    public void SpicyFeetLeaveMagmaWhereThePlayerLands()
    {
        Resume(new GameState { currentRoom = GDEItemKeys.Room_HauntedRoom, spicyFeet = true });
        Play("swipe left", "wait 0.1", "swipe up", "wait 0.4", "swipe down"); // up a floor, then down through it
        // Up to 20 tenths (2 s) for a MagmaWall tile effect to appear after the landing.
        for (int i = 0; i < 20 && Live<TileEffect>("MagmaWall").Length == 0; i++) Play("wait 0.1");
        Assert.NotEmpty(Live<TileEffect>("MagmaWall"));
    }
}

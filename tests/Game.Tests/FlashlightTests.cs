using System;
using System.IO;
using System.Linq;
using GameDataEditor;
using UnityEngine;
using Xunit;

// Each flashlight as a player uses it: bought and previewed in the flashlight screen, carried into a run, where its
// damager (beam, blade, fireflies) hurts the ghosts; and the special rules of the blades and the King's Beacon.
public class FlashlightTests : GameTest
{
    /// <summary>
    /// Every run here is offline, so no online service takes part in the boot.
    /// </summary>
    public FlashlightTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    // The flashlight bought at p_level, its preview shown on the flashlight screen, then a run started with it.
    FlashlightEntity StartRun(string p_key, int p_level = 1)
    {
        Boot();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.tutorialData.tutorialCharmFinished = true;
        Data.whatsNewData.shownCCUpdate = true;
        // Today's ticks mark today's login bonus as claimed, so its popup doesn't cover the menu.
        Data.loginBonusData.lastRewardClaimTime = DateTime.Today.Ticks;
        FlashlightState state = Data.GetFlashlightState(p_key);
        state.locked = false;
        state.purchased = true;
        state.level = p_level;
        Play("wait 4", "click m_startButton", "wait 2.5");
        // Steps through at most 12 flashlights until p_key is current. If it is never reached, the
        // asserts below fail.
        for (int i = 0; i < 12 && Data.currentFlashlight != p_key; i++) Play("click FlashlightScreen/m_nextButton", "wait 0.2");
        // The info toggle opens the preview. The preview is a FlashlightEntity whose name starts
        // with the key, since a copy's name gets a suffix.
        Play("click m_infoToggle", "wait 1");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<FlashlightEntity>(), f => f.name.StartsWith(p_key));
        // The preview is closed again before Play starts the run.
        Play("click m_infoToggle", "click m_playButton", "wait 8");
        Assert.Equal(StateDefinition.GAME_UPDATE, Get<StateController>().currentState);
        Assert.StartsWith(p_key, Game.player.flashlight.name);
        return Game.player.flashlight;
    }

    [Theory]
    [InlineData("OllysFlashlight")] [InlineData("WormLight")] [InlineData("GorgersLamp")]
    [InlineData("HotHeadsChamberstick")] [InlineData("BusterBlade9000")]
    public void EachFlashlightIsPreviewedCarriedIntoARunAndHurtsAGhost(string p_key)
    {
        // The console is captured so that exceptions logged during the run can be checked
        // afterwards. The finally restores it even when an assert fails.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            FlashlightEntity flashlight = StartRun(p_key);
            Ghost ghost = Live<Ghost>().First();
            // At most 60 steps of 0.05 s, about 3 s of game time, to kill the ghost.
            for (int i = 0; i < 60 && ghost.active; i++)
            {
                // A blade's damager is only active while it slashes, so a key press starts a slash
                // whenever none is under way.
                if (flashlight is BusterBlade9001 && !((BusterBlade9001)flashlight).slashing) Play("key RightArrow");
                Damager damager = flashlight.GetComponentsInChildren<Damager>().FirstOrDefault(d => d.active && d.gameObject.activeInHierarchy);
                // The ghost is moved onto the centre of the first active damager's box.
                // TransformPoint turns the collider's local offset into a world position.
                if (damager) ghost.position = damager.transform.TransformPoint(damager.boxCollider.offset);
                Play("wait 0.05");
            }
            Assert.False(ghost.active);
            // Lets the ghost's death play out so that exceptions it logs reach the check below.
            Play("wait 3");
        }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("Exception", log.ToString());
    }

    // A ghost's hit on the player, once it can be hit again (no other hit meanwhile).
    void HurtPlayer()
    {
        // While waiting for the hit box to be live again, invincibility keeps any stray hit from
        // landing. The wait is at most 60 × 0.1 s.
        Game.player.health.invincible = true;
        for (int i = 0; i < 60 && !Game.player.hitBox.active; i++) Play("wait 0.1");
        Game.player.health.invincible = false;
        int health = Game.player.health.currentHealth;
        Game.player.hitBox.hit(Live<Ghost>().First().damager);
        Assert.True(Game.player.health.currentHealth < health);
    }

    [Fact]
    public void TheKingsBeaconsCrownRaisesItsLevelsGhostsAndEachHitOnThePlayerCostsOne()
    {
        // At level 4 the crown keeps six ghosts. A single hit on the player leaves five.
        Crown crown = ((RegularFlashlight)StartRun(GDEItemKeys.Flashlight_KingsBeacon, 4)).crown;
        Assert.Equal(6, crown.m_ghosts.Count(g => g.gameObject.activeSelf));
        HurtPlayer();
        Assert.Equal(5, crown.m_ghosts.Count(g => g.gameObject.activeSelf));
    }

    [Theory]
    [InlineData(1, 3)]
    [InlineData(4, 6)]
    public void TheNecroScythesSlashRaisesSkeletonsKeptToItsLevelsCountThatLeaveGloopOnlyAtLevel4(int p_level, int p_max)
    {
        var scythe = (BusterBlade9001)StartRun(GDEItemKeys.Flashlight_NecroScythe, p_level);
        Game.player.health.invincible = true; // a ghost's hit would cost a skeleton
        Ghost ghost = Live<Ghost>().First();
        Play("key RightArrow", "wait 0.2"); // the blade's own damager is off again; its slash flies on
        // The ghost is put on the slash that flies on. Single fails if there is no slash or more
        // than one.
        ghost.position = Live<Bullet>().Single(b => b.name.StartsWith("NecroScytheSlash")).damager.transform.position;
        Play("wait 0.1");
        Skeleton first = Assert.Single(Live<Skeleton>());
        Assert.Equal(Team.PLAYER, first.damager.team);

        // Spawns p_max more skeletons through the scythe's handler. The count stays at p_max, so
        // the first skeleton is dropped: 3 at level 1, 6 at level 4. Only at level 4 does that
        // leave one gloop.
        for (int i = 0; i < p_max; i++) scythe.OnOtherEntitySpawnedEntity(null, Game.currentRoom.Spawn<Skeleton>(EntityType.UNDEFINED, "MolliSkeleton"));
        Assert.False(first.active);
        Assert.Equal(p_max, Live<Skeleton>().Length);
        Assert.Equal(p_level == 4 ? 1 : 0, Live<PoisonGloop>().Length);

        HurtPlayer(); // a hit on the player costs one skeleton
        Assert.Equal(p_max - 1, Live<Skeleton>().Length);
    }

    /// <summary>
    /// facingDireciton is positive when the player faces right, so the slash always goes ahead.
    /// </summary>
    string SlashAhead { get { return "key " + (Game.player.facingDireciton > 0 ? "RightArrow" : "LeftArrow"); } }

    [Fact]
    public void JackOSlashBombsComeEveryTenKillsAndThreePushedBombsMakeTheNextSlashGrowAVine()
    {
        var blade = (BusterBlade9001)StartRun(GDEItemKeys.Flashlight_JackOSlashBlade);
        Ghost ghost = Live<Ghost>().First();
        // Nine kills give no bomb. The tenth gives one, on the player's team.
        for (int i = 0; i < 9; i++) blade.OnDidDamage(ghost.hitBox); // a ghost on its last hit point, struck
        Assert.Empty(Live<Bomb>());
        blade.OnDidDamage(ghost.hitBox);
        Bomb bomb = Assert.Single(Live<Bomb>());
        Assert.Equal(Team.PLAYER, bomb.damager.team);

        for (int i = 0; i < 3; i++) // slashes that push the bomb
        {
            Play("wait 1");
            // The bomb is placed 0.4 ahead and 0.2 up, in the reach of the next slash. The wait
            // before it gives the blade time to slash again.
            bomb.position = Game.player.position + new Vector2(0.4f * Game.player.facingDireciton, 0.2f);
            Play(SlashAhead, "wait 0.1");
        }
        // After three pushes the overlay is on. The next slash grows one vine and turns the
        // overlay off.
        Assert.True(blade.activeOverlay.gameObject.activeSelf);
        Play("wait 1", SlashAhead, "wait 0.5");
        Assert.Single(Live<TiledVine>());
        Assert.False(blade.activeOverlay.gameObject.activeSelf);
    }
}

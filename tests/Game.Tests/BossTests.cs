/*
 * Drives boss rooms through the GameTest harness. Each test enters a room in single-boss mode,
 * then advances the game in 0.1-second steps with Run. Run keeps the player's health topped up,
 * taps through dialogue, skips the ending cutscene and can land flashlight hits through Hit. Hit
 * chooses one hit box that belongs to the boss and sits near the room's vertical middle, then
 * reports whether that box took the hit. The tests then check the StateController state, the
 * boss's own state and health, and side effects such as the room index, prizes and charm levels.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The boss rooms: a single-boss run in a room (as the level select starts one) spawns the room's boss at once;
// the player's flashlight hits the boss whenever one of the boss's hit boxes takes hits.
public class BossTests : GameTest
{
    /// <summary>
    /// Every test starts offline; the fire spirit revival test turns reachability on before it
    /// clicks the rewarded-ads revive button.
    /// </summary>
    public BossTests() { Application.SetInternetReachability(NetworkReachability.NotReachable); }

    /// <summary>
    /// The controller is fetched anew on each access, so it is never cached across a test.
    /// </summary>
    StateController States { get { return Get<StateController>(); } }

    NormalRoom EnterBossRoom(string p_room) { return Enter(p_room, GameMode.SINGLE_BOSS); }

    // One flashlight hit on the first hit box of the boss that would take it now.
    bool Hit(BossEntity p_boss, int p_amount = 1)
    {
        // This is the player's own flashlight damager, so the amount written here is not restored
        // and stays in place for any later hit.
        var flashlight = Get<GameController>().player.flashlight.damager;
        flashlight.damageInfo.amount = p_amount;
        // Boxes must be active, within 4 units of y = 0, and share the boss's health object, which
        // leaves out boxes whose entity keeps its own health. The method returns at the first
        // match, so one call lands at most one hit.
        foreach (var box in p_boss.GetComponentsInChildren<HitBox>())
            if (box.active && Mathf.Abs(box.transform.position.y) < 4 && box.entity.health == p_boss.health)
                return box.hit(flashlight);
        // False means no box passed the filter, so no hit was tried.
        return false;
    }

    // Runs the game, taps through dialogues and cutscenes, and hits the boss while the fight goes on, until p_done.
    void Run(BossEntity p_boss, int p_amount, float p_seconds, Func<bool> p_done)
    {
        // Each pass advances 0.1 s of game time, so p_seconds = 60 allows at most 600 passes.
        // p_done is checked before every pass, so a condition that is already true advances
        // nothing.
        for (float t = 0; t < p_seconds && !p_done(); t += 0.1f)
        {
            Get<GameController>().player.health.currentHealth = 12; // the room's walls keep the player in the fight: only the boss's health is at stake here
            // Hits land only during GAME_UPDATE while the boss is alive and not invincible.
            // p_amount 0 makes Run a pure wait; passing maxHealth means one accepted hit empties
            // the boss's health.
            if (p_amount > 0 && States.currentState == StateDefinition.GAME_UPDATE && p_boss.health.currentHealth > 0 && !p_boss.health.invincible) Hit(p_boss, p_amount);
            Play("wait 0.1");
            if (!DialogueMenu.instance.finished) Play("click NextButton");
            // Play("tree") returns a text dump of the scene; the " [" suffix matches the cutscene
            // object's line, which also lists its component.
            if (Play("tree").Contains("EndingCutscene [")) Play("click SkipButton");
        }
    }

    /// <summary>
    /// Story rooms and their Catacomb Champion (CC) counterparts; the bool picks which boss-dead
    /// state and prize rules apply.
    /// </summary>
    [Theory]
    [InlineData("HauntedRoom", "GhostKing", false)]
    [InlineData("HellRoom", "FireGhost", false)]
    [InlineData("UndeadRoom", "NecroWitch", false)]
    [InlineData("GooeyRoom", "PhantomWorm", false)]
    [InlineData("PumpkinRoom", "JackOMage", false)]
    [InlineData("EvilRoom", "PhantomKing", false)]
    [InlineData("HallsOfSorrowCC", "GhostBaron", true)]
    [InlineData("EmberCellarCC", "BlazeDevil", true)]
    [InlineData("UndeadLibraryCC", "NecroScholar", true)]
    [InlineData("DinetteOfDoomCC", "PhantomWorm", true)]
    [InlineData("BotanicalBallroomCC", "PyroJack", true)]
    [InlineData("ShudderShadeStudyCC", "PhantomKingOmega", true)]
    public void BossFightRunsFromIntroThroughDeathToTheWayOn(string p_room, string p_boss, bool p_cc)
    {
        var room = EnterBossRoom(p_room);
        var boss = room.boss;
        Assert.Equal(p_boss, boss.GetType().Name);
        var game = Get<GameController>();
        // The room index is taken before the fight because a defeat must advance it by exactly
        // one.
        int roomIndex = game.gameState.currentRoomIndex;
        // The charm state object is held from the start so its level can be compared after the
        // fight; level is its starting value.
        var peppermint = Get<DataController>().playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_peppermintOfSouls);
        int level = peppermint.level;

        // One maxHealth hit ends the boss once he is hittable; the 60 s budget covers the intro
        // and any wait for a vulnerable window.
        Run(boss, boss.health.maxHealth, 60, () => boss.health.currentHealth <= 0);
        Assert.True(boss.finishedIntro);
        Assert.Equal(p_cc ? StateDefinition.GAME_BOSS_DEAD_CC : StateDefinition.GAME_BOSS_DEAD, States.currentState);
        Assert.Equal(roomIndex + 1, game.gameState.currentRoomIndex);

        // The second Run only waits (amount 0) until play resumes or the whole game is complete,
        // tapping through any dialogue and cutscene on the way.
        Run(boss, 0, 40, () => States.currentState == StateDefinition.GAME_UPDATE || States.currentState == StateDefinition.GAME_COMPLETE);
        // Both PhantomKing and PhantomKingOmega match this prefix, so both finales expect
        // GAME_COMPLETE. The door light and key checks run only for the other bosses.
        bool finale = p_boss.StartsWith("PhantomKing");
        Assert.Equal(finale ? StateDefinition.GAME_COMPLETE : StateDefinition.GAME_UPDATE, States.currentState);
        if (!finale) Assert.True(room.door.m_light.activeSelf);
        // a story boss leaves the boss key behind; a Catacomb Champion reveals the key and gift as prizes
        if (!finale) Assert.Equal(!p_cc, UnityEngine.Object.FindObjectOfType<Key>() != null);
        // a Catacomb Champion's first defeat makes the Peppermint of Souls grow
        Assert.Equal(p_cc ? level + 1 : level, peppermint.level);
    }

    [Fact]
    public void BossTakesHitsOnlyInItsVulnerableWindowAndEachHitSendsItBackToAttack()
    {
        var baron = (GhostBaron)EnterBossRoom("HallsOfSorrowCC").boss;
        Run(baron, 0, 2, () => !baron.isState(GhostBaron.State.INTRO)); // the room's wave takes a few frames to load
        // Just after the intro the baron is charging and invincible, so Hit finds no box that
        // takes the hit and returns false.
        Assert.Equal(GhostBaron.State.CHARGE_ATTACK, baron.currentState);
        Assert.True(baron.health.invincible);
        Assert.False(Hit(baron));

        // Waits up to 15 s for the vulnerable window.
        Run(baron, 0, 15, () => baron.isState(GhostBaron.State.VULNERABLE));
        // The default amount of 1 costs exactly one health and moves him to DAMAGED. A second hit
        // is refused while he is in that state.
        Assert.True(Hit(baron));
        Assert.Equal(baron.health.maxHealth - 1, baron.health.currentHealth);
        Assert.Equal(GhostBaron.State.DAMAGED, baron.currentState);
        Assert.False(Hit(baron));
        // About a second after the hit he is back to charging, and the game stays in normal play.
        Play("wait 1");
        Assert.Equal(GhostBaron.State.CHARGE_ATTACK, baron.currentState);
        Assert.Equal(StateDefinition.GAME_UPDATE, States.currentState);
    }

    [Fact]
    public void AHitUpCloseCostsThePlayerNoHeart()
    {
        var baron = (GhostBaron)EnterBossRoom("HallsOfSorrowCC").boss;
        // No Hit calls here: the test only waits for the vulnerable window, then lets the
        // flashlight beam do the damage.
        Run(baron, 0, 20, () => baron.isState(GhostBaron.State.VULNERABLE));
        var player = Get<GameController>().player;
        // The player's health is recorded before standing on the baron, so any contact damage
        // would show as a drop.
        int health = player.health.currentHealth;
        player.position = baron.position; // the flashlight's beam reaches him
        // The beam alone moves him to DAMAGED within 0.3 s, and the player's health must be
        // unchanged.
        Play("wait 0.3");
        Assert.Equal(GhostBaron.State.DAMAGED, baron.currentState);
        Assert.Equal(health, player.health.currentHealth);
    }

    [Fact]
    public void AfterARevivalDuringTheFlamePillarsTheFireSpiritAttacksAgainAndCanBeBeaten()
    {
        // Network reachability must be on for the rewarded-ads revive button clicked below.
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        var fire = (FireBossEntity)EnterBossRoom("HellRoom").boss;
        // Waits for the flame pillars, then 0.5 s more so the death falls inside that attack.
        Run(fire, 0, 30, () => fire.isState(FireBossEntity.State.FLAME_PILLAR_ATTACK));
        Play("wait 0.5");
        var player = Get<GameController>().player;
        // Invincibility is cleared first so the damage call takes effect; with one health left, a
        // single call is enough to bring death.
        player.health.invincible = false;
        player.health.currentHealth = 1;
        player.health.damage(new DamageInfo(), null);
        Play("wait 5");
        // Five seconds after death the game is on the continue screen.
        Assert.Equal(StateDefinition.GAME_CONTINUE, States.currentState);

        // The revive is clicked, then 9 s pass before normal play is expected again.
        Play("click m_reviveWithRewardedAdsButton", "wait 9");
        Assert.Equal(StateDefinition.GAME_UPDATE, States.currentState);
        // After the revival he must still reach his vulnerable state, and a maxHealth hit then
        // kills him.
        Run(fire, 0, 30, () => fire.isState(FireBossEntity.State.VULNERABLE));
        Assert.True(fire.isState(FireBossEntity.State.VULNERABLE));
        Run(fire, fire.health.maxHealth, 30, () => fire.health.currentHealth <= 0);
        Assert.Equal(StateDefinition.GAME_BOSS_DEAD, States.currentState);
    }

    [Fact]
    public void TheNecroScholarShieldsHimselfWhileTheBonesHisWispsRaiseStand()
    {
        var scholar = (NecroScholar)EnterBossRoom("UndeadLibraryCC").boss;
        // First waits for the necromancy phase, then up to 10 more seconds until all
        // NecroScholarNecromancy.WISPS bones stand.
        Run(scholar, 0, 30, () => scholar.isState(NecroScholar.State.CONTROL_NECROMANCY));
        Run(scholar, 0, 10, () => scholar.conjuredEntities.Count == NecroScholarNecromancy.WISPS);
        Assert.True(scholar.isState(NecroScholar.State.CONTROL_NECROMANCY));
        // While the bones stand he stays in CONTROL_NECROMANCY and invincible.
        Assert.True(scholar.health.invincible);

        // The loop walks a copy of the list, so it does not depend on whether destroy removes
        // entries from conjuredEntities.
        foreach (var bones in scholar.conjuredEntities.ToArray()) bones.destroy();
        Play("wait 0.1");
        // A tenth of a second after the last bones fall he turns vulnerable.
        Assert.True(scholar.isState(NecroScholar.State.VULNERABLE));
    }

    [Fact]
    public void WormLosesALinkPerHitAndItsHeadOpensOnceTheLinksAreGone()
    {
        var worm = (PhantomWorm)EnterBossRoom("GooeyRoom").boss;
        // One part is the head, so the rest are links. Health is links + 1: with 5 parts, 4 links
        // and 5 health, the head being the last point.
        int links = worm.m_parts.Count - 1;
        Assert.Equal(links + 1, worm.health.currentHealth);
        for (int i = 1; i <= links; i++)
        {
            // Hit is called inside the done check, so the loop ends as soon as one hit lands
            // during a path attack. Run's own hitting is off (amount 0), so each pass of the for
            // loop costs exactly one link.
            Run(worm, 0, 30, () => worm.isState(PhantomWorm.State.PATH_ATTACK) && Hit(worm));
            Assert.Equal(links + 1 - i, worm.health.currentHealth);
        }
        // With every link gone the head's box opens, and one more hit ends the fight.
        Assert.True(worm.allLinksDead);
        Assert.True(worm.head.hitBox.active);
        Assert.True(Hit(worm));
        Play("wait 0.5");
        Assert.Equal(StateDefinition.GAME_BOSS_DEAD, States.currentState);
    }

    [Fact]
    public void TheWormHurtsThroughItsLinksOnlyNotFromTheRoomsCentre()
    {
        var worm = (PhantomWorm)EnterBossRoom("GooeyRoom").boss;
        var player = Get<GameController>().player;
        // The centre counts as clear when every damager is the player's, inactive, hidden in the
        // hierarchy, the worm's own, or more than 1.5 units from the origin.
        Func<bool> centreClear = () => UnityEngine.Object.FindObjectsOfType<Damager>().All(d => d.team == Team.PLAYER
            || !d.active || !d.gameObject.activeInHierarchy || d.entity == worm || ((Vector2)d.transform.position).magnitude > 1.5f);
        // The test waits for a path attack with a clear centre, so only the worm's root there
        // could still hurt the player.
        Run(worm, 0, 30, () => worm.isState(PhantomWorm.State.PATH_ATTACK) && centreClear());
        Assert.True(centreClear());
        // Invincibility is turned off so any damage from the root would register within the 0.1 s
        // wait.
        player.setInvincible(false);
        int health = player.health.currentHealth;
        player.position = worm.position; // the worm's root, pinned in the middle of the room
        Play("wait 0.1");
        Assert.Equal(health, player.health.currentHealth);
    }

    [Theory]
    [InlineData("PumpkinRoom", "VINE_ATTACK")]
    [InlineData("BotanicalBallroomCC", "VINE_ASSAULT")] // Pyro Jack's attacks take turns: his vine attack came before the corner
    public void JackTakesAHitOnHisBodyWhileHeLaughsAndIsSentOnToHisNextAttack(string p_room, string p_nextAttack)
    {
        var jack = EnterBossRoom(p_room).boss;
        var head = jack.hitBox; // the head's box, which the corner wait opens
        // The body box is the direct child named "HitBox", separate from the head box above.
        var body = jack.transform.Find("HitBox").GetComponent<HitBox>();
        var flashlight = Get<GameController>().player.flashlight.damager;
        // The done check also hits the head whenever its box opens, moving Jack through the corner
        // phase. It ends once he plays laugh-loop and is not invincible.
        Run(jack, 0, 60, () =>
        {
            if (head.active) head.hit(flashlight);
            return jack.animator.CurrentAnimationName == "laugh-loop" && !jack.health.invincible;
        });
        int health = jack.health.currentHealth;
        // A hit on the body box is accepted and costs one health.
        Assert.True(body.hit(flashlight));
        Assert.Equal(health - 1, jack.health.currentHealth);
        Assert.Equal("DAMAGED", jack.currentState.ToString());
        // States are compared as strings because the two Jacks use different state enums. The Pyro
        // Jack case expects VINE_ASSAULT next.
        Run(jack, 0, 5, () => jack.currentState.ToString() != "DAMAGED");
        Assert.Equal(p_nextAttack, jack.currentState.ToString());
    }

    [Fact]
    public void ASkullsSlicerHurtsOnlyWhereItsBeamIsDrawn()
    {
        var room = EnterBossRoom("UndeadLibraryCC");
        // Waits for normal play before spawning the skulls, so no intro or dialogue interferes.
        Run(room.boss, 0, 10, () => States.currentState == StateDefinition.GAME_UPDATE);
        var player = Get<GameController>().player;
        // The skulls go on the player's row, so moving only along x keeps the player in the beam's
        // line.
        float y = player.position.y;
        var slices = new[] { -1.5f, 1.5f }.Select(x =>
        {
            var skull = room.Spawn<Bullet>(EntityType.PROJECTILE, "BookwormSkull", false, true);
            skull.position = new Vector2(x, y);
            return skull.GetComponent<BookwormSkullEyeSlice>();
        }).ToArray();
        // Each skull is initialized before its slicing is turned on and set up.
        foreach (var slice in slices) { slice.initialize(); slice.slicingEnabled = true; slice.setupSlicer(); }
        foreach (var slice in slices) slice.checkForOtherSlicers(); // both beams end at the other skull: [-1.5, 1.5]

        player.setInvincible(false);
        int health = player.health.currentHealth;
        player.position = new Vector2(-2f, y); // beyond the left skull, before the wall
        Play("wait 0.05");
        // At x = -2 the player is outside the [-1.5, 1.5] beam and must not lose health.
        Assert.Equal(health, player.health.currentHealth);
        // At x = 0 the player is between the skulls, so health must drop.
        player.position = new Vector2(0f, y);
        Play("wait 0.05");
        Assert.True(player.health.currentHealth < health);
    }

    [Fact]
    public void TheBlastWormTakesItsHardPathsOnlyOnceItIsDownToFive()
    {
        var worm = (PhantomWorm)EnterBossRoom("DinetteOfDoomCC").boss;
        // hardPaths and m_currentPath are private instance fields, so they are read through
        // reflection.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var hardPaths = (System.Collections.Generic.List<PhantomWormPathData>)typeof(PhantomWorm).GetField("hardPaths", flags).GetValue(worm);
        // m_currentPath is read anew on every call, so the check follows whichever path the worm
        // has taken by then.
        Func<bool> onHardPath = () => hardPaths.Contains((PhantomWormPathData)typeof(PhantomWorm).GetField("m_currentPath", flags).GetValue(worm));

        Run(worm, 0, 30, () => worm.isState(PhantomWorm.State.PATH_ATTACK));
        // At full health the first path attack must not be a hard path.
        Assert.False(onHardPath());
        // Each Run ends after one accepted hit. The loop stops once health reaches 5, with 8
        // rounds as the cap.
        for (int i = 0; i < 8 && worm.health.currentHealth > 5; i++)
            Run(worm, 0, 30, () => worm.isState(PhantomWorm.State.PATH_ATTACK) && Hit(worm));
        // The next path attack after dropping to 5 must come from the hard paths.
        Run(worm, 0, 30, () => worm.isState(PhantomWorm.State.PATH_ATTACK));
        Assert.True(onHardPath());
    }

    [Fact]
    public void APlayerWithoutHeartsWhileTheBossDiesGoesToContinue()
    {
        var room = EnterBossRoom("HellRoom");
        // The boss is killed with a single maxHealth hit before the player's hearts are emptied.
        Run(room.boss, room.boss.health.maxHealth, 30, () => States.currentState == StateDefinition.GAME_BOSS_DEAD);
        var player = Get<GameController>().player;
        // Both health and armour are zeroed after the boss's death; the game must still send the
        // player to the continue screen.
        player.health.currentHealth = 0;
        player.health.currentArmor = 0;
        Play("wait 0.1");
        Assert.Equal(StateDefinition.GAME_CONTINUE, States.currentState);
    }
}

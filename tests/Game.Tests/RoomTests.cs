/*
 * Plays single rooms through the inherited Enter, which starts a run in a named room, with the CC
 * rooms in hard mode. The theory drives each room's first wave to its boss: AssertWaveOut waits
 * until every spawner's enemy is live, then DefeatWave hits every non-boss enemy with a
 * strengthened flashlight until the boss spawns. The facts each isolate one room feature, often
 * disabling spawners and killing enemies first so only that feature can act.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A run room by room: each room's wave spawns that room's enemies, their defeat brings the room's boss, and after
// the Evil Room the run goes on into the Candies 'n Curses rooms. Then what the enemies do to the player.
public class RoomTests : GameTest
{
    // As the flashlight screen starts a run: NORMAL, or HARD_MODE for the CC rooms.
    NormalRoom Enter(string p_room)
    {
        // A name ending in "CC" selects HARD_MODE, as for "EmberCellarCC"; "PumpkinRoom" gets
        // NORMAL. Every caller expects the run to be updating afterwards.
        NormalRoom room = Enter(p_room, p_room.EndsWith("CC") ? GameMode.HARD_MODE : GameMode.NORMAL);
        Assert.Equal(StateDefinition.GAME_UPDATE, State);
        return room;
    }

    // Each spawner of the room's wave has its enemy out.
    void AssertWaveOut(NormalRoom p_room)
    {
        var names = p_room.m_waves[0].spawners.Select(s => s.prefabName).ToList();
        Assert.NotEmpty(names);
        // Polls up to 20 times at half a second (10 seconds) while any spawner's prefab has no
        // live entity, then fails on the first one still missing.
        for (int i = 0; i < 20 && names.Any(n => Live<Entity>(n).Length == 0); i++) Play("wait 0.5");
        foreach (var name in names) Assert.NotEmpty(Live<Entity>(name));
    }

    // The flashlight hits every enemy out until the room's boss comes (the player's hearts kept full).
    void DefeatWave(NormalRoom p_room)
    {
        var flashlight = Game.player.flashlight.damager;
        // Damage 5 per hit shortens the wave; afterwards it is set to 1, a fixed value rather than
        // the one read before.
        flashlight.damageInfo.amount = 5;
        // Up to 200 passes of 0.2 seconds (40 seconds), ending once isBossSpawned; health is
        // refilled every pass so enemy hits can't end the run.
        for (int i = 0; i < 200 && !p_room.isBossSpawned; i++)
        {
            Game.player.health.currentHealth = Game.player.health.maxHealth;
            // Only enemies with an active hit box are hit, and bosses are skipped so the boss
            // takes no damage as it arrives.
            foreach (var enemy in Live<EnemyEntity>().Where(e => e.hitBox && e.hitBox.active && !(e is BossEntity)))
                enemy.hitBox.hit(flashlight);
            Play("wait 0.2");
        }
        flashlight.damageInfo.amount = 1;
    }

    [Theory]
    [InlineData("UndeadRoom", "NecroWitch")]
    [InlineData("GooeyRoom", "PhantomWorm")]
    [InlineData("PumpkinRoom", "JackOMage")]
    [InlineData("EvilRoom", "PhantomKing")]
    [InlineData("HallsOfSorrowCC", "GhostBaron")]
    [InlineData("EmberCellarCC", "BlazeDevil")]
    [InlineData("UndeadLibraryCC", "NecroScholar")]
    [InlineData("DinetteOfDoomCC", "PhantomWorm")]
    [InlineData("BotanicalBallroomCC", "PyroJack")]
    [InlineData("ShudderShadeStudyCC", "PhantomKingOmega")]
    public void TheRoomsWaveSpawnsItsEnemiesWhoseDefeatBringsItsBoss(string p_room, string p_boss)
    {
        NormalRoom room = Enter(p_room);
        AssertWaveOut(room);
        DefeatWave(room);
        Assert.Equal(StateDefinition.GAME_BOSS_INCOMING, State);
        Assert.Equal(p_boss, room.boss.GetType().Name);
        // The destroyed count must equal the threshold exactly, so the boss came on the defeat
        // that reached it and not later.
        Assert.Equal(room.m_destroyAmountUntilBossArrives, room.destroyedCount);
    }

    // A ghost picks its follow point when it has risen and every few seconds after: the player, if within its chase radius.
    [Fact]
    public void AGhostRisingWithinItsChaseRadiusGoesForThePlayer()
    {
        Enter("PumpkinRoom");
        Ghost ghost = null;
        for (int i = 0; i < 40 && ghost == null; i++)
        {
            // Existing ghosts are killed each pass until a new one is caught in its "spawn"
            // animation, so the test sees it choose a target right after rising.
            foreach (var old in Live<Ghost>()) old.OnDeath(null, null);
            Play("wait 0.1");
            ghost = Live<Ghost>().FirstOrDefault(g => g.animator.CurrentAnimationName == "spawn");
        }
        Assert.NotNull(ghost);
        // The ghost goes 1.5 units to the side toward x = 0 and 0.5 above; for a player at x 2 it
        // lands at x 0.5. Within 1.5 seconds it must close at least 0.5 of that distance.
        ghost.position = Game.player.position + new Vector2(Game.player.position.x > 0 ? -1.5f : 1.5f, 0.5f);
        float before = Vector2.Distance(ghost.position, Game.player.position);
        Play("wait 1.5");
        Assert.True(Vector2.Distance(ghost.position, Game.player.position) < before - 0.5f);
    }

    [Fact]
    public void TheInfernoKnightsSoulSummonsAKnightWhoseSwingBesideThePlayerHurts()
    {
        NormalRoom room = Enter("EmberCellarCC");
        // Only the soul's spawner stays on, and every enemy that isn't a Knight, the soul
        // included, is killed until an InfernoKnight is live.
        foreach (var spawner in room.m_waves[0].spawners.Where(s => s.prefabName != "InfernoKnightSoul")) spawner.m_enabled = false;
        Knight knight = null;
        for (int i = 0; i < 40 && knight == null; i++)
        {
            foreach (var enemy in Live<EnemyEntity>().Where(e => !(e is Knight))) enemy.OnDeath(null, null);
            Play("wait 0.5");
            knight = Live<Knight>("InfernoKnight").FirstOrDefault();
        }
        Assert.NotNull(knight);
        int health = Game.player.health.currentHealth;
        // Waits up to 3 seconds for the attack; the knight must then stand level with the player
        // and DISTANCE_FROM_PLAYER away horizontally, both to one decimal place.
        for (int i = 0; i < 30 && !knight.isState(Knight.State.ATTACK); i++) Play("wait 0.1");
        Assert.Equal(Game.player.position.y, knight.position.y, 1);
        Assert.Equal(KnightFindPlayerState.DISTANCE_FROM_PLAYER, Mathf.Abs(knight.position.x - Game.player.position.x), 1);
        Play("wait 0.5");
        Assert.True(Game.player.health.currentHealth < health);
        // The hit is credited to the Inferno Knight's bestiary id.
        Assert.Equal(GameDataEditor.GDEItemKeys.Bestiary_InfernoKnight, knight.damager.damageInfo.id);
    }

    // The rooms' wave events: each acts from the wave's start.
    [Fact]
    public void TheDinettesFloodRisesAndHurtsThePlayerOnTheBottomFloor()
    {
        NormalRoom room = Enter("DinetteOfDoomCC");
        // With spawners off and enemies dead, only the flood can hurt a player placed on floor 0;
        // the loop polls up to 4 seconds for a health change.
        foreach (var spawner in room.m_waves[0].spawners) spawner.m_enabled = false;
        foreach (var enemy in Live<EnemyEntity>()) enemy.OnDeath(null, null);
        var flood = room.GetComponentInChildren<FloodWaveEvent>();
        Game.player.position = new Vector2(0, room.getFloorYPos(0));
        int health = Game.player.health.currentHealth;
        for (int i = 0; i < 40 && Game.player.health.currentHealth == health; i++) Play("wait 0.1");
        Assert.True(flood.m_floodParts[0].size.y > 0);
        Assert.True(Game.player.health.currentHealth < health);
    }

    [Fact]
    public void TheShudderShadeStudyFallsDarkAndShotsCrossItsFloors()
    {
        NormalRoom room = Enter("ShudderShadeStudyCC");
        // The overlay is fully opaque on entry; within 5 seconds exactly one omega projectile must
        // exist, and it must move sideways.
        Assert.Equal(1f, room.m_backgroundOverlay.color.a, 2);
        for (int i = 0; i < 10 && Live<Bullet>("PhantomKingProjectileOmega").Length == 0; i++) Play("wait 0.5");
        var shot = Live<Bullet>("PhantomKingProjectileOmega").Single();
        float x = shot.position.x;
        Play("wait 0.5");
        Assert.NotEqual(x, shot.position.x);
    }

    [Fact]
    public void SkullsRainOnTheUndeadLibrary()
    {
        Enter("UndeadLibraryCC");
        // Exactly one skull is live on entry, and it falls within half a second.
        var skull = Live<Bullet>("BookwormSkull").Single();
        float y = skull.position.y;
        Play("wait 0.5");
        Assert.True(skull.position.y < y);
    }

    [Fact]
    public void TheHallsOfSorrowLoseAFloor()
    {
        NormalRoom room = Enter("HallsOfSorrowCC");
        // Every floor of level 2 has its collider off, while level 1's first floor keeps its
        // collider.
        Assert.All(room.m_floors[2].floors, f => Assert.False(f.collider2D.enabled));
        Assert.True(room.m_floors[1].floors[0].collider2D.enabled);
    }
}

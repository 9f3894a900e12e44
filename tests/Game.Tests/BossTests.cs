using System;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
    // A single-boss run in p_room, as the level select starts one: the room spawns its boss at once.
    NormalRoom EnterBossRoom(string p_room)
    {
        Boot();
        Play("wait 1");
        var data = Get<DataController>();
        data.playerData.tutorialData.tutorialGameplayFinished = true;
        data.playerData.tutorialData.tutorialCharmFinished = true;
        var game = Get<GameController>();
        game.m_gameMode = GameMode.SINGLE_BOSS;
        game.m_startingRoomName = p_room;
        game.setFlashlight(GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight);
        Get<StateController>().changeState(StateDefinition.GAME_START);
        Play("wait 6");
        return (NormalRoom)game.currentRoom;
    }

    // Hits the boss with the player's flashlight whenever its hit box takes hits, until it dies or time runs out.
    void Fight(BossEntity p_boss, float p_seconds)
    {
        var flashlight = Get<GameController>().player.flashlight.damager;
        for (float t = 0; t < p_seconds && p_boss.health.currentHealth > 0; t += 0.1f)
        {
            var box = p_boss.hitBox;
            if (box && box.active && !p_boss.health.invincible) box.hit(flashlight);
            Play("wait 0.1");
        }
    }

    [Fact]
    public void Explore()
    {
        var room = EnterBossRoom("HallsOfSorrowCC");
        var states = Get<StateController>();
        Console.WriteLine("STATE " + states.currentState + " boss " + room.boss);
        Fight(room.boss, 60);
        Console.WriteLine("AFTER FIGHT " + states.currentState + " hp " + room.boss.health.currentHealth + " player " + Get<GameController>().player.health.currentHealth);
        for (int i = 0; i < 30 && states.currentState != StateDefinition.GAME_UPDATE; i++) Play("wait 1");
        Console.WriteLine("END " + states.currentState + " door " + room.door.m_open);
        Console.WriteLine(Play("tree"));
    }
}

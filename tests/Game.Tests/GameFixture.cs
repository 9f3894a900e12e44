using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and its own save folder; the game data comes from the copied Resources.
// Boot and Play go through the host, as a user's run does.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test instance gets its own save folder, so saves never carry over. Dispose deletes it.
    /// </summary>
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    // Each start draws the same random numbers (Unity seeds each start anew) unless a test clears s_seeded.
    protected static bool s_seeded;

    static GameTest()
    {
        UnityEngine.Random.InitState(0);
        // Every EngineLoop.Reset reseeds as well, as long as s_seeded is set.
        EngineLoop.OnReset += () => { if (s_seeded) UnityEngine.Random.InitState(0); };
    }

    protected GameTest()
    {
        // Each test instance sets this again, so a test that clears it affects only itself.
        s_seeded = true;
        EngineLoop.Reset();
        // The save folder must be set after the reset and before the data loads, so that saves are
        // read from and written to this folder.
        Application.SetPersistentDataPath(m_dataPath);
        GameDataEditor.GDEDataManager.Init("gde_data");
    }

    // The scene's root object and its controllers, as the host starts them.
    protected ApplicationController Boot() { return Program.Boot(); }

    // A returning player who finished the tutorials, was asked for an account and took today's login bonus, booted
    // up to the flashlight screen's main menu.
    protected void BootReturning(bool p_seenNews = true, string p_wait = "wait 5")
    {
        Boot();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.tutorialData.tutorialCharmFinished = true;
        Data.whatsNewData.shownCCUpdate = p_seenNews;
        Data.solvavanAccountData.promptedForSolvavanAccount = true;
        Data.loginBonusData.lastRewardClaimTime = DateTime.Today.Ticks;
        Play(p_wait);
    }

    protected T Get<T>() where T : Controller { return ApplicationController.Instance.GetController<T>(); }

    // Host script lines (wait, click, drag, type, key, swipe, tree); returns what tree printed.
    protected string Play(params string[] lines)
    {
        string shown = "";
        // Concatenates what each line returns. Only tree lines print anything.
        foreach (var line in lines) shown += Program.Execute(line);
        return shown;
    }

    protected StateDefinition State { get { return Get<StateController>().currentState; } }
    protected GameController Game { get { return Get<GameController>(); } }
    protected PlayerData Data { get { return Get<DataController>().playerData; } }
    protected T View<T>(ViewDefinition id) where T : View { return Get<ViewController>().getView<T>(id); }

    // The live entities of T, of the prefab p_name if given.
    protected static T[] Live<T>(string p_name = null) where T : Entity
    {
        // Skips inactive objects and dead entities. A name with "(Clone)" also matches, because
        // Unity appends it to instantiated copies.
        return UnityEngine.Object.FindObjectsOfType<T>().Where(e => e.gameObject.activeInHierarchy && e.active
            && (p_name == null || e.name == p_name || e.name == p_name + "(Clone)")).ToArray();
    }

    // A live ghost put in front of the player (in the flashlight's beam) or behind it (on its hit box).
    protected Ghost GhostAt(float p_ahead)
    {
        Ghost ghost = Live<Ghost>().First();
        // p_ahead is multiplied by the facing, so a positive value is always in front of the
        // player, 0.3 up.
        ghost.position = Game.player.position + new Vector2(p_ahead * Game.player.facingDireciton, 0.3f);
        return ghost;
    }

    // A run started in p_room with Molli's flashlight, as the flashlight screen or the level select starts one.
    protected NormalRoom Enter(string p_room, GameMode p_mode)
    {
        Boot();
        Data.tutorialData.tutorialGameplayFinished = true;
        Data.tutorialData.tutorialCharmFinished = true;
        // Waits at most 20 × 0.5 s for loading to end before the mode and room are set.
        for (int i = 0; i < 20 && State == StateDefinition.LOADING; i++) Play("wait 0.5");
        Game.m_gameMode = p_mode;
        Game.m_startingRoomName = p_room;
        Game.setFlashlight(GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight);
        Get<StateController>().changeState(StateDefinition.GAME_START);
        Play("wait 6");
        return (NormalRoom)Game.currentRoom;
    }

    // A saved run, as the game offers it at the next start: loaded.
    protected void Resume(GameState p_state)
    {
        Boot();
        Data.tutorialData.tutorialGameplayFinished = true;
        Play("wait 6");
        // The state is made valid, with 12 hp and Molli's flashlight, before it is saved, so the
        // next start offers it to load.
        p_state.valid = true;
        p_state.maxHp = p_state.hp = 12;
        p_state.currentFlashlight = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;
        Game.gameState = p_state;
        Get<DataController>().SaveGameState();
        Get<DataController>().Save();
        // The reset drops the live game, so the second boot reads the run from the saved files.
        EngineLoop.Reset();
        Boot();
        Play("wait 6", "click m_loadProgressButton", "wait 6");
    }

    public void Dispose()
    {
        // The engine is reset before the folder is deleted, so nothing writes into it afterwards.
        EngineLoop.Reset();
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and its own save folder; the game data comes from the copied Resources.
// Boot and Play go through the host, as a user's run does.
public abstract class GameTest : IDisposable
{
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    // Each start draws the same random numbers (Unity seeds each start anew) unless a test clears s_seeded.
    protected static bool s_seeded;

    static GameTest()
    {
        UnityEngine.Random.InitState(0);
        EngineLoop.OnReset += () => { if (s_seeded) UnityEngine.Random.InitState(0); };
    }

    protected GameTest()
    {
        s_seeded = true;
        EngineLoop.Reset();
        Application.SetPersistentDataPath(m_dataPath);
        GameDataEditor.GDEDataManager.Init("gde_data");
    }

    // The scene's root object and its controllers, as the host starts them.
    protected ApplicationController Boot() { return Program.Boot(); }

    protected T Get<T>() where T : Controller { return ApplicationController.Instance.GetController<T>(); }

    // Host script lines (wait, click, drag, type, key, swipe, tree); returns what tree printed.
    protected string Play(params string[] lines)
    {
        string shown = "";
        foreach (var line in lines) shown += Program.Execute(line);
        return shown;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and its own save folder; the game data comes from the copied Resources.
public abstract class GameTest : IDisposable
{
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineLoop.Reset();
        Application.SetPersistentDataPath(m_dataPath);
        GameDataEditor.GDEDataManager.Init("gde_data");
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }
}

using System;
using System.IO;
using Fusion;
using Realms;
using Unity.Services.Lobbies;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh process state: no objects, sessions or lobbies, its own persistent data folder.
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "welbevex-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        PlayerLoop.Reset();
        NetworkRunner.ResetSessions();
        LobbyService.Reset();
        Realm.Reset();
        Application.persistentDataPath = DataPath;
        UnityPlayer.RegisterScenes();
    }

    // Runs the typed commands as the example does, one frame after each.
    protected static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            UnityPlayer.Run(command);
        }
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        NetworkRunner.ResetSessions();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}

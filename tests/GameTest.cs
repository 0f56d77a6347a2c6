using System;
using System.IO;
using System.Linq;
using Fusion;
using Realms;
using Unity.Services.Lobbies;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh process state: no objects, sessions or lobbies, its own persistent data folder.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new GUID gives each test its own folder, which Dispose deletes.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "welbevex-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Loop, session, lobby and database state is static and would carry over from the previous
        // test. Tests run one at a time for the same reason.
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

    protected static FusionGameplayPlayerController Controller(int player)
    {
        return UnityPlayer.Live<FusionGameplayPlayerController>().Single(c => c.Object.InputAuthority == player);
    }

    // The menu's Quick Start; remote player 2 joins and is ready. If 2 has the first turn, it plays a unit
    // at 7,7 and ends it, so the local player 1 is on turn when this returns. Seats, if given, take the map's first player cells.
    protected static void StartLocalMatch(params GridPosition[] seats)
    {
        UnityPlayer.Boot("menu");
        SceneManager.RegisterScene("gameplay", ServerScenes.Gameplay, () =>
        {
            GameplayScene.Build();
            var cells = UnityPlayer.Live<GridGameplayController>().Single().GetMap().playerPositions;
            // The first seats.Length player cells are replaced, so with no seats the map is
            // unchanged. More seats than cells throws.
            cells.RemoveRange(0, seats.Length);
            cells.InsertRange(0, seats);
        });
        Play("wait 0.1", "press QuickStart", "wait 1", "join", "as 2 ready", "wait 1");
        if (MainGameplayController.Instance.CurrentPlayerTurn != 1)
        {
            // 0 is an empty slot, and unit cards have ids under 10000. With no unit in hand,
            // FindIndex gives −1.
            int slot = Controller(2).PlayerHand.ToList().FindIndex(id => id > 0 && id < 10000);
            Play($"as 2 card {slot} 7,7", "wait 1", "as 2 end", "wait 1");
        }
        Assert.Equal(1, (int)MainGameplayController.Instance.CurrentPlayerTurn);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        NetworkRunner.ResetSessions();
        // Guarded because a test that never wrote persistent data leaves no folder.
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}

/*
 * Exercises the Fusion networking paths end to end. One test launches the built program as a
 * headless server process, pipes console commands into it and reads what it prints. The others
 * boot the menu in-process and cover three cases: quick start against an idle server and then
 * against none, two players joining to reach the gameplay scene, and turns passing until one
 * player forfeits. Assertions read live NetworkRunner and controller objects and captured log
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NetworkTests : GameTest
{
    // The dedicated server's own headless check reads the command line, so it runs as the README starts it.
    [Fact]
    public async Task HeadlessServerOpensItsNamedSessionAndStartsTheMatch()
    {
        // The program runs through dotnet with the server argument, batch mode and a session name.
        // Both standard streams are redirected so the script can be piped in and the printed state
        // read back.
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Example.dll")}\" server -batchmode -session demo")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using Process server = Process.Start(start);
        // Commands are newline-separated. Closing standard input after the script marks the end of
        // the stream for the server's reader.
        server.StandardInput.Write("join\njoin\nas 1 ready\nas 2 ready\nwait 2\nshow\nquit\n");
        server.StandardInput.Close();
        // Output is read asynchronously before waiting for exit, so a full output pipe cannot
        // stall the server while the test waits.
        Task<string> output = server.StandardOutput.ReadToEndAsync();
        // Waits up to 120000 ms, two minutes. On timeout the process is killed and the assertions
        // run on whatever output was produced.
        if (!server.WaitForExit(120000))
        {
            server.Kill();
        }

        Assert.Contains("Session: demo,", await output);
        Assert.Contains("-- scene gameplay", await output);
        // Either player may hold the first turn, so the pattern accepts 1 or 2.
        Assert.Matches(@"CurrentTurn: Current Turn: \[Player:[12]\]", await output);
    }

    [Fact]
    public void QuickStartFindsTheIdleServerAndFailsWithoutOne()
    {
        UnityPlayer.Boot("menu");
        Play("press QuickStart", "wait 1");

        NetworkRunner[] runners = UnityPlayer.Live<NetworkRunner>().ToArray();
        // The server's runner is the one that provides no input. The client's runner is the only
        // one that does.
        NetworkRunner server = runners.Single(r => !r.ProvideInput);
        Assert.Equal(0, server.SessionInfo.Properties[ServerPropertyDictionaryKeys.ServerIdleStatus].PropertyValue);
        // Both runners must report the same session name, so quick start joined the server's own
        // session. The staging server then lists exactly one player.
        Assert.Equal(server.SessionInfo.Name, runners.Single(r => r.ProvideInput).SessionInfo.Name);
        Assert.Single(FusionStagingServerController.Instance.GetPlayerListMap());

        PlayerLoop.Reset();
        // Resetting the loop and the session registry leaves no server to find. Scenes are
        // registered again and the menu scene is loaded directly rather than through Boot.
        NetworkRunner.ResetSessions();
        string warning = null;
        // Only the first warning is kept. Once the variable is set, ??= leaves it alone, and
        // non-warning messages assign null, which leaves it unset.
        Application.logMessageReceived += (text, stack, type) => warning ??= type == LogType.Warning ? text : null;
        UnityPlayer.RegisterScenes();
        SceneManager.LoadScene("menuScreen");
        Play("wait 1", "press QuickStart", "wait 1");

        Assert.Contains("Did not Start Client successfully", warning);
        Assert.Contains(nameof(ShutdownReason.GameNotFound), warning);
    }

    [Fact]
    public void TwoPlayersJoiningStartTheMatchOnTheGameplayScene()
    {
        UnityPlayer.Boot("menu");
        Play("join", "join");

        Assert.Equal("gameplay", SceneManager.GetActiveScene().name);
        FusionGameplayPlayerController[] players = UnityPlayer.Live<FusionGameplayPlayerController>().ToArray();
        Assert.Equal(2, players.Length);
        foreach (FusionGameplayPlayerController player in players)
        {
            // Each spawn cell must be one of the grid's reserved player positions and be marked as
            // a player occupant in pathfinding.
            Assert.Contains(new GridPosition(player.CurrentPosition), GridGameplayController.Instance.GetReservedPlayerPositions);
            Assert.Equal(Occupant.Player, PathfindingController.Instance.GetOccupantOnGridPrimitive(new GridPosition(player.CurrentPosition)));
            Assert.True(player.CurrentDeckSize > 0);
            Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA, player.MaxStamina);
        }
        Assert.All(GameplayScene.Walls, wall => Assert.Equal(Occupant.Wall, PathfindingController.Instance.GetOccupantOnGridPrimitive(wall)));

        Play("as 1 ready", "wait 1");
        // With only one player ready, every hand slot is still 0, so no cards are dealt before
        // both are ready.
        Assert.All(players, player => Assert.All(player.PlayerHand.ToArray(), card => Assert.Equal(0, card)));
        Play("as 2 ready", "wait 1");

        // The first player is whoever the controller reports as holding the turn, not necessarily
        // player 1.
        FusionGameplayPlayerController first = players.Single(p => p.PlayerRef == MainGameplayController.Instance.CurrentPlayerTurn);
        Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA, first.CurrentStamina);
        Assert.Contains(first.PlayerHand.ToArray(), card => card != 0);
    }

    [Fact]
    public void EndingTurnsPassesRefreshesAndDrawsUntilAPlayerWithoutUnitsForfeits()
    {
        UnityPlayer.Boot("menu");
        Play("join", "join", "as 1 ready", "as 2 ready", "wait 1");
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);
        FusionGameplayPlayerController[] players = UnityPlayer.Live<FusionGameplayPlayerController>().ToArray();
        FusionGameplayPlayerController first = players.Single(p => p.PlayerRef == MainGameplayController.Instance.CurrentPlayerTurn);
        FusionGameplayPlayerController second = players.Single(p => p != first);
        // The raw encoded refs go into the "as N" commands, so the script addresses the right
        // player whichever seat went first.
        int p1 = first.PlayerRef.RawEncoded, p2 = second.PlayerRef.RawEncoded;

        // Playing hand slot 0 at 1,1 puts a character there and costs the first player one
        // stamina. Ending the turn hands it to the second player at full stamina with the initial
        // hand size.
        Play($"as {p1} card 0 1,1", $"as {p1} end", "wait 1");
        Assert.Equal(Occupant.Character, PathfindingController.Instance.GetOccupantOnGridPrimitive(new GridPosition(1, 1)));
        Assert.Equal(second.PlayerRef, MainGameplayController.Instance.CurrentPlayerTurn);
        Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA - 1, first.CurrentStamina);
        Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA, second.CurrentStamina);
        Assert.Equal(StaticGameProperties.INITIAL_CARDS.Length, second.PlayerHand.ToArray().Count(card => card != 0));

        // The hand size is recorded before the second player's turn ends, so the draw on the first
        // player's next turn can be counted.
        int hand = first.PlayerHand.ToArray().Count(card => card != 0);
        // The second player has placed no unit. Ending its turn removes it from the player list
        // and logs the game-over and winner lines. The turn returns to the first player with
        // stamina refilled and one more card.
        Play($"as {p2} end", "wait 1");
        Assert.DoesNotContain(second.PlayerRef, FusionStagingServerController.Instance.GetPlayerListMap().Keys);
        Assert.Contains("GAME OVER, ONLY 1 PLAYER LEFT IN GAME", logs);
        Assert.Contains($"WINNER IS: {first.PlayerRef}", logs);
        Assert.Equal(first.PlayerRef, MainGameplayController.Instance.CurrentPlayerTurn);
        Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA, first.CurrentStamina);
        Assert.Equal(hand + 1, first.PlayerHand.ToArray().Count(card => card != 0));
    }
}

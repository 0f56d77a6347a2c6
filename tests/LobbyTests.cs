/*
 * Drives the lobby the way a player does, through typed commands on the menu, and checks the
 * active scene, the shown labels and the data of the joined lobby. HostLobby leaves Alice hosting
 * in the lobby room, and NextPlayer then switches to another signed-in player at this computer,
 * who waits in the join room. Some tests call the lobby and authentication services directly to
 * act as a player on another computer, with Await running frames until those calls end. The server
 * tests read the staging server's player list and compare the runner's session name with the one
 * the lobby keeps.
 */
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// Scene changes are checked by the active scene's name after the last command.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Every live text on an object of that name, so an empty array means no such label is shown.
    /// </summary>
    private static string[] Labels(string name) => UnityPlayer.Live<TMP_Text>().Where(t => t.gameObject.name == name).Select(t => t.text).ToArray();

    /// <summary>
    /// Reads the stored value of a key from the lobby this computer has joined, as the service
    /// holds it, not as the sliders show it.
    /// </summary>
    private static string Data(string key) => LobbyRepository.Instance.GetJoinedLobby().Data[key].Value;

    /// <summary>
    /// Returns the task itself, not its result, so a test can look at a faulted task's Exception
    /// instead of having it thrown; frames stop after one second whether or not it has finished.
    /// </summary>
    private static T Await<T>(T task) where T : Task
    {
        UnityPlayer.RunUntil(() => task.IsCompleted, 1f);
        return task;
    }

    // Alice hosts a lobby through the menu and the settings; answers the code the lobby room shows.
    private static string HostLobby(params string[] settings)
    {
        UnityPlayer.Boot("menu");
        Play("wait 0.1", "type PlayerNameField Alice", "press EnterLobby", "press Host", "wait 0.1");
        Play(settings);
        Play("press HostLobby", "wait 0.1");
        // A label "Lobby Code: AB12CD" gives "AB12CD"; Single fails unless exactly one code label
        // is shown.
        return Labels("LobbyCode").Single().Substring("Lobby Code: ".Length);
    }

    // Another player at this computer (the example's signin) goes to the join room.
    private static void NextPlayer(string name) => Play("signin", "wait 0.1", $"type PlayerNameField {name}", "press EnterLobby", "press Join");

    /// <summary>
    /// The one session name that all live runners with session info share; Single fails if none has
    /// joined or they disagree.
    /// </summary>
    private static string SessionName() => UnityPlayer.Live<NetworkRunner>().Select(r => r.SessionInfo?.Name).Where(n => n != null).Distinct().Single();

    [Fact]
    public void HostOpensTheSettingsAndJoinOpensTheJoinRoom()
    {
        UnityPlayer.Boot("menu");
        Play("press EnterLobby", "press Host");
        Assert.Equal("lobbySetting", Scene);

        Play("press Back", "press Join");
        Assert.Equal("lobbyJoinRoom", Scene);
    }

    [Fact]
    public void HostLobbyCreatesTheLobbyWithTheSliderValues()
    {
        string code = HostLobby("slide MaxPlayers 3", "slide MaxRounds 5", "slide TurnTimeLimit 90");

        Assert.Equal("lobbyRoom", Scene);
        Assert.Matches("^[A-Z0-9]{6}$", code);
        Assert.Equal(new[] { "Alice" }, Labels("PlayerName"));
        Assert.Equal(new[] { "3", "5", "90" }, new[] { Data(LobbyObjectDataKey.maxPlayers), Data(LobbyObjectDataKey.maxRounds), Data(LobbyObjectDataKey.timePerTurn) });
    }

    [Fact]
    public void SettingsAreRememberedAndBackToLobbyUpdatesTheLobby()
    {
        string code = HostLobby("slide MaxPlayers 3", "slide MaxRounds 5", "slide TurnTimeLimit 90");
        Play("press Settings", "wait 0.1");
        Assert.Equal(new[] { "Back to Lobby" }, Labels("HostLobbyLabel"));
        // Once the lobby exists, the settings offer no Back button, only the relabelled host
        // button that returns to the lobby.
        Assert.DoesNotContain(UnityPlayer.Live<Button>(), b => b.name == "Back");

        Play("slide MaxRounds 7", "press HostLobby", "wait 0.1");
        Assert.Equal(new[] { "Lobby Code: " + code }, Labels("LobbyCode"));
        Assert.Equal("7", Data(LobbyObjectDataKey.maxRounds));

        // A new Host after leaving opens the settings again, where the sliders must still hold 3,
        // 7 and 90.
        Play("press Leave", "wait 0.1", "press EnterLobby", "press Host", "wait 0.1");
        Assert.Equal(new[] { 3f, 7f, 90f }, UnityPlayer.Live<Slider>().Select(s => s.value));
    }

    [Fact]
    public void JoiningByCodeShowsBothPlayers()
    {
        string code = HostLobby();
        NextPlayer("Bob");
        Play($"type LobbyCodeField {code}", "press Join", "wait 0.1");

        Assert.Equal(new[] { "Lobby Code: " + code }, Labels("LobbyCode"));
        Assert.Equal(new[] { "Alice", "Bob" }, Labels("PlayerName"));
    }

    [Fact]
    public void AShortOrUnknownCodeStaysInTheJoinRoomAndAFullLobbyMakesASpectator()
    {
        string code = HostLobby();
        NextPlayer("Bob");
        string exception = null;
        // Keeps the first exception logged, since ??= stops assigning once exception holds text; a
        // code missing its first character and an unknown code must neither change scene nor log
        // one.
        Application.logMessageReceived += (text, stack, type) => exception ??= type == LogType.Exception ? text : null;
        Play($"type LobbyCodeField {code.Substring(1)}", "press Join", "wait 0.1", "type LobbyCodeField ZZZZZZ", "press Join", "wait 0.1");
        Assert.Equal("lobbyJoinRoom", Scene);
        Assert.Null(exception);

        Play($"type LobbyCodeField {code}", "press Join", "wait 0.1");
        // Alice and Bob fill the lobby, so Carol joining with the same code is listed only as a
        // spectator.
        NextPlayer("Carol");
        Play($"type LobbyCodeField {code}", "press Join", "wait 0.1");

        Assert.Equal(new[] { "Alice", "Bob" }, Labels("PlayerName"));
        Assert.Equal(new[] { "Carol" }, Labels("SpectatorName"));
    }

    [Fact]
    public void ReadyTogglesInTheLobbyAndLeaveDeletesTheHostsLobby()
    {
        HostLobby();
        string id = LobbyRepository.Instance.GetJoinedLobby().Id;
        Play("press Ready", "wait 0.1");
        Assert.True(LocalLobbyRepository.shared.IsSelfReady());
        Play("press Ready", "wait 0.1");
        Assert.False(LocalLobbyRepository.shared.IsSelfReady());

        Play("press Leave", "wait 0.1");
        Assert.Equal("menuScreen", Scene);
        // Fetching the lobby by its id afterwards fails with LobbyServiceException, which shows
        // the host's leave deleted it.
        Assert.IsType<LobbyServiceException>(Await(LobbyService.Instance.GetLobbyAsync(id)).Exception.InnerException);
    }

    [Fact]
    public void ThePollShowsNewPlayersAndAVanishedLobbyReturnsToTheMenu()
    {
        string code = HostLobby();
        // Bob joins from his own computer: a new sign-in and the join room's call.
        Await(AuthenticationService.Instance.SignInAnonymouslyAsync());
        // Bob's direct join does not change the room's labels at once; he appears only after a
        // poll, which the wait of just over two seconds covers.
        Await(LobbyService.Instance.JoinLobbyByCodeAsync(code, new JoinLobbyByCodeOptions { Player = PlayerUtils.shared.CreateJoiningPlayer("Bob", Role.Player) }));
        Assert.Equal(new[] { "Alice" }, Labels("PlayerName"));
        Play("wait 2.1");
        Assert.Equal(new[] { "Alice", "Bob" }, Labels("PlayerName"));

        // With the service emptied the lobby is gone, so the next poll sends Alice back to the
        // menu.
        LobbyService.Reset();
        Play("wait 2.1");
        Assert.Equal("menuScreen", Scene);
    }

    [Fact]
    public void HostsStartJoinsTheIdleServerAndAMemberFollows()
    {
        string code = HostLobby();
        // Start joins the host alone to the staging server, in the session the lobby stores.
        Play("press Start", "wait 0.2");
        Assert.Single(FusionStagingServerController.Instance.GetPlayerListMap());
        Assert.Equal(SessionName(), LocalLobbyRepository.shared.GetFusionSessionId());

        NextPlayer("Bob");
        // Bob joining a started lobby is put on the same server and follows into gameplay.
        Play($"type LobbyCodeField {code}", "press Join", "wait 2.1");
        Assert.Equal(2, FusionStagingServerController.Instance.GetPlayerListMap().Count);
        Assert.Equal("gameplay", Scene);
    }

    // With no idle server Start fails; each retry starts a fresh runner, not the failed one with one more scene manager.
    [Fact]
    public void AFailedStartIsRetriedOnAFreshRunner()
    {
        HostLobby();
        NetworkRunner.ResetSessions();
        Play("press Start", "wait 0.2", "press Start", "wait 0.2");

        // The client is the runner that provides input; a retry on the failed runner would show
        // more than one scene manager here.
        NetworkRunner client = UnityPlayer.Live<NetworkRunner>().Single(r => r.ProvideInput);
        Assert.InRange(client.GetComponentsInChildren<NetworkSceneManagerDefault>().Length, 0, 1);
    }

    [Fact]
    public void QuickStartHostsALobbyOnTheIdleServer()
    {
        UnityPlayer.Boot("menu");
        Play("wait 0.1", "press QuickStart", "wait 0.2");

        Assert.Single(FusionStagingServerController.Instance.GetPlayerListMap());
        Assert.Equal(SessionName(), LocalLobbyRepository.shared.GetFusionSessionId());
    }
}

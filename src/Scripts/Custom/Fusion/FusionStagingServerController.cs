/*
 * Runs on the server in the staging scene as a single instance that survives scene loads, so the
 * player map it builds is still readable after the switch. In Awake it registers itself with the
 * first NetworkRunner it finds. It then records each OnPlayerJoined call. The first time the map
 * reaches playersToStartMatch entries, it asks the runner to load the gameplay scene. OnPlayerLeft
 * removes entries, but the start latch is never reset.
 */
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

/// <summary>
/// The server's staging scene: records each player who joins the session and, once enough
/// have joined, switches the runner to the gameplay scene, where MainGameplayController
/// starts the match from GetPlayerListMap().
/// </summary>
public class FusionStagingServerController : MonoBehaviour, INetworkRunnerCallbacks
{
    /// <summary>
    /// Set by the first instance to run Awake; any later one destroys itself.
    /// </summary>
    public static FusionStagingServerController Instance { get; private set; }

    [SerializeField]
    private int playersToStartMatch = 2;

    [SerializeField]
    private int gameplaySceneBuildIndex = 7;

    /// <summary>
    /// Keyed by PlayerRef, so a repeated join for the same player overwrites the entry instead of
    /// adding one.
    /// </summary>
    private readonly Dictionary<PlayerRef, PlayerInfo> playerListMap = new Dictionary<PlayerRef, PlayerInfo>();
    /// <summary>
    /// Latches true at the scene switch and is never reset, so the match starts at most once per
    /// instance.
    /// </summary>
    private bool matchStarted;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("More that one FusionStagingServerController, deleting this duplicate");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Kept across the scene switch so the gameplay scene can still read the player map.
        DontDestroyOnLoad(gameObject);

        // The server runner that loaded this scene
        FindFirstObjectByType<NetworkRunner>().AddCallbacks(this);
    }

    public Dictionary<PlayerRef, PlayerInfo> GetPlayerListMap()
    {
        // Returns the live dictionary, not a copy: callers see later joins and leaves and can
        // change it.
        return playerListMap;
    }

    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
        // Only the runner's own local player gets a name from PlayerInformation; remote players
        // start with an empty name.
        string playerName = player == runner.LocalPlayer ? PlayerInformation.PlayerName : "";
        playerListMap[player] = new PlayerInfo(playerName, Role.Player);
        Debug.Log($"(server staging) Player {player} joined ({playerListMap.Count}/{playersToStartMatch})");

        // Example: with playersToStartMatch 2, the second join switches scenes; a third join, or a
        // rejoin after a leave, does nothing more because matchStarted stays true.
        if (!matchStarted && playerListMap.Count >= playersToStartMatch)
        {
            matchStarted = true;
            Debug.Log("(server staging) Starting the match");
            runner.SetActiveScene(gameplaySceneBuildIndex);
        }
    }

    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        // Removing a player not in the map does nothing.
        playerListMap.Remove(player);
    }

    #region INetworkCallbacks
    /// <summary>
    /// Required by INetworkRunnerCallbacks; these do nothing here.
    /// </summary>
    public void OnInput(NetworkRunner runner, NetworkInput input){}
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input){}
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason){}
    public void OnConnectedToServer(NetworkRunner runner){}
    public void OnDisconnectedFromServer(NetworkRunner runner){}
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token){}
    public void OnConnectFailed(NetworkRunner runner, Fusion.Sockets.NetAddress remoteAddress, Fusion.Sockets.NetConnectFailedReason reason){}
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message){}
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList){}
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data){}
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken){}
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data){}
    public void OnSceneLoadDone(NetworkRunner runner){}
    public void OnSceneLoadStart(NetworkRunner runner){}
    #endregion
}

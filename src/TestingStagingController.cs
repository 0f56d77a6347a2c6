/*
 * Starts a Fusion session in Host mode for testing as soon as the scene starts. Start creates a
 * NetworkRunner from the prefab, lets it provide input and registers this object for runner
 * callbacks. It then calls StartSession, which awaits StartGame and logs the shutdown reason if
 * the result is not Ok. Every INetworkRunnerCallbacks method here is empty, so the object reacts
 * to no runner event.
 */
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;

public class TestingStagingController : MonoBehaviour, INetworkRunnerCallbacks
{
    [SerializeField] private NetworkRunner playerRunnerPrefab;
    private NetworkRunner _instanceRunner;

    private void Start()
    {
        NetworkRunner runner = Instantiate(playerRunnerPrefab);
        runner.name = "dummyName";

        runner.ProvideInput = true;

        // Registered before StartSession runs, so the callbacks are in place for every event of
        // the session.
        runner.AddCallbacks(this);

        _instanceRunner = runner;
        
        StartSession();
    }
    
    /// <summary>
    /// Being async void, this lets Start return without waiting, and no caller can observe the
    /// outcome; a failure shows up only in the log below.
    /// </summary>
    private async void StartSession()
    {
        // A NetworkSceneManagerDefault is added to the runner's own GameObject on each call, and
        // it is handed to Fusion to load the requested scene.
        StartGameResult result = await _instanceRunner.StartGame(new StartGameArgs()
        {
            SessionName = "dummy session",
            GameMode = GameMode.Host,
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(),
            Scene = 9
        });
        if (!result.Ok)
        {
            Debug.LogError($"Did not start the testing session. Error Code: {result.ShutdownReason}");
        }
    }

    #region INetworkRunnerCallbacks

    /// <summary>
    /// The callback bodies below are empty; they exist to satisfy INetworkRunnerCallbacks.
    /// </summary>
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
        
    }

    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        
    }
    public void OnInput(NetworkRunner runner, NetworkInput input)
    {
        
    }

    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
    {
        
    }

    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
    {
        
    }

    public void OnConnectedToServer(NetworkRunner runner)
    {
        
    }

    public void OnDisconnectedFromServer(NetworkRunner runner)
    {
        
    }

    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
    {
        
    }

    public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
    {
        
    }

    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
    {
        
    }

    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
    {
        
    }

    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
    {
        
    }

    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken)
    {
        
    }

    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, System.ArraySegment<byte> data)
    {
        
    }
    
    public void OnSceneLoadDone(NetworkRunner runner)
    {
    
    }

    public void OnSceneLoadStart(NetworkRunner runner)
    {
    
    }
    #endregion
}

/*
 * Owns one Fusion NetworkRunner at a time and uses it to put this peer into a session as a client,
 * either a host-started match found by session properties or a named session. The controller
 * survives scene loads and registers itself as the runner's callback target, so disconnect
 * handling comes back here. HostSession and JoinSession share the waitingForSessionJoin flag: a
 * start in progress or a successful start blocks further attempts, while a failed start shuts the
 * runner down, builds a fresh one and clears the flag. On success lobby polling stops, and the
 * host path also stores the Fusion session name in the local lobby repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Fusion;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FusionClientController : MonoBehaviour, INetworkRunnerCallbacks
{
    /// <summary>
    /// The runner in use; it is null after KillActiveRunner until InstantiateRunner runs again.
    /// </summary>
    private NetworkRunner _instanceRunner;

    [SerializeField]
    private NetworkRunner playerRunnerPrefab;

    [SerializeField]
    private LobbyRoomController lobbyRoomController;

    /// <summary>
    /// Set true when a start begins and reset only on failure, so after a successful start both
    /// HostSession and JoinSession return early.
    /// </summary>
    private bool waitingForSessionJoin;

    private void Awake()
    {
        // Keeps this controller, and with it the runner reference and its callbacks, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);

        InstantiateRunner("Client");
        waitingForSessionJoin = false;
    }

    public void HostSession()
    {
        // Only the lobby host may start a hosted session; anyone else gets an error log and
        // nothing starts.
        if(!LocalLobbyRepository.shared.IsHost())
        {
            Debug.LogError("You are not host, you cannot start the game");
            return;
        }

        if(waitingForSessionJoin)
        {
            Debug.Log("(Host) Currently waiting for Session Start");
            return;
        }
        StartClient();
    }

    public void JoinSession(string sessionName)
    {
       
        if(waitingForSessionJoin)
        {
            Debug.Log("(Client) Currently waiting for Session Join");
            return;
        }
        StartClient(sessionName);
    }

    private async void StartClient()
    {
        // Raised before the await so a second call during the asynchronous start is turned away by
        // HostSession.
        waitingForSessionJoin = true;

        // No session name is given, so Fusion joins an existing session whose properties match the
        // start properties; since client session creation is disabled, none is created if nothing
        // matches.
        var result = await StartSimulation();

        if (result.Ok)
        {
            Log.Debug($"Succesfully connected (HOSTING) to FusionSession named: {_instanceRunner.SessionInfo.Name}");

            //If there is a lobby room controller, indicating this is a lobby ready to go
            if (lobbyRoomController != null) lobbyRoomController.CleanUpEvents();
            // Stops the lobby update loop once this client is inside the Fusion session.
            LobbyRepository.Instance.LobbyUpdate_Stop();

            //Fusion Session ID Code
            await LocalLobbyRepository.shared.SetFusionSessionId(_instanceRunner.SessionInfo.Name);

        }
        else
        {
            Debug.LogWarning($"Did not Start Client successfully, no active dedicated servers available or have suitable properties. Error Code: {result.ShutdownReason}");
            // A failed StartGame reports a shutdown reason, so the old runner is shut down and a
            // fresh one built before the flag is cleared to allow a retry.
            KillActiveRunner();
            InstantiateRunner("Client");
            waitingForSessionJoin = false;
        }
    }

    private async void StartClient(string sessionName)
    {
        waitingForSessionJoin = true;

        // Joins the exact named session; with DisableClientSessionCreation a name that does not
        // exist fails instead of creating a session.
        var result = await StartSimulation(sessionName);

        if (result.Ok)
        {
            Debug.Log($"Succesfully connected (JOINING) to NAME: {sessionName}");

            lobbyRoomController.CleanUpEvents();
            LobbyRepository.Instance.LobbyUpdate_Stop();
        }
        else
        {
            Debug.LogWarning($"Did not Start Client successfully, session may not exist. Error Code: {result.ShutdownReason}");
            KillActiveRunner();
            InstantiateRunner("Client");
            waitingForSessionJoin = false;
        }
    }

    //We leaved session in Unity. This kills the Fusion client without teleporting the LobbyRepository scene manager to the menu
    public void LeaveUnityLobby()
    {
        KillActiveRunner();

        Destroy(gameObject);
    }

    //Creates Fusion Instance Runner to be used. New one must be created if one does not exit to start game / join (you should destroy it when you can)
    private void InstantiateRunner(string runnerName)
    {
        Debug.Assert(_instanceRunner != null && !_instanceRunner.IsShutdown || _instanceRunner == null, "Active Runner already present in FusionClientController");
        var newPlayerRunner = Instantiate(playerRunnerPrefab);
        newPlayerRunner.name = runnerName;
        // ProvideInput lets this peer submit input each tick through OnInput handlers registered
        // with the runner.
        newPlayerRunner.ProvideInput = true;
        // Registers this controller so the runner calls OnDisconnectedFromServer and the other
        // callbacks below.
        newPlayerRunner.AddCallbacks(this);

        _instanceRunner = newPlayerRunner;
    }

    private Task<StartGameResult> StartSimulation()
    {
        // ServerIdleStatus with value 0 is the property a session must carry to be picked when no
        // session name is given.
        Dictionary<string, SessionProperty> start_properties = new Dictionary<string, SessionProperty>() {
            { ServerPropertyDictionaryKeys.ServerIdleStatus, 0 }
        };

        return _instanceRunner.StartGame(new StartGameArgs()
        {
            GameMode = GameMode.Client, //Telling Fusion Exactly what mode client is
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(), //Telling Fusion we want preconfigured scene management,
            Scene = SceneManager.GetActiveScene().buildIndex,
            SessionProperties = start_properties,
            DisableClientSessionCreation = true //Telling Fusion that if a Session (Lobby) is not found, we will Abort connecting 
        });
    }

    //Start simulation with custom Session name rather than one of lobby names
    private Task<StartGameResult> StartSimulation(string sessionName)
    {
        return _instanceRunner.StartGame(new StartGameArgs()
        {
            SessionName = sessionName,
            GameMode = GameMode.Client, //Telling Fusion Exactly what mode client is
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(), //Telling Fusion we want preconfigured scene management,
            Scene = SceneManager.GetActiveScene().buildIndex,
            DisableClientSessionCreation = true //Telling Fusion that if a Session (Lobby) is not found, we will Abort connecting 
        });
    }
    
    public void KillActiveRunner()
    {
        if(_instanceRunner == null)
        {
            Debug.Log("No Instance Runner to kill");
            return;
        }
        // Clearing the reference after Shutdown makes a second call log instead of shutting down
        // again.
        _instanceRunner.Shutdown();
        _instanceRunner = null; 
    }


    #region INetworkCallbacks
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player){}
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player){}

    public void OnInput(NetworkRunner runner, NetworkInput input){}
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input){}

    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason){ }
 
    public void OnConnectedToServer(NetworkRunner runner){}
    public void OnDisconnectedFromServer(NetworkRunner runner)
    {
        // Shuts the runner down first, then leaves the Unity lobby and returns to the menu scene.
        LeaveUnityLobby();

        LobbyRepository.Instance.LeaveLobby();

        SceneUtil.SwitchToScene(Scenes.menuScreen);

        Destroy(gameObject);
    }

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

    /// <summary>
    /// Wrapper that only logs the outcome; it uses the current runner, so one must exist when it is
    /// called.
    /// </summary>
    public async void JoinLobby(string lobbyName)
    {
        var result = await JoinLobby(_instanceRunner, lobbyName);

        if (result.Ok)
        {
            Debug.Log($"Fusion Client Controller: Succesfully connected to {lobbyName}");
        }
        else
        {
            Debug.LogWarning($"Did not join lobby successfully. Error Code: {result.ShutdownReason}");
        }
    }

    public Task<StartGameResult> JoinLobby(NetworkRunner runner, string lobbyName)
    {
        // Join the Lobby
        return runner.JoinSessionLobby(string.IsNullOrEmpty(lobbyName) ? SessionLobby.ClientServer : SessionLobby.Custom, lobbyName);
    }

    private void ShowSessions()
    {

    }
}

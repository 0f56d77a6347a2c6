/*
 * Samples the keyboard and mouse when Fusion asks for input and packs the result into a
 * NetworkInputData struct that is handed to the runner. Only OnInput does work; every other runner
 * callback here is empty.
 */
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class FusionClientInputs : SimulationBehaviour, INetworkRunnerCallbacks
{        
    /// <summary>
    /// Directions add up per axis and are not normalized, so W with D gives (1,0,1) and W with S
    /// cancels to zero.
    /// </summary>
    public void OnInput(NetworkRunner runner, NetworkInput input)
    {
        var data = new NetworkInputData();

        if (Input.GetKey(KeyCode.W))
            data.direction += Vector3.forward;

        if (Input.GetKey(KeyCode.S))
            data.direction += Vector3.back;

        if (Input.GetKey(KeyCode.A))
            data.direction += Vector3.left;

        if (Input.GetKey(KeyCode.D))
            data.direction += Vector3.right;

        // Jump and reset stay true for as long as their keys are held.
        if (Input.GetKey(KeyCode.X))
            data.jump = true;
        if (Input.GetKey(KeyCode.R))
            data.resetPos = true;
        // GetKeyDown is true only in the frame the button went down, so the right-click flag marks
        // a press rather than a hold.
        if(Input.GetKeyDown(KeyCode.Mouse1)) 
            data.rightClick = true;

        // Hands the filled struct to Fusion; keys that were not pressed leave their fields at
        // default values.
        input.Set(data);
    }
    
    
    #region
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) {}
    public void OnConnectedToServer(NetworkRunner runner){}
    public void OnConnectFailed(NetworkRunner runner, Fusion.Sockets.NetAddress remoteAddress, Fusion.Sockets.NetConnectFailedReason reason){}
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token){}
    public void OnDisconnectedFromServer(NetworkRunner runner){}
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player){}
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player){}
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message){}
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason){}
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList){}
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data){}
    public void OnSceneLoadDone(NetworkRunner runner){}
    public void OnSceneLoadStart(NetworkRunner runner){}
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data){}
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken){}
    #endregion
}

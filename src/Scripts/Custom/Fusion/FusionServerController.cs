using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fusion;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;

public class FusionServerController : MonoBehaviour
{
    [SerializeField]
    private NetworkRunner serverNetworkRunner;

    private bool sessionStarted;

    /// <summary>
    /// Only headless builds start a server automatically. Otherwise StartSession must be called by
    /// hand.
    /// </summary>
    private void Start()
    {
        sessionStarted = false;
        if(CommandLineUtils.IsHeadlessMode())
        {
            // The frame rate cap is 30, which keeps the headless loop from spinning without limit.
            Application.targetFrameRate = 30;   //DEDICATED SERVERS SHULDN'T HAVE HIGH TICK RATES (FPS)
            StartSession();                     //If this application is in headless mode
        }
    }

    public async void StartSession()
    {
        
        if(sessionStarted)
        {
            Debug.Log("Session Already Booting Up, Ignoring Call");
            return;
        }

        // Set before the await so repeated calls during startup are ignored. It is reset only on
        // failure, which allows a retry.
        sessionStarted = true;

        FusionDedicatedServerConfig config = FusionDedicatedServerConfig.Resolve();                 //Connecting all of our custom command line arguements

        Debug.Log(config);

        NetworkRunner runner = Instantiate(serverNetworkRunner);

        StartGameResult result = await StartSimulation(runner, config.SessionName, FusionServerCustomProperties.GetDefaultServerProperties(), config.Port, config.Lobby, config.Region, config.PublicIP, config.PublicPort);

        // Check the outcome of the start operation
        if (result.Ok) 
        {
            Log.Debug("Runner Start DONE");
        } else 
        {
            Log.Debug($"Error while starting Server: {result.ShutdownReason}");
            sessionStarted = false;
        }
    }

    private Task<StartGameResult> StartSimulation(NetworkRunner runner, string SessionName, Dictionary<string, SessionProperty> customProps, ushort port, string customLobby, string customRegion, string customPublicIP = null, ushort customPublicPort = 0) 
    {
        // Works on a copy so setting FixedRegion does not change the shared app settings asset.
        AppSettings photonAppSettings = PhotonAppSettings.Instance.AppSettings.GetCopy();         //Getting app information on where the lobby is and at what address

        // Sets Photon server region for connection
        if (!string.IsNullOrEmpty(customRegion)) 
        {
            photonAppSettings.FixedRegion = customRegion.ToLower();         //If we manually gave a fixed region to use, use that
        }

        NetAddress? customPublicAddress = null;         //Optional Address to join to the server. Match Fusion Instance (if any)
        // A public address is advertised only when both IP and port are given and the IP parses.
        // Otherwise it stays null.
        if (!string.IsNullOrEmpty(customPublicIP) && customPublicPort > 0) 
        {

            if (System.Net.IPAddress.TryParse(customPublicIP, out _)) 
            {
                customPublicAddress = NetAddress.CreateFromIpPort(customPublicIP, customPublicPort);
            } else 
            {
                Log.Warn("Unable to parse 'Custom Public IP'");
            }
        }

        //Actual meat and potatos of the dedicated server creation
        return runner.StartGame(new StartGameArgs(){
            SessionName = SessionName,
            GameMode = GameMode.Server,         //Lets us know we are running a server (headless)
            SceneManager = runner.gameObject.AddComponent<NetworkSceneManagerDefault>(), //Telling Fusion we want preconfigured scene management,
            Scene = 6,     //Scene that we are going to load on Runner Start
            SessionProperties = customProps,
            Address = NetAddress.Any(port),
            CustomPublicAddress = customPublicAddress,
            CustomLobbyName = customLobby,
            CustomPhotonAppSettings = photonAppSettings
        });
    }

}

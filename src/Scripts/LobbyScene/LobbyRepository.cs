/*
 * Keeps one lobby session alive across scenes: it initializes Unity Services, signs in
 * anonymously, creates or joins a Lobby and caches the service's latest Lobby in joinedLobby.
 * Update drives two timers, refetching the joined lobby every 2 seconds while polling is on and
 * pinging every 15 seconds on the client that created it. Fetched lobbies reach listeners through
 * OnHeartbeatUpdate, and a failed fetch clears the cached lobbies and raises OnDisaster. The
 * Update methods replace joinedLobby with the service's reply, so a lobby must be joined first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Authentication;
using Unity.Services.Core;
using System.Linq;

public class LobbyRepository : MonoBehaviour
{
    public event EventHandler<Lobby> OnHeartbeatUpdate;
    public event EventHandler OnDisaster; // used to emit event when host disconnects

    public static LobbyRepository Instance { get; private set; }
    string lobbyName = "MyLobby";
    int maxPlayers = 64;
    /// <summary>
    /// Non-null only on the client that created the lobby; JoinLobby leaves it unset, which is how
    /// heartbeat and LeaveLobby tell host from guest.
    /// </summary>
    Lobby hostLobby;
    Lobby joinedLobby;
    /// <summary>
    /// Both timers start at 0, so the first Update with a lobby present sends a request at once.
    /// </summary>
    float heartbeatTimer;
    float lobbyUpdateTimer;

    bool heartbeatUpdate;

    private void Awake()
    {
        // A second copy destroys its own GameObject and returns before it can replace Instance, so
        // one instance survives scene loads.
        if (Instance != null) {
            Debug.Log("More that one LobbyRep, this isn't first time startup, deleting this duplicate of the Lobby Rep");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        heartbeatUpdate = false;

    }

    async void Start()
    {

        await UnityServices.InitializeAsync();

        AuthenticationService.Instance.SignedIn += () =>
        {
            Debug.Log("Signed in " + AuthenticationService.Instance.PlayerId);
        };

        await AuthenticationService.Instance.SignInAnonymouslyAsync();

    }

    void Update()
    {
        if(heartbeatUpdate) {
            HandleLobbyPollForUpdates();
        }
        
        HandleLobbyHeartBeat();
    }

    public void LobbyUpdate_Stop() {
        heartbeatUpdate = false;
    }

    public void LobbyUpdate_Start() {
        heartbeatUpdate = true;
    }

    /// <summary>
    /// async void: Update does not wait for it, so frames keep running while the fetch is in
    /// flight.
    /// </summary>
    private async void HandleLobbyPollForUpdates()
    {
        try
        {
            if (joinedLobby != null)
            {
                lobbyUpdateTimer -= Time.deltaTime;
                if (lobbyUpdateTimer < 0f)
                {
                    float lobbyUpdateTimerMax = 2f;
                    // The timer is reset before the await, so frames within the next 2 seconds do
                    // not start a second fetch while this one is pending.
                    lobbyUpdateTimer = lobbyUpdateTimerMax;

                    joinedLobby = await LobbyService.Instance.GetLobbyAsync(joinedLobby.Id);

                    OnHeartbeatUpdate?.Invoke(this, joinedLobby);
                }
            }
        }
        catch (LobbyServiceException e)
        {
            // Any lobby service error here, such as the lobby no longer existing, drops both
            // references so LobbyExists reports false before listeners are told.
            Debug.Log(e);
            joinedLobby = null;
            hostLobby = null;

            OnDisaster?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Only the lobby creator pings; with deltaTime 0.02 the timer falls from 15 to below 0 after
    /// about 750 frames, roughly 15 seconds, and another ping goes out.
    /// </summary>
    private async void HandleLobbyHeartBeat()
    {
        if (hostLobby != null)
        {

            if (joinedLobby != null)
            {
                heartbeatTimer -= Time.deltaTime;
                if (heartbeatTimer < 0f)
                {
                    float heartbeatTimerMax = 15f;
                    heartbeatTimer = heartbeatTimerMax;

                    await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
                }
            }

        }
    }

    public async Task CreateLobby(Player player, LobbyObject lobbyObject)
    {
        try
        {

            CreateLobbyOptions createLobbyOptions = LobbyUtil.shared.GetCreateLobbyOptions(player, lobbyObject);

            // Name and capacity come from the fixed fields ("MyLobby", 64); the creation options
            // come from player and lobbyObject.
            Lobby lobby = await Unity.Services.Lobbies.LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, createLobbyOptions);


            hostLobby = lobby;
            joinedLobby = hostLobby;

            Debug.Log("Created Lobby");
        }
        catch (LobbyServiceException e)
        {
            // Errors are only logged, so the returned Task still completes normally and callers
            // must check LobbyExists to learn whether creation worked.
            Debug.Log(e);
        }
    }


    public async Task ListLobbies()
    {
        try
        {
            QueryResponse queryResponse = await Lobbies.Instance.QueryLobbiesAsync();
            Debug.Log("Lobbies found: " + queryResponse.Results.Count);
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    public async Task JoinLobby(string code, Player player)
    {
        try
        {
            JoinLobbyByCodeOptions joinLobbyByCodeOptions = new JoinLobbyByCodeOptions
            {
                Player = player
            };


            // Only joinedLobby is set; hostLobby keeps whatever value it had.
            joinedLobby = await Lobbies.Instance.JoinLobbyByCodeAsync(code, joinLobbyByCodeOptions);

        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    private void PrintPlayers(Lobby lobby)
    {
        foreach (Player player in lobby.Players)
        {
            Debug.Log("Player ID: " + player.Id);
            // Indexing Data throws KeyNotFoundException if a player lacks the ready status key.
            Debug.Log("Player Status: " + player.Data[PlayerObjectDataKey.readyStatus].Value);
        }
    }

    public string GetHostId() {
        return joinedLobby.HostId;
    }

    public List<Player> GetPlayers(Lobby lobby) {
        return lobby.Players;
    }

    /// <summary>
    /// This and the other Update methods have no catch, so service errors surface through the
    /// returned Task; on success joinedLobby becomes the lobby as the service returns it.
    /// </summary>
    public async Task UpdatePlayerRole(Dictionary<string, PlayerDataObject> role)
    {
        joinedLobby = await LobbyService.Instance.UpdatePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId, new UpdatePlayerOptions
        {
            Data = role
        });;

    }

    //PlayerName
    public async Task UpdatePlayerName(Dictionary<string, PlayerDataObject> name)
    {
        joinedLobby = await LobbyService.Instance.UpdatePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId, new UpdatePlayerOptions
        {
            Data = name
        });;

    }

    public async Task UpdatePlayerReadyStatus(Dictionary<string, PlayerDataObject> readyStatus)
    {

        joinedLobby = await LobbyService.Instance.UpdatePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId, new UpdatePlayerOptions
        {
            Data = readyStatus
        });

    }

    public async Task UpdateMapId(Dictionary<string, DataObject> mapId)
    {
        joinedLobby = await LobbyService.Instance.UpdateLobbyAsync(joinedLobby.Id, new UpdateLobbyOptions
        {
            Data = mapId
        });

    }

    public async Task UpdateGameMetadata(Dictionary<string, DataObject> gameMetadata) {

        joinedLobby = await LobbyService.Instance.UpdateLobbyAsync(joinedLobby.Id, new UpdateLobbyOptions
        {
            Data = gameMetadata
        });
    }

    public async Task LeaveLobby()
    {

        try
        {
            // these two cases are distinguished by the property of whether a lobby is still joinedLobby(notnull) 
            // but hostLobby becomes null for non host after JoinLobby
            if (hostLobby != null) // host
            { // Destroys Lobby
                await LobbyService.Instance.DeleteLobbyAsync(joinedLobby.Id);
            }
            else // non-host
            { // Removes player from lobby
                await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId);
            }

            // Both references are cleared only after the service call succeeds; on an error they
            // stay set and the error is only logged.
            hostLobby = null;
            joinedLobby = null;

        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    private async void KickPlayer()
    {
        try
        {

            await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId);


        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Returns the cached lobby, which can be up to one poll interval old, or null when none is
    /// joined or after a failed fetch.
    /// </summary>
    public Lobby GetJoinedLobby() {
        return joinedLobby;
    }
}

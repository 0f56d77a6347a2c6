/*
 * Gives scenes a helper layer over LobbyRepository.Instance: queries read the cached joined Lobby
 * and its Players, and updates build data dictionaries through PlayerUtils or LobbyUtil before
 * passing them on. Every reader needs a joined lobby; with none, GetLobby returns null and the
 * member access throws. Values are only as fresh as the last poll or update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Unity.Services.Authentication;


// repo with helper function for the client

public class LocalLobbyRepository
{

    /// <summary>
    /// One static instance, created with the class; it holds no state of its own.
    /// </summary>
    public static LocalLobbyRepository shared = new LocalLobbyRepository();
    private List<Player> GetPlayers() => LobbyRepository.Instance.GetPlayers(GetLobby());
    private Lobby GetLobby() => LobbyRepository.Instance.GetJoinedLobby();

    private string GetPlayerName() => PlayerPrefsRepository.shared.GetPlayerName();

    private string GetPlayerId() => AuthenticationService.Instance.PlayerId;
    public bool IsHost() => LobbyRepository.Instance.GetHostId() == AuthenticationService.Instance.PlayerId;

    /// <summary>
    /// Array.Find yields null if the signed-in player is not in the list, so the player must be
    /// present and carry a ready status entry.
    /// </summary>
    public bool IsSelfReady() => Array.Find(GetPlayers().ToArray(), p => p.Id == GetPlayerId()).Data[PlayerObjectDataKey.readyStatus].Value == "Ready";

    public Boolean IsLobbyReady() {
        return false;
    }
    public bool LobbyExists() => LobbyRepository.Instance.GetJoinedLobby() != null;

    public async Task UpdatePlayerRoleToSpectator()
    {
        await LobbyRepository.Instance.UpdatePlayerRole(PlayerUtils.shared.GetUpdatedPlayerRole(Roles.spectator));
    }

    public async Task UpdatePlayerReadyStatus(string newReadyStatus) {
        await LobbyRepository.Instance.UpdatePlayerReadyStatus(PlayerUtils.shared.GetUpdatedReadyStatus(newReadyStatus));
    }

    public async Task UpdateMapId(string mapId) {
        await LobbyRepository.Instance.UpdateMapId(LobbyUtil.shared.GetUpdatedMap(mapId));
    }

    public async Task UpdateAllGameMetadata(string[] gameMetadata) {
        // Callers pass values in this key order; LobbySettingController sends max players, rounds,
        // time limit, then map.
        string[] gameMetadataKeys = new string[] {
            LobbyObjectDataKey.maxPlayers, LobbyObjectDataKey.maxRounds, LobbyObjectDataKey.timePerTurn,
            LobbyObjectDataKey.map
        };
        UnityEngine.Debug.Assert(gameMetadata.Length == gameMetadataKeys.Length, "Length of supplied game metadata points not equal. BIG ERROR");
        await LobbyRepository.Instance.UpdateGameMetadata(LobbyUtil.shared.GenerateUpdateMap(gameMetadataKeys, gameMetadata));
    }

    public async Task SetFusionSessionId(string sessionName) {
        await LobbyRepository.Instance.UpdateGameMetadata(LobbyUtil.shared.GenerateUpdateMap(new String[] { LobbyObjectDataKey.sessionCode }, new String[] { sessionName }));
    }

    public async Task JoinLobbyWithCode(string code)
    {
        await LobbyRepository.Instance.JoinLobby(code, PlayerUtils.shared.CreateJoiningPlayer(GetPlayerName(), Role.Player));
    }

    public async Task CreateLobby(LobbyObject lobbyObject)
    {
        await LobbyRepository.Instance.CreateLobby(PlayerUtils.shared.CreateJoiningPlayer(GetPlayerName(), Role.Player), lobbyObject);
    }

    public string GetLobbyCode() => GetLobby().LobbyCode;
    public int GetUserCountInLobby() => GetPlayers().Count;

    /// <summary>
    /// Spectators and other roles are excluded; every player must carry a role entry or the indexer
    /// throws.
    /// </summary>
    public int GetParticipantCountInLobby() => GetPlayers().Where(p => p.Data[PlayerObjectDataKey.role].Value == Roles.player).ToList().Count;

    public string GetMapId() => GetLobby().Data[LobbyObjectDataKey.map].Value;

    /// <summary>
    /// int.Parse throws FormatException if the stored value is not a whole number.
    /// </summary>
    public int GetMaxPlayers() => int.Parse(GetLobby().Data[LobbyObjectDataKey.maxPlayers].Value);
    public string GetFusionSessionId() => GetLobby().Data[LobbyObjectDataKey.sessionCode].Value;
    public Dictionary<string, DataObject> GetAllServerProperties() => GetLobby().Data;

    public List<string> GetUserIdsInLobby() => GetPlayers().Select(e => e.Id).ToList();

    public List<string> GetUsernamesInLobby() => GetPlayers().Select(e => e.Data[PlayerObjectDataKey.name].Value).ToList();

    public Boolean AllowMorePlayers() {
        int numNonSpectatorPlayer = GetPlayers().Where(e => e.Data[PlayerObjectDataKey.role].Value == Roles.player).ToList().Count;
        // Uses <=, so with a maximum of 8 and 8 players in the player role it still returns true;
        // 9 gives false.
        return numNonSpectatorPlayer <= GetMaxPlayers();
    }
    public bool IsUserCountSame(int users) => GetUserCountInLobby() == users;

    /// <summary>
    /// SequenceEqual is order-sensitive, so the same IDs in another order count as different; a
    /// null list returns false without reading the lobby.
    /// </summary>
    public bool AreUserIdsSame(List<string> users) => users != null && GetUserIdsInLobby().SequenceEqual(users);

    public Boolean IsUserSpectator(string id) {
        // First throws InvalidOperationException when no player has the given ID.
        return GetPlayers().First(e => e.Id == id).Data[PlayerObjectDataKey.role].Value == Roles.spectator;
    }
}

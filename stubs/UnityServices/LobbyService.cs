// Stand-in for Unity.Services.Lobbies (Unity Gaming Services Lobby): one in-memory service per process; not the real product.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public interface ILobbyService
    {
        Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null);
        Task<Lobby> GetLobbyAsync(string lobbyId);
        Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options = null);
        Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null);
        Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options);
        Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options);
        Task SendHeartbeatPingAsync(string lobbyId);
        Task DeleteLobbyAsync(string lobbyId);
        Task RemovePlayerAsync(string lobbyId, string playerId);
    }

    public class CreateLobbyOptions
    {
        public bool? IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByCodeOptions
    {
        public Player Player { get; set; }
    }

    public class QueryLobbiesOptions
    {
    }

    public class UpdatePlayerOptions
    {
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class UpdateLobbyOptions
    {
        public Dictionary<string, DataObject> Data { get; set; }
    }

    /// <summary>
    /// Carries only a message, while the real exception also reports a reason code.
    /// </summary>
    public class LobbyServiceException : Exception
    {
        internal LobbyServiceException(string message) : base(message)
        {
        }
    }

    public static class Lobbies
    {
        public static ILobbyService Instance => LobbyService.Instance;
    }

    public static class LobbyService
    {
        public static ILobbyService Instance { get; private set; } = new InMemoryLobbyService();

        // Tests start afresh: no lobbies, nobody signed in.
        public static void Reset()
        {
            Instance = new InMemoryLobbyService();
            AuthenticationService.Reset();
        }
    }

    // Every call completes on a later frame (through the main-thread context) and answers copies, as a web service would.
    internal class InMemoryLobbyService : ILobbyService
    {
        const string CodeCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        readonly List<Lobby> lobbies = new List<Lobby>();
        readonly Random random = new Random();

        static string Caller => AuthenticationService.Instance.PlayerId;

        /// <summary>
        /// The lobby name is dropped, while the real Lobby keeps it as Name.
        /// </summary>
        public async Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            await Task.Yield();
            string code;
            do
            {
                code = new string(Enumerable.Range(0, 6).Select(_ => CodeCharacters[random.Next(CodeCharacters.Length)]).ToArray());
            }
            while (lobbies.Any(l => l.LobbyCode == code));
            Lobby lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                LobbyCode = code,
                HostId = Caller,
                Players = new List<Player> { NewPlayer(options?.Player) },
                Data = new Dictionary<string, DataObject>(options?.Data ?? new Dictionary<string, DataObject>()),
                MaxPlayers = maxPlayers,
                IsPrivate = options?.IsPrivate ?? false
            };
            lobbies.Add(lobby);
            return lobby.Copy();
        }

        public async Task<Lobby> GetLobbyAsync(string lobbyId)
        {
            await Task.Yield();
            return Find(lobbyId, Caller).Copy();
        }

        public async Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options = null)
        {
            await Task.Yield();
            Lobby lobby = lobbies.Find(l => l.LobbyCode == lobbyCode) ?? throw new LobbyServiceException("No lobby with code " + lobbyCode);
            if (lobby.Players.Count >= lobby.MaxPlayers)
            {
                throw new LobbyServiceException("Lobby " + lobbyCode + " is full");
            }
            lobby.Players.Add(NewPlayer(options?.Player));
            return lobby.Copy();
        }

        public async Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null)
        {
            await Task.Yield();
            // Options are ignored and every public lobby is returned, while the real query applies
            // the given filters and order.
            return new QueryResponse { Results = lobbies.Where(l => !l.IsPrivate).Select(l => l.Copy()).ToList() };
        }

        public async Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options)
        {
            await Task.Yield();
            Lobby lobby = Find(lobbyId, playerId);
            Dictionary<string, PlayerDataObject> data = lobby.Players.Find(p => p.Id == playerId).Data;
            foreach (KeyValuePair<string, PlayerDataObject> pair in options.Data)
            {
                data[pair.Key] = pair.Value;
            }
            return lobby.Copy();
        }

        public async Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options)
        {
            await Task.Yield();
            // Any member may change lobby data here, while the real service lets only the host do
            // so.
            Lobby lobby = Find(lobbyId, Caller);
            foreach (KeyValuePair<string, DataObject> pair in options.Data)
            {
                lobby.Data[pair.Key] = pair.Value;
            }
            return lobby.Copy();
        }

        public async Task SendHeartbeatPingAsync(string lobbyId)
        {
            await Task.Yield();
            // Only checks membership, and no lobby here goes inactive without heartbeats, unlike
            // the real service.
            Find(lobbyId, Caller);
        }

        public async Task DeleteLobbyAsync(string lobbyId)
        {
            await Task.Yield();
            // Any member may delete the lobby here, while the real service lets only the host.
            lobbies.Remove(Find(lobbyId, Caller));
        }

        public async Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            await Task.Yield();
            Lobby lobby = Find(lobbyId, playerId);
            lobby.Players.RemoveAll(p => p.Id == playerId);
            if (lobby.Players.Count == 0)
            {
                lobbies.Remove(lobby);
            }
            else if (lobby.HostId == playerId)
            {
                lobby.HostId = lobby.Players[0].Id;
            }
        }

        Lobby Find(string lobbyId, string memberId)
        {
            Lobby lobby = lobbies.Find(l => l.Id == lobbyId) ?? throw new LobbyServiceException("No lobby with id " + lobbyId);
            if (!lobby.Players.Any(p => p.Id == memberId))
            {
                throw new LobbyServiceException("Player " + memberId + " is not a member of lobby " + lobbyId);
            }
            return lobby;
        }

        static Player NewPlayer(Player player) => new Player(Caller, null, new Dictionary<string, PlayerDataObject>(player?.Data ?? new Dictionary<string, PlayerDataObject>()));
    }
}

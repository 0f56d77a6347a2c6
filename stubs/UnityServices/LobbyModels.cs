// Stand-in for Unity.Services.Lobbies.Models (Unity Gaming Services Lobby); not the real product.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id { get; internal set; }
        public string LobbyCode { get; internal set; }
        public string HostId { get; internal set; }
        public List<Player> Players { get; internal set; }
        public Dictionary<string, DataObject> Data { get; internal set; }
        internal int MaxPlayers;
        internal bool IsPrivate;

        internal Lobby Copy() => new Lobby
        {
            Id = Id,
            LobbyCode = LobbyCode,
            HostId = HostId,
            Players = Players.Select(p => new Player(p.Id, null, new Dictionary<string, PlayerDataObject>(p.Data))).ToList(),
            Data = new Dictionary<string, DataObject>(Data),
            MaxPlayers = MaxPlayers,
            IsPrivate = IsPrivate
        };
    }

    public class Player
    {
        /// <summary>
        /// Keeps only the id and data, while Unity's Player also stores connection info, allocation
        /// id and join and update times.
        /// </summary>
        public Player(string id = null, string connectionInfo = null, Dictionary<string, PlayerDataObject> data = null, string allocationId = null, DateTime joined = default, DateTime lastUpdated = default)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; set; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class DataObject
    {
        /// <summary>
        /// Visibility and index are dropped here, unlike the real DataObject, which keeps them.
        /// </summary>
        public DataObject(VisibilityOptions visibility, string value = null, IndexOptions index = default)
        {
            Value = value;
        }

        public string Value { get; }

        public enum VisibilityOptions
        {
            Public,
            Member,
            Private
        }

        public enum IndexOptions
        {
        }
    }

    public class PlayerDataObject
    {
        public PlayerDataObject(VisibilityOptions visibility, string value = null)
        {
            Value = value;
        }

        public string Value { get; }

        public enum VisibilityOptions
        {
            Public,
            Member,
            Private
        }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; internal set; }
    }
}

/*
 * Describes a lobby's settings and turns them into Unity Lobby service data. LobbyObjectDataKey
 * holds the string keys, LobbyObject is a plain holder for one lobby's seven settings, and
 * LobbyUtil maps those settings onto keyed DataObject entries, either for creating a lobby or for
 * partial updates. Every entry LobbyUtil builds has public visibility, and numbers are stored in
 * their string form, so readers must parse them back.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;

/// <summary>
/// Keys under which each lobby setting is stored in the lobby's data dictionary; writers and
/// readers must use the same strings.
/// </summary>
public class LobbyObjectDataKey
{
    public static string maxPlayers = "LobbyMaxPlayers";
    public static string maxRounds = "LobbyMaxRounds";
    public static string timePerTurn = "LobbyTimePerTurn";
    public static string map = "LobbyMap";
    public static string lobbyName = "LobbyName";
    public static string lobbyReady = "LobbyReady";
    public static string sessionCode = "SessionCode";
}

public class LobbyObject
{
    public int maxPlayers;
    public int maxRounds;
    public int timePerTurn;
    public string map;
    public string lobbyName;
    public string lobbyReady;
    public string sessionCode;

    public LobbyObject(int maxPlayers, int maxRounds, int timePerTurn, string map, string lobbyName, string lobbyReady, string sessionCode)
    {
        this.maxPlayers = maxPlayers;
        this.maxRounds = maxRounds;
        this.timePerTurn = timePerTurn;
        this.map = map;
        this.lobbyName = lobbyName;
        this.lobbyReady = lobbyReady;
        this.sessionCode = sessionCode;
    }
}

public class LobbyUtil
{
    /// <summary>
    /// Visibility helpers; the DataObject option decides which lobby viewers can read the value.
    /// </summary>
    public DataObject CreatePublicData(string value) => new DataObject(DataObject.VisibilityOptions.Public, value);
    public DataObject CreateMemberData(string value) => new DataObject(DataObject.VisibilityOptions.Member, value);
    public DataObject CreatePrivateData(string value) => new DataObject(DataObject.VisibilityOptions.Private, value);

    //Creating a option object  to help with creating a player for a player for a lobby
    public CreateLobbyOptions GetCreateLobbyOptions(Player player, LobbyObject lobby)
    {
        // The lobby itself is private while each data field is public, e.g. maxPlayers 4 is stored
        // as "4" under "LobbyMaxPlayers".
        CreateLobbyOptions options = new CreateLobbyOptions(){
            IsPrivate = true,       //visible only to the members in the lobby
            Player = player,
            Data = new Dictionary<string, DataObject> {
                {LobbyObjectDataKey.lobbyName, CreatePublicData(lobby.lobbyName)},
                {LobbyObjectDataKey.map, CreatePublicData(lobby.map)},
                {LobbyObjectDataKey.maxPlayers, CreatePublicData(lobby.maxPlayers.ToString())},
                {LobbyObjectDataKey.timePerTurn, CreatePublicData(lobby.timePerTurn.ToString())},
                {LobbyObjectDataKey.maxRounds, CreatePublicData(lobby.maxRounds.ToString())},
                {LobbyObjectDataKey.lobbyReady, CreatePublicData(lobby.lobbyReady)},
                {LobbyObjectDataKey.sessionCode, CreatePublicData(lobby.sessionCode)},

            }
        };

        return options;
    }

    //! ~ Making it simple right now to update the map, foR customized games is isn't a valid strategy for updating all fields at a time
    public Dictionary<string, DataObject> GetUpdatedMap(string mapId)
    {
        //Update method needs a dictory of fields to update which are stored in this data object
        Dictionary<string, DataObject> data = new Dictionary<string, DataObject>(){
            {LobbyObjectDataKey.map, CreatePublicData(mapId)},
        };

        return data;
    }

    /// <summary>
    /// Builds a partial update from parallel arrays where key[i] pairs with data[i]: keys {map,
    /// lobbyReady} with data {"M2", "Ready"} give two public entries.
    /// </summary>
    public Dictionary<string, DataObject> GenerateUpdateMap(string[] key, string[] data)
    {
        Dictionary<string, DataObject> dict = new Dictionary<string, DataObject>();

        // Debug.Assert logs rather than throws; a data array shorter than key then throws
        // IndexOutOfRangeException, and a repeated key makes Dictionary.Add throw
        // ArgumentException.
        Debug.Assert(key.Length == data.Length, "Lengths of update data not equal, BIG ERROR");

        for(int i = 0; i < key.Length; i++)
        {
            dict.Add(key[i], CreatePublicData(data[i]));
        }

        return dict;
    }

    /// <summary>
    /// One shared instance; LobbyUtil has no fields, so a single instance serves every caller.
    /// </summary>
    public static LobbyUtil shared = new LobbyUtil();
}

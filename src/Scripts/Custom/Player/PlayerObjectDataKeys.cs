/*
 * Defines the string keys and role names for per-player data in a Unity lobby and builds the
 * PlayerDataObject dictionaries stored under them. PlayerUtils creates a Player either as a
 * joining player with name, role and ready status, or as a spectator with name and role only, and
 * returns one-entry dictionaries for changing a single field later. Every value it writes is
 * public and stored as a string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;

public class PlayerObjectDataKey
{
    public static string savedName = "PlayerNameStored";
    public static string name = "PlayerName";
    public static string role = "PlayerRole";
    public static string deck = "PlayerDeck";
    public static string readyStatus = "ReadyStatus";
}

/// <summary>
/// Strings written into the role field as the text form of the Role values.
/// </summary>
public class Roles
{
    public static string player = "Player";
    public static string spectator = "Spectator";
}

public class PlayerUtils
{
    /// <summary>
    /// Maps an integer index to a Role: 0 is Player and 1 is Spectator; any other index is absent,
    /// so the indexer throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, Role> PlayerRoleDictionary = new Dictionary<int, Role>(){
        {0, Role.Player},
        {1, Role.Spectator}
    };

    public static PlayerUtils shared = new PlayerUtils();

    public PlayerDataObject CreatePublicData(string value) => new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, value);
    public PlayerDataObject CreateMemberData(string value) => new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, value);
    public PlayerDataObject CreatePrivateData(string value) => new PlayerDataObject(PlayerDataObject.VisibilityOptions.Private, value);
    
    public Player CreateJoiningPlayer(string name, Role role)
    {
        Player player = new Player(){
            Data = new Dictionary<string, PlayerDataObject>() {
                {PlayerObjectDataKey.name, CreatePublicData(name)},
                {PlayerObjectDataKey.role, CreatePublicData(role == Role.Player ? Roles.player : Roles.spectator)},
                {PlayerObjectDataKey.readyStatus, CreatePublicData("No")}
            }
        };

        return player;
    }

    //Create Player Object when joining a lobby as a spectator (default joining experience)
    public Player CreateSpectatorPlayer(string name)
    {
        // Has no readyStatus entry, unlike CreateJoiningPlayer.
        Player player = new Player(){
            Data = new Dictionary<string, PlayerDataObject>() {
                {PlayerObjectDataKey.name, CreatePublicData(name)},
                {PlayerObjectDataKey.role, CreatePublicData(Roles.spectator)}
            }
        };

        return player;
    }

    public Dictionary<string, PlayerDataObject> GetUpdatedPlayerRole(string role)
    {
        //Update method needs a dictionary of fields to update which are stored in this data object
        Dictionary<string, PlayerDataObject> data = new Dictionary<string, PlayerDataObject>(){
            {PlayerObjectDataKey.role, CreatePublicData(role)},
        };

        return data;
    }

    public Dictionary<string, PlayerDataObject> GetUpdatedPlayerName(string name)
    {
        Dictionary<string, PlayerDataObject> data = new Dictionary<string, PlayerDataObject>(){
            {PlayerObjectDataKey.name, CreatePublicData(name)},
        };

        return data;
    }

    public Dictionary<string, PlayerDataObject> GetUpdatedReadyStatus(string ready)
    {
        // Only "No" and "Ready" are expected; the assert logs any other value but the value is
        // still written.
        Debug.Assert(ready == "No" || ready == "Ready", "Updating Ready Status did not receive 'No' or 'Ready'");

        Dictionary<string, PlayerDataObject> data = new Dictionary<string, PlayerDataObject>(){
            {PlayerObjectDataKey.readyStatus, CreatePublicData(ready)}
        };

        return data;
    }


}

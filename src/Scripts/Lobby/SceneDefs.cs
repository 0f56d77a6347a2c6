using Fusion;
using UnityEngine;

/// <summary>
/// Definitions for available scenes.
/// </summary>
public enum SceneDefs : byte
{
  MODE_SELECT = 0,
  CLIENT_LOBBY = 1,
  GAME = 2
}

public enum LobbyScenes : byte
{
  DECK_SELECT = 100,
  MENU = 100,
  ROOM = 100,
  JOIN_ROOM = 100,
  SETTINGS = 100
}

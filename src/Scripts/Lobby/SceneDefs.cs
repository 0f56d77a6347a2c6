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
  /// <summary>
  /// These start at 100, so they never overlap the SceneDefs values 0 to 2.
  /// </summary>
  DECK_SELECT = 100,
  MENU = 101,
  ROOM = 102,
  JOIN_ROOM = 103,
  SETTINGS = 104
}

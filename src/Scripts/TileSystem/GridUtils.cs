/*
 * Enums for grid edit operations, cell occupants, and the player or spectator role.
 */
using UnityEngine;
using Fusion;

public enum UpdateMethod
{
  EDIT,
  GENERATE,
  DELETE,
  NEW
}

public enum Occupant
{
  None,
  Character,
  Wall,
  Player
}

public enum Role
{
  Player = 0,
  Spectator = 1,
}

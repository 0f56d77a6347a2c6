/*
 * Carries the played card action, the acting player and the targeted grid positions to
 * player-action handlers; the constructor sets all three once.
 */
using System;
using UnityEngine;
using Fusion;

public class PlayerActionEventArgs : EventArgs
{
    public ICardAction Action { get; private set; }
    public PlayerRef Player { get; private set; }
    public GridPositionFusion[] TargetPositions { get; private set; }

    public PlayerActionEventArgs(ICardAction action, PlayerRef player, GridPositionFusion[] targetPositions)
    {
        Action = action;
        this.Player = player;
        TargetPositions = targetPositions;
    }
}

/*
 * Contract for a playable card: its id, Setup with the owning player controller, and Invoke with
 * sender and targets. GetBlank builds a new Card_Blank on every call.
 */
using System;
using UnityEngine;
using Fusion;

public interface ICardAction : IAction
{
    public int CardId { get; }


    //Initialises Card Action
    public void Setup(FusionGameplayPlayerController playerController);

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions);

    public static ICardAction GetBlank()
    {
        return new Card_Blank();
    }
}

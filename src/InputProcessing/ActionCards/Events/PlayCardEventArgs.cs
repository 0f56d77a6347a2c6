/*
 * Carries a played card's cost, fixed at construction.
 */
using System;
using Fusion;

public class PlayCardEventArgs : EventArgs
{
    public int CardCost { get; private set; }

    public PlayCardEventArgs(int cardCost)
    {
        CardCost = cardCost;
    }
}

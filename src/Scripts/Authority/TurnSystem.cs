/*
 * Contract that reports the current PlayerRef and raises turn start, end and end-resolve events
 * carrying TurnChangeEventArgs.
 */
using Fusion;
using System;
using static TurnSystem;

public interface ITurnSystem {
    public PlayerRef GetCurrentPlayerRef();

    public event EventHandler<TurnChangeEventArgs> OnTurnStart;
    public event EventHandler<TurnChangeEventArgs> OnTurnEnd;
    public event EventHandler<TurnChangeEventArgs> OnTurnEndResolve;
}

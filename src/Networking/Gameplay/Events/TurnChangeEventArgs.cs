/*
 * Event data for turn changes. The full form carries both players, their factions and the stamina
 * the previous player had left; the primitive form carries only the two players.
 */
using System;
using Fusion;

public class TurnChangeEventArgs : EventArgs
{
    public PlayerRef PreviousPlayer { get; private set; }
    public int PreviousPlayerFaction { get; private set; }
    public PlayerRef NextPlayer { get; private set; }
    public int NextPlayerFaction { get; private set; }
    public int previousPlayerRemainingStamina { get; private set; }

    /// <summary>
    /// Parameter order is both players first, then both factions, then stamina, which differs from
    /// the property order.
    /// </summary>
    public TurnChangeEventArgs(PlayerRef previousPlayer, PlayerRef nextPlayer, int previousPlayerFaction, int nextPlayerFaction, int remainingStamina)
    {
        this.PreviousPlayer = previousPlayer;
        this.PreviousPlayerFaction = previousPlayerFaction;

        this.NextPlayer = nextPlayer;
        this.NextPlayerFaction = nextPlayerFaction;

        previousPlayerRemainingStamina = remainingStamina;
    }
}

public class TurnChangeEventPrimitiveArgs : EventArgs
{
    public PlayerRef PreviousPlayer { get; private set; }
    public PlayerRef NextPlayer { get; private set; }

    public TurnChangeEventPrimitiveArgs(int previousPlayer, int nextPlayer)
    {
        // The int ids become PlayerRef values through PlayerRef's conversion from int.
        PreviousPlayer = previousPlayer;
        NextPlayer = nextPlayer;
    }
}

/*
 * Tracks turn order among players whose role is Player, the current turn index and a turn-cycle
 * counter that rises each time the order wraps. Players can leave mid-cycle through PassAndRemove.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;

internal class TurnSystem
{
    private readonly List<PlayerRef> activePlayers;
    private int currentTurnIndex;
    private int maxPlayers;
    private int currentTurnCycleCount;

    public TurnSystem(Dictionary<PlayerRef, PlayerInfo> players)
    {
        // Keeps only entries whose role is Player and takes their keys; ListExtension.Shuffle is
        // applied before the index is set.
        activePlayers = players.Where(p => p.Value.PlayerRole == Role.Player).ToArray().Select(player =>
        {
            return player.Key;
        }).ToList();

        ListExtension.Shuffle(activePlayers);
        
        // Starts on the last slot with cycle -1 so the first PassTurn wraps to index 0 and cycle
        // 0: with 3 players, index 2 becomes 0 and the cycle becomes 0.
        currentTurnIndex = activePlayers.Count - 1;
        currentTurnCycleCount = -1;
        maxPlayers = activePlayers.Count;
    }

    public PlayerRef GetCurrentPlayerTurn()
    {
        return activePlayers[currentTurnIndex];
    }

    public int GetCurrentTurnCycleCount()
    {
        return currentTurnCycleCount;
    }

    /// <summary>
    /// Looks ahead without changing state, wrapping past the last player to index 0.
    /// </summary>
    public PlayerRef GetNextPlayerTurn()
    {
        var index = currentTurnIndex + 1;
        if (index == maxPlayers)
        {
            index = 0;
        }
        return activePlayers[index];

    }

    /// <summary>
    /// True while the next turn still falls in cycle 0 or earlier. With 2 players at index 1 and
    /// cycle 0, the next index is 2, so it wraps into cycle 1 and the method returns false.
    /// </summary>
    public bool IsNextTurnCycleZero()
    {
        //Edge case for no turn zero allowed
        if (currentTurnCycleCount > 0) return false;

        //Get teh player of the next player index
        var index = currentTurnIndex + 1;
        

        if (index == maxPlayers)
        {
            if(currentTurnCycleCount + 1 > 0) return false;
        }
        return true;
    }
    /// <summary>
    /// Same look-ahead as IsNextTurnCycleZero, but true while the next turn's cycle is 1 or less.
    /// </summary>
    public bool IsNextTurnCycleOne()
    {
        //Edge case for no turn zero allowed
        if (currentTurnCycleCount > 1) return false;

        //Get teh player of the next player index
        var index = currentTurnIndex + 1;


        if (index == maxPlayers)
        {
            if (currentTurnCycleCount + 1 > 1) return false;
        }
        return true;
    }

    /// <summary>
    /// Removes the current player; the following player shifts into the same index. With [A,B,C] at
    /// index 2, removing C leaves [A,B] and wraps to index 0, adding one to the cycle.
    /// </summary>
    public void PassAndRemove()
    {
        maxPlayers--;
        activePlayers.RemoveAt(currentTurnIndex);
        if (currentTurnIndex >= maxPlayers)
        {
            currentTurnIndex = 0;
            currentTurnCycleCount++;
        }
    }

    public void PassTurn()
    {
        currentTurnIndex++;
        if (currentTurnIndex == maxPlayers)
        {
            currentTurnIndex = 0;
            currentTurnCycleCount++;
        }
    }

    public PlayerRef[] GetActivePlayers()
    {
        // Returns a copy, so callers cannot change the turn order through it.
        return activePlayers.ToArray();
    }
}

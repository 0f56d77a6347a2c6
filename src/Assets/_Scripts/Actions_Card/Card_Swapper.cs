/*
 * Card action that spawns a unit on an empty cell the player picks, then optionally passes two
 * more picked unit positions to that unit's entry action. GetValidPositionsPrimitive drives the
 * pick sequence and offers different cells depending on how many have been chosen so far.
 * ValidateAction checks only the spawn cell, and Invoke spawns first and then forwards picks two
 * and three. Only the first pick is mandatory, so a play with one position spawns the unit and
 * skips the entry action.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;
using System;

public class Card_Swapper : ICardAction
{
    private readonly static int card_id = 2;
    private readonly static int card_cost = 1;

    private FusionGameplayPlayerController playerController;

    public int CardId { get { return card_id; } }
    public int StaminaCost => card_cost;

    /// <summary>
    /// For Highlighting, is it HighlightType.Ally or HighlightType.Enemy?
    /// </summary>
    public HighlightType MainHighlight => HighlightType.Ally;
    /// <summary>
    /// How many times can you select highlighted squares/characters
    /// </summary>
    public int SelectionCount => 3;
    public int MandatorySelectionCount => 1;

    public string ActionName => "PlayCard_Swapper";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController=playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> valid = new List<GridPosition>();
        // When there is no local player controller this returns null rather than an empty list, so
        // callers get no list at all.
        if (FusionGameplayPlayerController.Instance==null)
        {
            Debug.LogError("no local player* controller");
            return null;
        }
        
        List<GridPositionFusion> positionList = positionsSoFar.ToList();
        switch (positionList.Count)
        {
            case 0: //first pick any empty tile
                valid = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
                break;
            case 1: //then pick any tile that has a unit
                valid = PathfindingController.Instance.FindAllCharactersPrimitive();
                break;
            case 2: //then pick any tile that has a unit except the 2nd one selected above
                List<GridPosition> charactersPrimitive = PathfindingController.Instance.FindAllCharactersPrimitive();
                GridPosition[] positionsArr = positionList.Select(gpf => new GridPosition(gpf)).ToArray();
                // Index 1 is the first unit picked (index 0 is the empty spawn cell), so it is
                // removed to stop the same unit being picked twice; Remove drops only the first
                // equal entry.
                charactersPrimitive.Remove(positionsArr[1]);
                valid = charactersPrimitive;
                break;
            default:
                Debug.LogError("Reached a bad end");
                break;
        }

        return valid;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length>SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        if (targetPositions.Length < 1)
        {
            Debug.LogError($"No targetPosition provided to spawn unit on");
            return false;
        }

        // Only the spawn cell is checked here; the unit picks at indices 1 and 2 are not
        // validated.
        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError($"Not in Map Bounds");
            return false;
        }

        if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
        {
            Debug.LogError($"Cell is Occupied");
            return false;
        }

        return true;
    }
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        Debug.Assert(targetPositions.Length >= 1, $"No targetPosition provided for unit spawn location");
        NetworkObject go = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, 2);

        Debug.Assert(targetPositions.Length>=3, $"No tagetPositions provided for the Swap Entry Action");
        // With one or two positions the unit is still spawned above but the entry action is
        // skipped, so a two-position play drops its single unit pick.
        if (targetPositions.Length < 3)
        {
            return;
        }
        Debug.Assert(go.GetComponent<WelbevexCharacterController>().GetEntryAction()!=null, $"Entry Action is Null");
        go.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(new GridPosition[] {targetPositions[1], targetPositions[2] });
    }
}

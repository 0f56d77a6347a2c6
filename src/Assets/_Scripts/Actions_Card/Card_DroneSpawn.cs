/*
 * Card action that spawns a unit for the sender on a randomly chosen empty cell, without asking
 * the player to pick a target. ValidateAction only confirms that the grid still has a free cell.
 * Invoke queries the free cells again itself, so the chosen spot reflects the board at the moment
 * of invocation.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Card_DroneSpawn : ICardAction
{
    private readonly static int card_id = 1002;
    private readonly static int card_cost = 1;

    private FusionGameplayPlayerController playerController;

    public readonly static int ZAP_DAMAGE = 2;

    public int CardId { get { return card_id; } }
    public int StaminaCost => card_cost;

    /// <summary>
    /// For Highlighting, is it HighlightType.Ally or HighlightType.Enemy?
    /// </summary>
    public HighlightType MainHighlight => HighlightType.Ally;
    /// <summary>
    /// How many times can you select highlighted squares/characters
    /// </summary>
    public int SelectionCount => 0;
    public int MandatorySelectionCount => 0;
    public string ActionName => "PlayCard_DroneSpawn";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> valid = new List<GridPosition>();
        return valid;
    }

    /// <summary>
    /// SelectionCount is 0, so any non-empty target array fails. The only other check is that at
    /// least one unoccupied cell exists, which Invoke relies on so that Random.Next has a non-empty
    /// range.
    /// </summary>
    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        List<GridPosition> unoccupiedPaths = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        if (unoccupiedPaths.Count == 0)
        {
            Debug.LogError("Entire grid is completely full");
            return false;
        }

        return true;
    }
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        List<GridPosition> unoccupiedPaths = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();

        System.Random r = new System.Random();
        // Next's upper bound is exclusive, so with 5 free cells the index is 0 to 4.
        int position_selection = r.Next(0, unoccupiedPaths.Count);

        MainGameplayController.Instance.SpawnCharacter(unoccupiedPaths[position_selection], sender, 2);
    }
}

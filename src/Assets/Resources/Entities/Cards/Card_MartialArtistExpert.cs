/*
 * Spawns this card's character on one empty grid cell for the player who played it.
 * GetValidPositionsPrimitive returns every unoccupied cell. ValidateAction accepts exactly one
 * in-bounds, unoccupied cell. Invoke spawns the character and immediately calls its entry action.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class Card_MartialArtistExpert : ICardAction
{
    FusionGameplayPlayerController playerController;

    /// <summary>
    /// Also handed to SpawnCharacter, so id 3 picks which character appears; this card costs 3
    /// stamina.
    /// </summary>
    static readonly int card_id = 3;
    static readonly int card_cost = 3;

    public string ActionName => "Card_MartialArtistExpert";
    public int CardId => card_id;
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){
        List<GridPosition> validPositions = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        return validPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions){
        // This check and the next one together allow exactly one position, and an empty array is
        // refused before index 0 is read.
        if(targetPositions.Length > SelectionCount){
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        if(targetPositions.Length < 1){
            Debug.LogError($"No targetPosition provided to spawn unit on");
            return false;
        }

        if(!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0])){
            Debug.LogError("Not in Map Bounds");
            return false;
        }

        // Occupancy is re-checked at validation time rather than relying on the list offered
        // earlier.
        if(PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0])){
            Debug.LogError("Cell is Occupied");
            return false;
        }

        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        NetworkObject obj = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, card_id);
        
        
        // The spawned object must carry a WelbevexCharacterController, because its entry action is
        // run straight away with null as the argument.
        WelbevexCharacterController welbevexCharacterController = obj.GetComponent<WelbevexCharacterController>();
        welbevexCharacterController.GetEntryAction().EntryInvoke(null);
    }
}

/*
 * Makes a card that summons a unit onto an empty cell. All unoccupied cells are offered, and
 * ValidateAction requires exactly one cell that is in bounds and not occupied. Invoke spawns the
 * character for card id 501, owned by the sender, and then calls its entry action with null.
 */
using System.Collections.Generic;
using Fusion;

public class Card_DronePilot:ICardAction{
    /// <summary>
    /// Also the id SpawnCharacter receives in Invoke.
    /// </summary>
    private static readonly int card_id = 501;
    private static readonly int card_cost=3;

    FusionGameplayPlayerController playerController;
    public string ActionName => "PlayCard_DronePilot";
    public int CardId => card_id;
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;

    public int SelectionCount { get => 1; }
    public int MandatorySelectionCount { get => 1; }
    
    public void Setup(FusionGameplayPlayerController playerController){this.playerController = playerController;}
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){
        var validPositions = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        return validPositions;
    }
    public bool ValidateAction(GridPosition[] targetPositions){
        if(targetPositions.Length > SelectionCount){
            // Debug is written in full because this file imports only System.Collections.Generic
            // and Fusion, not UnityEngine.
            UnityEngine.Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        } 
        // Paired with the check above, this guarantees exactly one target before
        // targetPositions[0] is used.
        if(targetPositions.Length < 1){
            UnityEngine.Debug.LogError($"No targetPosition provided to spawn unit on");
            return false;
        }
        if(!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0])){
            UnityEngine.Debug.LogError("Not in Map Bounds");
            return false;
        }
        if(PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0])){
            UnityEngine.Debug.LogError("Cell is Occupied");
            return false;
        }
        return true;
    }
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        NetworkObject characterNetworkObject = MainGameplayController.Instance.SpawnCharacter(targetPositions[0],sender,card_id);
        // The entry action is read from the new object's WelbevexCharacterController and invoked
        // right after spawning.
        characterNetworkObject.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
    }
}

/*
 * Lets a player put the eye_shot buff on one player of another faction. GetValidPositionsPrimitive
 * builds the list of enemy-player cells to choose from. ValidateAction rechecks the single chosen
 * cell for player-map bounds, occupant type and faction. Invoke applies the buff, hooks it to the
 * target's turn events and queues a short animation. Setup has to run first, because both target
 * checks compare against the stored controller's Faction.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Fusion;
using UnityEngine.UI;

public class Card_EyeShot : ICardAction
{
    /// <summary>
    /// Stored by Setup; only its Faction is read, to tell enemy targets from friendly ones.
    /// </summary>
    FusionGameplayPlayerController playerController;

    static readonly int card_id = 10009;
    static readonly int card_cost = 1;

    public int CardId => card_id;
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Enemy;
    /// <summary>
    /// Both counts are 1, so exactly one target cell is expected per play.
    /// </summary>
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_EyeShot";

    static readonly string eyeShotActionPrefabPath = Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/eyeshot");
    public static readonly int EYESHOT_STAMINA_REDUCTION = 2;

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
        
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){
        List<GridPosition> validPositions = new List<GridPosition>();

        List<GridPosition> allPlayers = PathfindingController.Instance.FindAllPlayersPrimitive();
        foreach(GridPosition position in allPlayers){
            PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
            
            // Players without a faction system are never offered as targets.
            if(playerReferences.FactionSystem == null){
                continue;
            }

            // Only a faction mismatch qualifies: with the owner in faction A and players in A and
            // B, only the B player's cell is returned.
            if(playerController.Faction != playerReferences.FactionSystem.Faction){
                validPositions.Add(position);
            }
        }

        return validPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions){
        if(targetPositions.Length > SelectionCount){
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        // Uses the player-map bounds check rather than the general map bounds that the character
        // cards use.
        if(!PathfindingController.Instance.IsWithinPlayerMap(targetPositions[0])){
            Debug.LogError("Not in Player Map Bounds");
            return false;
        }     

        if(PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Player){
            Debug.LogError("No Player on that GridPosition");
            return false;
        }

        PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]);

        // These two faction checks repeat the filter in GetValidPositionsPrimitive, so a cell
        // passes here only if that list would contain it.
        if(playerReferences.FactionSystem == null){
            Debug.LogError("player has no faction");
            return false;
        }

        if(playerReferences.FactionSystem.Faction == playerController.Faction){
            Debug.LogError("Attempting to cast adbreak on a friendly player ");
            return false;
        }

        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        
        PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]);
        // ApplyBuff returns the new buff so a listener can be attached to it; the TurnEndStart
        // listener is registered against the target's own PlayerRef.
        Buff eyeShot = playerReferences.BuffSystem.ApplyBuff((int)BuffEnum.eye_shot);
        eyeShot.AddListener_OnGame(playerReferences.FusionGameplayPlayerController.PlayerRef, BuffListenerType.TurnEndStart);
        // Queued after the buff and its listener are in place, so the game state is already
        // updated when the animation runs.
        MainGameplayController.Instance.EnqueueSequentialAnimation(EyeShot());
    }
    /// <summary>
    /// Only waits one second, holding the sequential animation queue for that long.
    /// </summary>
    IEnumerator EyeShot(){
        yield return new WaitForSeconds(1f);
    }
}

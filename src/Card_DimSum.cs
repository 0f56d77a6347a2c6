/*
 * Makes a one-target healing card. The player picks an allied character, Invoke adds DIMSUM_HEAL
 * to its health when it has a health system, and the Dimsum coroutine is queued to show the
 * effect. GetValidPositionsPrimitive offers only characters of the player's faction.
 * ValidateAction additionally accepts a character with no faction system, after logging it. The
 * coroutine spawns one unsynced effect prefab over the cell and plays the unit's hurt animation
 * halfway through the effect's duration.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using Realms;
using UnityEngine;
using System.IO;

public class Card_DimSum:ICardAction{
    private static readonly int card_id = 10002;
    private static readonly int card_cost = 1;
    private static readonly string dimSumActionPrefabPath = Path.Combine(Application.streamingAssetsPath,"AssetBundles/prefabs/dimsum");
    /// <summary>
    /// Health restored to the chosen unit per play.
    /// </summary>
    public static readonly int DIMSUM_HEAL = 3;

    FusionGameplayPlayerController playerController;

    public int CardId{
        get{return card_id;}
    }
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_DimSum";
    public void Setup(FusionGameplayPlayerController playerController){this.playerController = playerController;}
    /// <summary>
    /// Keeps character cells whose faction equals the player's; positionsSoFar is not read.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){

        List<GridPosition> validPositions = new();
        var characterPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach(var characterPosition in characterPositions){
            var characterRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(characterPosition);
            if(playerController.Faction == characterRef.FactionSystemReference?.Faction){
                validPositions.Add(characterPosition);
            }
        }
        return validPositions;
    }
    public bool ValidateAction(GridPosition[] targetPositions){
        // Rejects both an empty and an oversized selection, so targetPositions[0] is read only
        // when exactly one target is given; the message text mentions only the upper bound.
        if(targetPositions.Length > SelectionCount || targetPositions.Length == 0){
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }
        if(!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0])){
            Debug.LogError("Not in Map Bounds");
            return false;
        }
        if(PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0])!=Occupant.Character){
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        var characterRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // A factioned unit must be allied; a unit without a faction system passes with a log line.
        if(characterRef.FactionSystemReference != null){
            if(characterRef.FactionSystemReference.Faction != playerController.Faction){
                Debug.LogError("Attempting to dimsum a non-allied");
                return false;
            }
        } else {
            Debug.Log("Unit has no faction (or at least, no faction system), healing indiscriminately");
         }
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        PathfindingController.UnitReferences characterUnit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // The heal is skipped for a unit without a health system, but the animation is still
        // queued.
        if(characterUnit.HealthSystemReference!=null){
            characterUnit.HealthSystemReference.Heal(DIMSUM_HEAL);
        }
        // Building the Dimsum iterator does not run it, so the heal is applied before any visual
        // step.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Dimsum(targetPositions[0],characterUnit));
    }

    private IEnumerator Dimsum(GridPosition position, PathfindingController.UnitReferences unitReferences){
        
        
        // Euler(0,0,0) leaves the prefab unrotated, unlike the 90-degree X tilt used for the
        // coffee effect.
        var effect = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(2f),Quaternion.Euler(0,0,0),dimSumActionPrefabPath);
        float effectLifeTime = effect.GetComponent<DimSum_ActionController>().GetActionDuration();
        // For a 1.5 s effect this waits 0.75 s, plays the hurt animation if the unit has a
        // character controller, then waits 0.75 s more.
        yield return new WaitForSeconds(effectLifeTime/2);
        if(unitReferences.WelbevexCharacterController!=null){
            unitReferences.WelbevexCharacterController.FinalHurtAnimation();
        }
        yield return new WaitForSeconds(effectLifeTime/2);
    }
}

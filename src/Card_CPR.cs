/*
 * Makes a one-target card that can only be aimed at a unit of the playing player's faction.
 * GetValidPositionsPrimitive offers allied character cells, and ValidateAction rechecks the chosen
 * cell. Invoke applies buff 2005 to that unit, hooks it to the character's HealthDeath event, and
 * hands a coroutine to MainGameplayController's sequential animation queue; that coroutine only
 * relays a toast and waits two seconds. Setup must run first, since every faction comparison reads
 * playerController.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Fusion;
using UnityEngine;

public class Card_CPR:ICardAction{
    private static readonly int card_id = 10011;
    private static readonly int card_cost = 2;

    private static readonly string cprActionPrefabPath = Path.Combine(Application.streamingAssetsPath,"AssetBundles/prefabs/cpr");

    FusionGameplayPlayerController playerController;

    public int CardId{
        get{return card_id;}
    }
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_CPR";
    public void Setup(FusionGameplayPlayerController playerController){this.playerController = playerController;}
    /// <summary>
    /// Scans every character cell and keeps those whose faction equals the player's. The
    /// null-conditional keeps a unit without a faction system from throwing here, and
    /// positionsSoFar is not read.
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
        // Rejects an oversized selection before any grid lookup.
        if(targetPositions.Length > SelectionCount){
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
        // A unit with a faction system must share the player's faction; a unit with none is let
        // through after a log line.
        if(characterRef.FactionSystemReference != null){
            if(characterRef.FactionSystemReference.Faction != playerController.Faction){
                Debug.LogError("Attempting to dimsum a non-allied");
                return false;
            }
        } else {
            Debug.Log("Unit has no faction (or at least, no faction system), damaging indiscriminately");
         }
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        PathfindingController.UnitReferences ghostedUnit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // The returned Buff instance is what receives the HealthDeath listener, so it must be
        // applied before the listener is added.
        Buff ghostBuff = ghostedUnit.BuffSystemReference.ApplyBuff(2005);
        ghostBuff.AddListener_OnCharacter(ghostedUnit.CharacterReference,BuffListenerType.HealthDeath);
        
        // Calling CPR only builds the iterator; its body runs when something iterates it, so the
        // buff is already on the unit before any toast appears.
        MainGameplayController.Instance.EnqueueSequentialAnimation(CPR(targetPositions[0],ghostedUnit));
    }
    private IEnumerator CPR(GridPosition position, PathfindingController.UnitReferences unitReferences){
        MainGameplayController.Instance.RPC_InformationToastRelay("CPR ANIMATION PLAYING",2);
        yield return new WaitForSeconds(2);
    }
}

/*
 * Makes a card that heals every allied unit on the board by COFFEE_HEAL, whichever cell was
 * picked. ValidateAction still requires the selected target to be an allied character, but Invoke
 * never reads targetPositions. Instead it reuses GetValidPositionsPrimitive to gather every allied
 * cell, heals each unit there, and queues the Coffee coroutine. Coffee spawns one unsynced effect
 * prefab over each of those positions. The first prefab's duration times a hurt animation on every
 * gathered unit at the midpoint, and the coroutine then waits out the rest.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using Realms;
using UnityEngine;
using System.IO;

public class Card_Coffee:ICardAction{
    private static readonly int card_id = 10001;
    private static readonly int card_cost = 3;
    private static readonly string coffeeActionPrefabPath = Path.Combine(Application.streamingAssetsPath,"AssetBundles/prefabs/coffee");
    /// <summary>
    /// Amount added to each allied unit's health on every play.
    /// </summary>
    public static readonly int COFFEE_HEAL = 3;

    FusionGameplayPlayerController playerController;

    public int CardId{
        get{return card_id;}
    }
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_Coffee";
    public void Setup(FusionGameplayPlayerController playerController){this.playerController = playerController;}
    /// <summary>
    /// Same ally filter as the single-target cards: character cells whose faction equals the
    /// player's, with positionsSoFar unused.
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
        // Rejects a selection above SelectionCount before the grid lookups on targetPositions[0].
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
        if(characterRef.FactionSystemReference != null){
            if(characterRef.FactionSystemReference.Faction != playerController.Faction){
                Debug.LogError("Attempting to case coffee on an enemy unit");
                return false;
            }
        } else {
            Debug.Log("Unit has no faction (or at least, no faction system), damaging indiscriminately");
         }
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        // An empty GridPositionFusion array is enough because the filter ignores positionsSoFar;
        // with three allies on the board this yields three positions.
        List<GridPosition> characterPositions = GetValidPositionsPrimitive(new GridPositionFusion[0]);
        GridPosition[] characterGridPositionArray = characterPositions.ToArray();
        var references = PathfindingController.Instance.GetAllCharacterReferenceOnGridPositionsPrimitive(characterGridPositionArray);
        for (int i = 0; i < references.Length; i++)
            {
                // The faction test repeats the filter, so only the player's units are healed; with
                // three allies and COFFEE_HEAL at 3, each gains 3 health.
                if (references[i].FactionSystemReference?.Faction==playerController.Faction){
                    references[i].HealthSystemReference.Heal(COFFEE_HEAL);
                }
            }
        MainGameplayController.Instance.EnqueueSequentialAnimation(Coffee(characterGridPositionArray,references));
    }


    private IEnumerator Coffee(GridPosition[] positions, PathfindingController.UnitReferences[] unitReferences){
        // The first spawned effect is kept because its Coffee_ActionController supplies the
        // duration that times the whole sequence; the other spawns are not read.
        var accumulatedEffect = MainGameplayController.Instance.SpawnUnsycProxyPrefab(positions[0].GetWorldPosition(2f),Quaternion.Euler(90,0,0),coffeeActionPrefabPath);
        float effectLifeTime = accumulatedEffect.GetComponent<Coffee_ActionController>().GetActionDuration();
        if(positions.Length>1){
        for (int i = 1; i < positions.Length; i++)
            {
                MainGameplayController.Instance.SpawnUnsycProxyPrefab(positions[i].GetWorldPosition(2f),Quaternion.Euler(90,0,0),coffeeActionPrefabPath);
            }
        }
        // For an effect lasting 2 s, the hurt animations fire after 1 s and the coroutine ends 1 s
        // later.
        yield return new WaitForSeconds(effectLifeTime/2);
        for (int i = 0; i < unitReferences.Length; i++)
        {
            unitReferences[i].WelbevexCharacterController.FinalHurtAnimation();
        }
        yield return new WaitForSeconds(effectLifeTime/2);
    }
}

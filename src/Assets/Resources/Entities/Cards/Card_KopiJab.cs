/*
 * Lets a player give a buff to one character unit of their own faction. GetValidPositionsPrimitive
 * lists character cells whose faction matches the owner's. ValidateAction rechecks the single
 * chosen cell for map bounds, a character occupant and a matching faction. Invoke applies buff 5
 * to that unit and queues a one-second animation. Unlike the player-targeting cards, it works on
 * characters through UnitReferences and the general map bounds. Setup must run first, because the
 * faction checks read the stored controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Fusion;

public class Card_KopiJab : ICardAction
{
    /// <summary>
    /// Set by Setup; its Faction decides which characters count as allies.
    /// </summary>
    FusionGameplayPlayerController playerController;

    static readonly int card_id = 10010;
    static readonly int card_cost = 1;

    public int CardId => card_id;
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    /// <summary>
    /// Exactly one target: both the maximum and the mandatory count are 1.
    /// </summary>
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_KopiJab";


    static readonly string kopiJabActionPrefabPath = Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/kopijab");
    public static readonly int KOPI_JAB_DAMAGE_BUFF = 1; 


    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){
        List<GridPosition> validPositions = new List<GridPosition>();
        List<GridPosition> allCharacters = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach(GridPosition position in allCharacters){
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
            // A unit with a null faction reference is left out; only units whose faction equals
            // the owner's are kept.
            if(unitReferences.FactionSystemReference != null && playerController.Faction == unitReferences.FactionSystemReference.Faction){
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

        if(!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0])){
            Debug.LogError("Not in Map Bounds");
            return false;
        }

        // The cell must hold a character, so a cell with a player or with nothing on it is
        // rejected.
        if(PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character){
            Debug.LogError("No Character on that GridPosition");
            return false;
        }

        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // A unit without a faction fails, as does one from another faction, which matches the
        // listing filter.
        if(unitReferences.FactionSystemReference != null){
            if(unitReferences.FactionSystemReference.Faction != playerController.Faction){
                Debug.LogError("Attempting to kopi jab a non-allied");
                return false;
            }
        } else {
            Debug.LogError("Unit has no faction");
            return false;
        }

        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // The returned buff is not kept, so unlike the player-targeting cards no listeners are
        // attached to it.
        unitReferences.BuffSystemReference.ApplyBuff(5);
        MainGameplayController.Instance.EnqueueSequentialAnimation(KopiJab(targetPositions[0], unitReferences));
    }
    /// <summary>
    /// Receives the target cell and its references but only waits one second in the sequential
    /// queue.
    /// </summary>
    IEnumerator KopiJab(GridPosition position, PathfindingController.UnitReferences unitReferences){
        yield return new WaitForSeconds(1f);
    }
}

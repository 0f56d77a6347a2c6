/*
 * Makes a card with no target and no stamina cost. Playing it grants CURRY_RICE_STAMINA_GAIN
 * stamina to the player passed to Setup, then queues a one-second wait as its animation step.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Fusion;
using UnityEngine;

public class Card_CurryRice:ICardAction{
    private static readonly int card_id = 10007;
    private static readonly int card_cost = 0;

    private static readonly string curryRiceActionPrefabPath = Path.Combine(Application.streamingAssetsPath,"AssetBundles/prefabs/curryrice");
    public static readonly int CURRY_RICE_STAMINA_GAIN = 1;

    FusionGameplayPlayerController playerController;

    public int CardId{
        get{return card_id;}
    }
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 0;
    public int MandatorySelectionCount => 0;
    public string ActionName => "PlayCard_CurryRice";
    public void Setup(FusionGameplayPlayerController playerController){this.playerController = playerController;}
    /// <summary>
    /// Returns an empty list since SelectionCount and MandatorySelectionCount are both zero.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar){

        List<GridPosition> validPositions = new();
        
        return validPositions;
    }
    public bool ValidateAction(GridPosition[] targetPositions){
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions){
        // Adds the gain to the current value through SetCurrentStamina, e.g. 4 stamina becomes 5;
        // because the card costs 0, each play is a net gain of 1.
        playerController.SetCurrentStamina(playerController.CurrentStamina + CURRY_RICE_STAMINA_GAIN);
        MainGameplayController.Instance.EnqueueSequentialAnimation(CurryRice());
    }


    private IEnumerator CurryRice(){
        yield return new WaitForSeconds(1);
    }
}

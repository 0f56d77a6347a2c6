/*
 * Lets a player put the ad_break buff on one enemy player and then plays a one-second pause.
 * GetValidPositionsPrimitive lists the positions of every player whose faction differs from the
 * caster's, and ValidateAction checks the single chosen target again. Invoke then applies the buff
 * and queues the pause. Setup must run before any of these, because they read playerController's
 * Faction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.UI;
using TMPro;
using Unity.Services.Lobbies;

public class Card_AdBreak : ICardAction
{
    FusionGameplayPlayerController playerController;
    public int CardId => card_id;
    private static readonly int card_id = (int)CardEnum.ad_break;
    public int StaminaCost => card_cost;
    private static readonly int card_cost = 1;
    public HighlightType MainHighlight => HighlightType.Enemy;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;

    public static readonly int ADBREAK_DURATION = 1;
    public string ActionName => "PlayCard_AdBreak";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    /// <summary>
    /// Walks every player position and keeps it only when the player has a FactionSystem and
    /// belongs to a different faction from this controller. For example, with two allies and one
    /// enemy on the board, only the enemy's position is returned.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> positionList = new List<GridPosition>();
        List<GridPosition> playerPositions = PathfindingController.Instance.FindAllPlayersPrimitive();
        foreach (GridPosition position in playerPositions)
        {
            PathfindingController.PlayerReferences playerReference = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
            if (playerReference.FactionSystem == null)
            {
                continue;
            }
            if (playerController.Faction == playerReference.FactionSystem.Faction)
            {
                continue;
            }
            positionList.Add(position);
        }
        return positionList;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        // Both an empty array and more than SelectionCount (1) entries are rejected, so the checks
        // below can safely read index 0 alone.
        if (targetPositions.Length > SelectionCount || targetPositions.Length == 0)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        //Ensure destination is within player Map Bounds
        if (!PathfindingController.Instance.IsWithinPlayerMap(targetPositions[0]))
        {
            Debug.LogError("Not in Player Map Bounds");
            return false;
        }
        // The target must be a Player occupant, not a Character, because the buff goes onto a
        // player's BuffSystem.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Player)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        // A player with no FactionSystem is rejected here, so the faction comparison below never
        // dereferences null.
        PathfindingController.PlayerReferences playerReference = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]);
        if (playerReference.FactionSystem == null)
        {
            Debug.LogError("Unit has no faction");
            return false;
        }

        if (playerReference.FactionSystem.Faction == playerController.Faction)
        {
            Debug.LogError("Attempting to cast adbreak on a friendly player ");
            return false;
        } 
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Invoke does no checks of its own and relies on ValidateAction having already accepted
        // targetPositions[0].
        PathfindingController.PlayerReferences playerReference = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]);
        Buff adBreak = playerReference.BuffSystem.ApplyBuff((int)BuffEnum.ad_break);
        // The buff is told to listen for TurnEndStart on the target player's PlayerRef, not on the
        // sender's.
        adBreak.AddListener_OnGame(playerReference.FusionGameplayPlayerController.PlayerRef, BuffListenerType.TurnEndStart);

        // AdBlock only waits one second and does not read its position or references, so the
        // animation queue just gets a fixed delay.
        MainGameplayController.Instance.EnqueueSequentialAnimation(AdBlock(targetPositions[0],playerReference));
    }
    private IEnumerator AdBlock(GridPosition position,PathfindingController.PlayerReferences playerReferences)
    {
        yield return new WaitForSeconds(1f);
    }

}

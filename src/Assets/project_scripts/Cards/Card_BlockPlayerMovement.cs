/*
 * Lets the card's owner target one player of a different faction and put buff 3 on that player.
 * GetValidPositionsPrimitive offers every player cell whose faction differs from the owner's.
 * ValidateAction re-checks one chosen cell against the same occupant and faction rules. Invoke
 * then applies the buff and hooks it to turn-end resolution. Setup must run first, because both
 * the position filter and validation read the stored controller's faction.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using static PathfindingController;

public class Card_BlockPlayerMovement : ICardAction
{
	private static readonly int card_id = 1003;
	private static readonly int card_cost = 1;
	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	public string ActionName { get { return "PlayCard_Swapper"; } }
	public int CardId { get { return card_id; } }
	public int StaminaCost { get { return card_cost; } }
	public HighlightType MainHighlight { get { return HighlightType.Enemy; } }
	/// <summary>
	/// How many Selections are Required for this Card
	/// </summary>
	public int SelectionCount { get { return 1; } }
	/// <summary>
	/// How many Selections are Mandatory for validation
	/// </summary>
	public int MandatorySelectionCount { get { return 1; } }
	//--------------------------------------------
	public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
	{
		List<GridPosition> positions = new List<GridPosition>();

		var playerPositions = PathfindingController.Instance.FindAllPlayersPrimitive();
		var enemyPlayers = new List<GridPosition>();

		// Each player cell is looked up for its faction and kept only when that faction differs
		// from the owner's, so the owner's own cell never appears in the result.
		for (int i = 0; i < playerPositions.Count; i++)
		{
			if (!playerController.Faction.Equals(PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(playerPositions[i]).FactionSystem.Faction))
			{
				enemyPlayers.Add(playerPositions[i]);
			}
		}

		return enemyPlayers;
	}

	public bool ValidateAction(GridPosition[] targetPositions)
	{
		if (targetPositions.Length > SelectionCount)
		{
			Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
			return false;
		}

		// Check if character
		Occupant TargetOccupent = PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]);

		// The occupant check comes first so that the player-reference lookup below only runs on a
		// cell that actually holds a player.
		if (TargetOccupent != Occupant.Player)
		{
			Debug.LogError("Did not select a player");
			return false;
		}

		// Ensure target isnt allied player (although this should be impossible given previous logic)
		if (playerController.Faction.Equals(PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]).FactionSystem.Faction))
		{
			Debug.LogError("Selecting Self, should not be valid");
			return false;
		}

		// Above validation catches all cases where we want to play the card, just return true
		return true;
	}

	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{
		var playerReference = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(targetPositions[0]);
		// ApplyBuff returns the buff it created, and the next line attaches a listener to that
		// returned object.
		var buff = playerReference.BuffSystem.ApplyBuff(3);
		// The listener is registered under the target's own PlayerRef, not the sender's, with the
		// TurnEndResolve listener type.
		buff.AddListener_OnGame(playerReference.FusionGameplayPlayerController.PlayerRef, BuffListenerType.TurnEndResolve);
	}
}

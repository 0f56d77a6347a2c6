/*
 * Swaps the grid cells of two characters. The first pick may be any character cell, and the second
 * any character cell except the first. ValidateAction re-checks that both cells are in bounds and
 * hold characters. Invoke fetches both characters by position, swaps them in the pathfinding grid
 * and writes each one's new grid position. It then queues a coroutine that shows a toast, waits
 * two seconds and moves both models to their new world positions.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using static PathfindingController;

public class Card_SWAP : ICardAction
{
	private static readonly int card_id = 10012;
	private static readonly int card_cost = 1;
	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	public string ActionName { get { return "PlayCard_SWAP"; } }
	public int CardId { get { return card_id; } }
	public int StaminaCost { get { return card_cost; } }
	public HighlightType MainHighlight { get { return HighlightType.Ally; } }
	/// <summary>
	/// How many Selections are Required for this Card
	/// </summary>
	public int SelectionCount { get { return 2; } }
	/// <summary>
	/// How many Selections are Mandatory for validation
	/// </summary>
	public int MandatorySelectionCount { get { return 2; } }
	//--------------------------------------------
	public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
	{
		List<GridPosition> positions = new List<GridPosition>();

		switch (positionsSoFar.Length)
		{
			case 0:
				// Anyone can swap at first
				positions = PathfindingController.Instance.FindAllCharactersPrimitive();
				break;
			case 1:
				// After one is selected we cant swap to the same spot
				positions = PathfindingController.Instance.FindAllCharactersPrimitive();
				// Remove drops the entry equal to the already-picked cell, so a character cannot
				// be swapped with itself.
				positions.Remove(new GridPosition(positionsSoFar[0]));
				break;
			// This card has no third pick, so this branch only logs and returns the empty list.
			default:
				Debug.LogError("Shouldnt reach this");
				break;
		}

		return positions;
	}

	public bool ValidateAction(GridPosition[] targetPositions)
	{
		if (targetPositions.Length > SelectionCount)
		{
			Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
			return false;
		}

		// Re calc map bounds of server, return false if out of bounds
		if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
		{
			Debug.LogError("Not in Map Bounds");
			return false;
		}

		if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[1]))
		{
			Debug.LogError("Not in Map Bounds");
			return false;
		}

		// Check if character
		if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
		{
			Debug.LogError("No Character on that GridPosition");
			return false;
		}

		if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[1]) != Occupant.Character)
		{
			Debug.LogError("No Character on that GridPosition");
			return false;
		}

		// Above validation catches all cases where we want to play the card, just return true
		return true;
	}

	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{
		// Need to grab the characters being swapped
		var firstCharacter = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
		// Both characters are looked up by position before the grid swap, since afterwards each
		// cell would hold the other character.
		var secondCharacter = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[1]);

		PathfindingController.Instance.CharacterSwapOnGrid(firstCharacter.CharacterReference.GetGridPosition(), secondCharacter.CharacterReference.GetGridPosition());
	
		// Each character takes the other's target cell: the one picked first ends on
		// targetPositions[1], and the one picked second ends on targetPositions[0].
		firstCharacter.CharacterReference.SetGridPosition(new GridPositionFusion(targetPositions[1]));
		secondCharacter.CharacterReference.SetGridPosition(new GridPositionFusion(targetPositions[0]));

		// The two arrays are paired by index, so unitReferences[0] moves to the world position of
		// targetPositions[1].
		MainGameplayController.Instance.EnqueueSequentialAnimation(SWAP(new UnitReferences[]{firstCharacter, secondCharacter}, new Vector3[]{targetPositions[1].GetWorldPosition(1), targetPositions[0].GetWorldPosition(1)}));
	}

	private IEnumerator SWAP(UnitReferences[] unitReferences, Vector3[] targetPositions)
	{
		MainGameplayController.Instance.RPC_InformationToastRelay("SWAP ANIMATION PLAYING", 2);
		// Invoke has already swapped the grid state; only the visible move waits for this
		// two-second delay.
		yield return new WaitForSeconds(2);

		unitReferences[0].WelbevexCharacterController.MoveCharacter(targetPositions[0]);
		unitReferences[1].WelbevexCharacterController.MoveCharacter(targetPositions[1]);
	}
}

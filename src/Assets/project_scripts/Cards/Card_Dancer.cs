using System.Collections.Generic;
using Fusion;
using UnityEngine;
using static PathfindingController;

/// <summary>
/// Card that spawns character 1 for the sender on a single empty cell.
/// </summary>
public class Card_Dancer : ICardAction
{
	private static readonly int card_id = 1;
	private static readonly int card_cost = 1;
	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	public string ActionName { get { return "PlayCard_Dancer_1"; } }
	public int CardId { get { return card_id; } }
	public int StaminaCost { get { return card_cost; } }
	public HighlightType MainHighlight { get { return HighlightType.Ally; } }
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
		List<GridPosition> positions = null;

		// The first position is where we spawn the character. As such, must be unnoccupied
		positions = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();

		return positions;
	}

	public bool ValidateAction(GridPosition[] targetPositions)
	{
		if (targetPositions.Length > SelectionCount)
		{
			Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
			return false;
		}

		// Together with the check above, this forces exactly one position before index 0 is read.
		if (targetPositions.Length < 1)
		{
			Debug.LogError("No targetPosition provided to spawn unit on");
			return false;
		}

		// Re calc map bounds of server, return false if out of bounds
		if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
		{
			// Bounds are checked first, so occupancy is only queried for cells inside the map.
			Debug.LogError("Not in Map Bounds");
			return false;
		}

		// Re calc if cel is occupied or not, return false if ocupid
		if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
		{
			Debug.LogError("Cell is Occupied");
			return false;
		}

		// Above validation catches all cases where we want to play the card, just return true
		return true;
	}

	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{
		// The spawned unit belongs to sender, the PlayerRef passed in, not the controller given to
		// Setup.
		MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, 1);
	}
}

/*
 * Spawns this card's character on an empty cell and, if a second cell is picked, has its entry
 * action apply buff 1 to a non-allied character near the spawn point. With nothing picked yet,
 * GetValidPositionsPrimitive offers unoccupied cells; after one pick, it offers characters within
 * PAPARAZZI_BUFF_RANGE of that pick whose faction differs from the owner's. ValidateAction accepts
 * one or two positions. Invoke mirrors that split: it faces the spawned character toward the
 * target and passes the target on, or calls the entry action with null.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;
using static PathfindingController;

public class Card_PaparazziBasic : ICardAction
{
	private static readonly int card_id = 13;
	private static readonly int card_cost = 1;

	static int PAPARAZZI_BUFF_RANGE = 1;
	static int PAPARAZZI_BUFF_ID = 1;

	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	public string ActionName { get { return "Card_PaparazziBasic"; } }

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
		List<GridPosition> positions = null;
		var positionsList = positionsSoFar.ToList();

		// With two or more positions already picked, neither branch runs and the method returns
		// null.
		if (positionsList.Count == 0)
		{
			// The first position is where we spawn the character. As such, must be unnoccupied
			positions = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
		}
		else if (positionsList.Count == 1)
		{
			// The range search is centred on the chosen spawn cell, converted from its Fusion
			// form.
			var characterPositions = PathfindingController.Instance.FindAllCharactersPrimitive(new GridPosition(positionsList[0]), PAPARAZZI_BUFF_RANGE);
			// A character with no FactionSystemReference yields null here, which differs from a
			// set owner faction, so it stays selectable.
			positions = characterPositions.Where(gp => 
				PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(gp).FactionSystemReference?.Faction != playerController.Faction
			).ToList();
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

		if (targetPositions.Length < 1)
		{
			Debug.LogError("No targetPosition provided to spawn unit on");
			return false;
		}

		if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
		{
			Debug.LogError("Not in Map Bounds");
			return false;
		}

		if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
		{
			Debug.LogError("Cell is Occupied");
			return false;
		}

		// If there is only 1 position, thats because there is no Target Position present for Enemy Debuff
		// Gamerule will be that we allow them to play the card anyways, but the Debuff wont be applied
		if (targetPositions.Length < 2)
		{
            Debug.Log("No targetposition provided for enemy to debuff, not applying buff");
			return true;
		}

		if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[1]) != Occupant.Character)
		{
			Debug.LogError("No character in specified cell");
			return false;
		}

        var checkCharacter = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[1]);
        // A null faction system compares unequal to the owner's faction, so factionless characters
        // go on to the buff-system check.
        if (checkCharacter.FactionSystemReference?.Faction == playerController.Faction)
        {
            Debug.Log("Targetting an ally");
			return false;
        }

		if (checkCharacter.BuffSystemReference == null)
		{
            Debug.Log("Target has no buff system");
			return false;
		}

		return true;
	}

	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{

		var spawnedCharacter = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, card_id);

        var characterController = spawnedCharacter.GetComponent<WelbevexCharacterController>();

		var singleApplyBuff = characterController.GetEntryAction() as Entry_SingleApplyBuff;

		// The Paparazzi cards share this entry action type and differ only in this buff id, so it
		// is set before either EntryInvoke call below.
		singleApplyBuff.SetBuffId(PAPARAZZI_BUFF_ID);

		if (targetPositions.Length >= 2)
		{
			var gp = characterController.GetGridPosition();
			Vector3 dir = new Vector3(targetPositions[1].x - gp.x, targetPositions[1].y - gp.y);
			// Atan2(dx, dy) gives the angle from the grid's +y axis toward +x, used as the yaw
			// around Y. A target one cell along +x gives 90 degrees; one cell along -y gives 180.
			float angle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
			characterController.RotateCharacter(Quaternion.Euler(0f, angle, 0));
			singleApplyBuff.EntryInvoke(new GridPosition[] { targetPositions[1] });	
		}
		else
		{
			singleApplyBuff.EntryInvoke(null);
		}
	}

	//---------------------------------------------
}

/*
 * A card with no target selection that draws two cards for its owner and then holds the sequential
 * animation queue for one second.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using static PathfindingController;

public class Card_SleightOfHand : ICardAction
{
	private static readonly int card_id = 10005;
	private static readonly int card_cost = 1;
	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	public string ActionName { get { return "PlayCard_SleightOfHand"; } }
	public int CardId { get { return card_id; } }
	public int StaminaCost { get { return card_cost; } }
	public HighlightType MainHighlight { get { return HighlightType.Ally; } }
	/// <summary>
	/// How many Selections are Required for this Card
	/// </summary>
	public int SelectionCount { get { return 0; } }
	/// <summary>
	/// How many Selections are Mandatory for validation
	/// </summary>
	public int MandatorySelectionCount { get { return 0; } }
	//--------------------------------------------
	public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
	{
		// Returns an empty list, not null, since the card has nothing to select.
		return new List<GridPosition>();
	}

	public bool ValidateAction(GridPosition[] targetPositions)
	{
		// no selections required, always valid
		return true;
	}
	
	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{
		// Both draws go through the controller given in Setup, not through the sender argument.
		playerController.DrawCard();
		playerController.DrawCard();

		MainGameplayController.Instance.EnqueueSequentialAnimation(SleightOfHand());
	}

	//---------------------------------------------
	private IEnumerator SleightOfHand()
	{
		// The only step is a one-second wait, which keeps this entry in the sequential animation
		// queue for that long.
		yield return new WaitForSeconds(1);
	}
}

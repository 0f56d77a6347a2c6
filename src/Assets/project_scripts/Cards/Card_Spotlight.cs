using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Fusion;
using UnityEngine;
using static PathfindingController;

/// <summary>
/// Deals ZAP_DAMAGE to one non-allied character anywhere on the map, then queues the spotlight
/// effect.
/// </summary>
public class Card_Spotlight : ICardAction
{
	// Stuff that points to the *From Existance* prefab

	private static readonly int card_id = 10000;
	private static readonly int card_cost = 1;
	/// <summary>
	/// The bundle path is resolved once, when the class is first used.
	/// </summary>
	private static readonly string spotlightActionPrefabPath = Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/spotlight");
	private FusionGameplayPlayerController playerController;
	public void Setup(FusionGameplayPlayerController playerController)
	{
		this.playerController = playerController;
	}

	

	public static readonly int ZAP_DAMAGE = 2;

	public string ActionName { get { return "PlayCard_Spotlight"; } }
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
		// Range is unlimited. A character with no faction system is offered, since Equals(null) is
		// false.
		List<GridPosition> positions = new List<GridPosition>();

		var characterPositions = PathfindingController.Instance.FindAllCharactersPrimitive();

		foreach (var characterPosition in characterPositions)
		{
			var characterRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(characterPosition);
			if (!this.playerController.Faction.Equals(characterRef.FactionSystemReference?.Faction))
			{
				positions.Add(characterPosition);
			}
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

		if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
		{
			Debug.LogError("Not in Map Bounds");
			return false;
		}

		// check if its a character, we don't want to zap a square
		if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
		{
			Debug.LogError("No Character on that GridPosition");
			return false;
		}

		var checkCharacter = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

		// A unit with no faction system is treated as hostile.
		if (checkCharacter.FactionSystemReference != null)
		{
			// If its a friendly anything, dont zap it
			if (checkCharacter.FactionSystemReference.Faction == this.playerController.Faction)
			{
				Debug.LogError("Attempting to Zap an allied unit");
				return false;
			}
		}
		else
		{
			// This is used for ZeeOne, the card calls it a robot so as to not interfere with any faction based cards
			Debug.Log("Unit has no faction (or at least, no faction system), damaging indiscriminately");
		}

		// Above validation catches all cases where we want to play the card, just return true
		return true;
	}

	public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
	{
		// Need to grab the character being damage (this should avoid invalid cases)
		var checkCharacter = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

		// Damage is applied at once. The effect is only queued, so health changes before the
		// visuals play.
		if (checkCharacter.HealthSystemReference != null)
		{
			checkCharacter.HealthSystemReference.Damage(ZAP_DAMAGE);
		}

		// start the animation!
		MainGameplayController.Instance.EnqueueSequentialAnimation(Spotlight(targetPositions[0], checkCharacter));
	}

	//---------------------------------------------
	private IEnumerator Spotlight(GridPosition position, UnitReferences unitReferences)
	{
		GameObject spotlightActionObject = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(5), Quaternion.Euler(90,0,0), spotlightActionPrefabPath);

		var spotlightController = spotlightActionObject.GetComponent<Spotlight_ActionController>();
		float actionDuration = spotlightController.GetActionDuration();

		// The hurt animation fires at the midpoint. With the default 2s duration, that is at 1s,
		// and the coroutine ends at 2s.
		yield return new WaitForSeconds(actionDuration / 2);

		// this needs to be done after the initial half of the animation plays, can set off the effects of spotlight
		if (unitReferences.WelbevexCharacterController != null)
		{
			unitReferences.WelbevexCharacterController.FinalHurtAnimation();
		}
		

		yield return new WaitForSeconds(actionDuration / 2);
	}
}

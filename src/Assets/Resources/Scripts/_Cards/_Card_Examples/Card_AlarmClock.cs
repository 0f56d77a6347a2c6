/*
 * Removes every coffee, chai and milk buff from one character and plays an alarm-clock effect over
 * it. GetValidPositionsPrimitive offers only characters that hold at least one of those drink
 * buffs. ValidateAction checks bounds, that a Character stands there and that it has a buff
 * system. Invoke removes the buffs at once and queues a coroutine that spawns a prefab, plays the
 * target's final hurt animation halfway through and then waits out the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class Card_AlarmClock : ICardAction
{
    FusionGameplayPlayerController playerController;
    /// <summary>
    /// Built once when the class loads, by joining Unity's streaming assets folder with the
    /// relative bundle path.
    /// </summary>
    private static readonly string alarmClockActionPrefabPath = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/alarmclock");
    public int CardId => card_id;
    private static readonly int card_id = (int)CardEnum.alarm_clock;
    public int StaminaCost => card_cost;
    private static readonly int card_cost = 1;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "PlayCard_AlarmClock";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    /// <summary>
    /// A character qualifies when the three lookups together find at least one buff. For example,
    /// one coffee and two milk give 1 + 0 + 2 = 3, which is above 0, so it is listed.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> positionList = new List<GridPosition>();
        List<GridPosition> characterPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach (GridPosition position in characterPositions)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
            int[] findCoffee = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_coffee);
            int[] findChai = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_chai);
            int[] findMilk = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_milk);
            if ((findCoffee.Length + findChai.Length + findMilk.Length) > 0 ) //Has drink
            {
                positionList.Add(position);
            }
        }

        return positionList;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount || targetPositions.Length == 0)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        //Ensure destination is within bounds
        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }
        // The target must be a Character occupant, unlike player-targeting cards that require
        // Occupant.Player.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        // Invoke dereferences BuffSystemReference without checking it, so a missing buff system is
        // rejected here.
        if (PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]).BuffSystemReference == null)
        {
            Debug.LogError("Character doesn't have a buff system");
            return false;
        }
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        
        // All three lookups finish before any removal starts, so removing one buff cannot change
        // the arrays still being looped over.
        int[] findCoffee = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_coffee);
        int[] findChai = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_chai);
        int[] findMilk = unitReferences.BuffSystemReference.FindBuffPrimitive((int)BuffEnum.drink_milk);

        for (int i = 0; i < findCoffee.Length; i++)
        {
            // Each entry returned by FindBuffPrimitive is passed straight to RemoveBuff, so both
            // methods work with the same kind of identifier.
            unitReferences.BuffSystemReference.RemoveBuff(findCoffee[i]);
        }
        for (int i = 0; i < findChai.Length; i++)
        {
            unitReferences.BuffSystemReference.RemoveBuff(findChai[i]);
        }
        for (int i = 0; i < findMilk.Length; i++)
        {
            unitReferences.BuffSystemReference.RemoveBuff(findMilk[i]);
        }

        MainGameplayController.Instance.EnqueueSequentialAnimation(AlarmClock(targetPositions[0],unitReferences));
    }

    IEnumerator AlarmClock(GridPosition position, PathfindingController.UnitReferences unitReferences)
    {
        // The prefab is spawned two units up at the target cell, rotated 90 degrees about X.
        GameObject prefab = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(2), Quaternion.Euler(90, 0, 0), alarmClockActionPrefabPath);

        // The total length comes from the prefab's Coffee_ActionController. For example, 2 seconds
        // gives the hurt animation at 1 second, and the coroutine ends at 2 seconds.
        float durationInSeconds = prefab.GetComponent<Coffee_ActionController>().GetActionDuration();

        yield return new WaitForSeconds(durationInSeconds / 2);

        unitReferences.WelbevexCharacterController.FinalHurtAnimation();

        yield return new WaitForSeconds(durationInSeconds/ 2);
    }
}

/*
 * Entry action that swaps the units on two target cells at once. It looks both up, swaps them in
 * the pathfinding grid, gives each the other's grid position and moves their transforms straight
 * to the new cells, with no animation queued.
 */
using UnityEngine;


public class Entry_Swap : IEntry
{
    WelbevexCharacterController owner;

    public void Setup(WelbevexCharacterController owner)
    {
        this.owner = owner;
    }

    public void EntryInvoke(GridPosition[] targetPositions)
    {
        Debug.Assert(targetPositions.Length == 2);

        GridPosition first = targetPositions[0];
        GridPosition second = targetPositions[1];
        // Both units are fetched before the grid swap, because after it each cell would return the
        // other unit.
        WelbevexCharacterController firstUnit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(first).WelbevexCharacterController;
        WelbevexCharacterController secondUnit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(second).WelbevexCharacterController;

        //Set Pathfinding data
        PathfindingController.Instance.CharacterSwapOnGrid(first, second);
        // Each unit's stored grid position is set to the other cell so it matches the swap just
        // made in the pathfinding grid.
        firstUnit.SetGridPosition(new GridPositionFusion(second));
        secondUnit.SetGridPosition(new GridPositionFusion(first));

        //Warp the units
        firstUnit.transform.position = second.GetWorldPosition(1);
        secondUnit.transform.position = first.GetWorldPosition(1);


        Debug.Log("Swapped: " + first + " and " + second);
    }

    //Animation trigger Notifiers:
    public void EntryHit_AnimationTrigger()
    {

    }

    public void EntryHitFinal_AnimationTrigger()
    {

    }

    public void EntryFinish_AnimationTrigger()
    {

    }
}

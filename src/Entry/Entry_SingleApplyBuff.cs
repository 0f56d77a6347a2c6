/*
 * Entry action that applies one buff to the unit on a single target cell, then queues the owner's
 * entry animation. Setup and SetBuffId must run before EntryInvoke, since the coroutine reads
 * owner and the buff step reads buffId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Entry_SingleApplyBuff : IEntry
{
    WelbevexCharacterController owner;

    int buffId = 0;

    public void Setup(WelbevexCharacterController owner)
    {
        this.owner = owner;
    }

    public void SetBuffId(int id)
    {
        buffId = id;
    }

    public void EntryInvoke(GridPosition[] targetPositions)
    {
        // Null targets skip the buff and only queue the animation; a non-null array is expected to
        // hold exactly one cell.
        if (targetPositions != null)
        {
            Debug.Assert(targetPositions.Length == 1);
            //Apply buff to target
            GridPosition target = targetPositions[0];
            // The unit reference is looked up from the pathfinding grid, so the buff reaches
            // whichever unit currently stands on that cell.
            PathfindingController.UnitReferences targetBuffSystem = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(target);

            // buffId stays 0 unless SetBuffId was called; Unity's Debug.Assert only logs, so
            // ApplyBuff still runs after a failed check.
            Debug.Assert(buffId != 0, "Buff not specified in Entry Action");

            targetBuffSystem.BuffSystemReference.ApplyBuff(buffId);
        }

        // Always queued on MainGameplayController, with no fallback like Entry_Null's.
        MainGameplayController.Instance.EnqueueSequentialAnimation(SingleApplyBuff());
    }

    private IEnumerator SingleApplyBuff()
    {
        //Setup Turn down indicator
        yield return null;

        //Setup hover over Indicator
        yield return null;

        //Run animation coroutine
        //Wait Step
        float time = owner.EntryAnimation();
        yield return new WaitForSeconds(time);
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

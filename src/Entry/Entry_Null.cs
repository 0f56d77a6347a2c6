/*
 * Entry action that changes nothing on the board and only plays the owner's entry animation. Setup
 * must store the owner before EntryInvoke, because the coroutine reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Entry_Null : IEntry
{
    WelbevexCharacterController owner;

    public void Setup(WelbevexCharacterController owner)
    {
        this.owner = owner;
    }

    public void EntryInvoke(GridPosition[] targetPositions)
    {
        // When no MainGameplayController instance exists, the coroutine is run directly by
        // TestingMainController instead of being queued.
        if (MainGameplayController.Instance != null)
        {
            MainGameplayController.Instance.EnqueueSequentialAnimation(EntryNull());
        }
        else
        {
            TestingMainController.Instance.RunCoroutine(EntryNull());
        }
    }

    private IEnumerator EntryNull()
    {
        //Setup Turn down indicator
        yield return null;

        //Setup hover over Indicator
        yield return null;

        //Run animation coroutine
        //Wait Step
        float time = owner.EntryAnimation();
        // The coroutine ends only after waiting the number of seconds that owner.EntryAnimation
        // returns.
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

/*
 * Contract for entry actions, which run when a character enters play, plus a lookup from entry id
 * to implementation type.
 */
using System;
using UnityEngine;

public interface IEntry
{
    void Setup(WelbevexCharacterController owner);
    void EntryInvoke(GridPosition[] targetPositions);
    void EntryHit_AnimationTrigger();
    void EntryHitFinal_AnimationTrigger();
    void EntryFinish_AnimationTrigger();

    /// <summary>
    /// Ids 0, 1 and 2 map to Entry_Null, Entry_SingleApplyBuff and Entry_Swap; any other id logs an
    /// error and returns null, so callers must handle a null type.
    /// </summary>
    static public Type GetEntryType(int entryId)
    {
        switch (entryId)
        {
            //Default Action
            case 0:
                return typeof(Entry_Null);
            case 1:
                return typeof(Entry_SingleApplyBuff);
            case 2:
                return typeof(Entry_Swap);
            default:
                
                break;
        }

        Debug.LogError("Unrecognized Entry ID, returning null");
        return null;
    }
}

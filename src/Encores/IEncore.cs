/*
 * Contract for encore behaviours bound to a character: Setup, invocation on target cells and three
 * animation callbacks. GetEncoreType returns null for every id and logs an error for any id other
 * than 0.
 */
using System;
using UnityEngine;

public interface IEncore
{
    void Setup(WelbevexCharacterController owner);
    void EncoreInvoke(GridPosition[] targetPositions);
    void EncoreHit_AnimationTrigger();
    void EncoreHitFinal_AnimationTrigger();
    void EncoreFinish_AnimationTrigger();

    static public Type GetEncoreType(int encoreId)
    {
        switch (encoreId)
        {
            //Default Action
            case 0:
                return null;
        }

        Debug.LogError("Unrecognized Encore ID, returning null");
        return null;
    }
}

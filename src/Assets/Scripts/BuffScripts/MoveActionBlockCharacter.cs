/*
 * Holds one true/false flag, fixed at construction, and reports kind MoveActionBlockCharacter.
 * Buff.InstantiateBuff creates it for effect type 9.
 */
using Fusion;
using UnityEngine;

public class MoveActionBlockCharacter : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.MoveActionBlockCharacter; } }

    public bool IsMoveActionBlockedCharacter { get; private set; }

    public MoveActionBlockCharacter(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isMoveActionBlockedCharacter) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsMoveActionBlockedCharacter = isMoveActionBlockedCharacter;
    }

}

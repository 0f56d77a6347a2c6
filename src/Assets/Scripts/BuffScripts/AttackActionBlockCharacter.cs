/*
 * Holds one true/false flag, fixed at construction, and reports kind AttackActionBlockCharacter.
 * Buff.InstantiateBuff creates it for effect type 10.
 */
using Fusion;
using UnityEngine;

public class AttackActionBlockCharacter : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.AttackActionBlockCharacter; } }

    public bool IsAttackActionBlockedCharacter { get; private set; }

    public AttackActionBlockCharacter(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isAttackActionBlockedCharacter) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsAttackActionBlockedCharacter = isAttackActionBlockedCharacter;
    }

}

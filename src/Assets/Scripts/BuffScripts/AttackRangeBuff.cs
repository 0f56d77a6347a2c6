/*
 * Holds a whole-number modifier, fixed at construction, and reports kind AttackRange.
 * Buff.InstantiateBuff creates it for effect type 1.
 */
using Fusion;
using UnityEngine;

public class AttackRangeBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.AttackRange; } }

    public int AttackRangeModifier { get; private set; }

    public AttackRangeBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, int attackRangeModifier) : base(buffedUnit, buffIndex, buffApplier)
    {
        this.AttackRangeModifier = attackRangeModifier;
    }

}

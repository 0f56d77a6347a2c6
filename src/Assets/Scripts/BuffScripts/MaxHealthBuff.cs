/*
 * Holds a whole-number modifier, fixed at construction, and reports kind MaxHealth.
 * Buff.InstantiateBuff has no case that creates it.
 */
using Fusion;
using UnityEngine;

public class MaxHealthBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.MaxHealth; } }

    public int MaxHealthModifier { get; private set; }

    public MaxHealthBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, int maxHealthModifier) : base(buffedUnit, buffIndex, buffApplier)
    {
        this.MaxHealthModifier = maxHealthModifier;
    }

}

/*
 * Holds a whole-number modifier, fixed at construction, and reports kind AttackDamage.
 * Buff.InstantiateBuff creates it for effect type 0.
 */
using Fusion;
using UnityEngine;

public class AttackDamageBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.AttackDamage; } }

    public int AttackDamageModifier { get; private set; }

    public AttackDamageBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, int attackDamageModifier) : base(buffedUnit, buffIndex, buffApplier)
    {
        this.AttackDamageModifier = attackDamageModifier;
    }

}

/*
 * Holds a whole-number stamina modifier, fixed at construction, and reports kind
 * ReplenishStaminaModifier. Buff.InstantiateBuff creates it for effect type 12.
 */
using Fusion;
using UnityEngine;

public class ReplenishStaminaModifierBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.ReplenishStaminaModifier; } }

    public int staminaModifier { get; private set; }

    public ReplenishStaminaModifierBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, int staminaModifier) : base(buffedUnit, buffIndex, buffApplier)
    {
        this.staminaModifier = staminaModifier;
    }

}

/*
 * Holds one true/false flag, fixed at construction, and reports kind Untargetable.
 * Buff.InstantiateBuff creates it for effect type 5.
 */
using Fusion;
using UnityEngine;

public class UntargetableBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.Untargetable; } }

    public bool IsUntargetable { get; private set; }

    public UntargetableBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isUntargetable) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsUntargetable = isUntargetable;
    }

}

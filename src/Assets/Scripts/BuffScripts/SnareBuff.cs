/*
 * Holds one true/false flag, fixed at construction, and reports kind Snare. Buff.InstantiateBuff
 * has no case that creates it.
 */
using Fusion;
using UnityEngine;

public class SnareBuff : Buff
{
    public override BuffTypes BuffType { get { return BuffTypes.Snare; } }

    public bool IsSnared { get; private set; }

    public SnareBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isSnared) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsSnared = isSnared;
    }

}

using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, their attack Action cards are countered
public class AttackCounterBuff : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SecretBuff;

    /// <summary>
    /// Only the constructor sets this, so it stays fixed for the buff's lifetime.
    /// </summary>
    public bool IsAttackCountered { get; private set; }

    public AttackCounterBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isAttackCountered) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsAttackCountered = isAttackCountered;
    }
}

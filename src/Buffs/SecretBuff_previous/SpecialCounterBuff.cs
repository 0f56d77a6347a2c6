using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, their special Action cards are countered
public class SpecialCounterBuff : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SecretBuff;

    /// <summary>
    /// Only the constructor sets this, so it stays fixed for the buff's lifetime.
    /// </summary>
    public bool IsSpecialCountered { get; private set; }

    public SpecialCounterBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isSpecialCountered) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsSpecialCountered = isSpecialCountered;
    }
}

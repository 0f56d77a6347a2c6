using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, their movement Action cards are countered
public class MovementCounterBuff : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SecretBuff;

    /// <summary>
    /// Only the constructor sets this, so it stays fixed for the buff's lifetime.
    /// </summary>
    public bool IsMovementCountered { get; private set; }

    public MovementCounterBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isMovementCountered) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsMovementCountered = isMovementCountered;
    }
}

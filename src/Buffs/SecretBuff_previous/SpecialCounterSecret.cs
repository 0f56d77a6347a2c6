/*
 * A Secret that, on a special-action trigger, applies buff 9003 through affectedUnitBuffSystem and
 * spends one charge, and also spends one charge each time a turn of listenedPlayerId ends.
 */
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;

public class SpecialCounterSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public SpecialCounterSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }

    protected override void OnSpecialSecretTrigger(object o, SpecialEventArgs specialEventArgs)
    {
        affectedUnitBuffSystem.ApplyBuff(9003);
        ReduceCharge(1);
    }

    protected override void OnTurnEndStartTrigger(object o, TurnChangeEventArgs turnChangeEventArgs)
    {
        if (turnChangeEventArgs.PreviousPlayer == listenedPlayerId)
        {
            ReduceCharge(1);
        }
    }
}

/*
 * A Secret that, when an attack triggers it, applies buff 9002 through affectedUnitBuffSystem and
 * spends one charge. It also spends one charge each time a turn of listenedPlayerId ends.
 */
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;
public class AttackCounterSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public AttackCounterSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }

    protected override void OnAttackSecretTrigger(object o, AttackEventArgs attackEventArgs)
    {
        affectedUnitBuffSystem.ApplyBuff(9002);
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

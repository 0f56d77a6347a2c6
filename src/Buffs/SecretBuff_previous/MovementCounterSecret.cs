/*
 * Defines the Secret base and a movement variant. On a movement trigger the variant applies buff
 * 9001 through affectedUnitBuffSystem and spends a charge, and it spends another charge when a
 * turn of listenedPlayerId ends.
 */
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


/// <summary>
/// Abstract base for the secret buffs; it only fixes BuffType to Secret and passes its constructor
/// arguments to Buff.
/// </summary>
public abstract class Secret : Buff
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public Secret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }
}

public class MovementCounterSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public MovementCounterSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }

    protected override void OnMovementSecretTrigger(object o, MovementEventArgs movementEventArgs)
    {
        affectedUnitBuffSystem.ApplyBuff(9001);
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

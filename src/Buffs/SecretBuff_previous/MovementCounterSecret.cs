using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


public abstract class Secret : Buff
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public Secret(IBuffSystem buffedUnit, int buffIndex, BuffApplier baff) : base(buffedUnit, buffIndex, baff)
    {
    }
}

public class MovementCounterSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public MovementCounterSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier baff) : base(buffedUnit, buffIndex, baff)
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

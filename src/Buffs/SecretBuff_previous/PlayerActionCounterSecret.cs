/*
 * On a player-action trigger, applies buff 9004 through affectedUnitBuffSystem, spends one charge
 * and queues a coroutine that logs through Debug.LogError and waits one second. A charge is also
 * spent whenever a turn of listenedPlayerId ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;

public class PlayerActionCounterSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public PlayerActionCounterSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }

    protected override void OnPlayerActionSecretTrigger(object o, PlayerActionEventArgs playerActionEventArgs)
    {
        affectedUnitBuffSystem.ApplyBuff(9004);
        ReduceCharge(1);

        // The buff and charge calls run at once; only the logging and the one-second wait are
        // deferred to the animation queue.
        MainGameplayController.Instance.EnqueueSequentialAnimation(PlayerActionSecretTrigger());
    }

    protected override void OnTurnEndStartTrigger(object o, TurnChangeEventArgs turnChangeEventArgs)
    {
        if(turnChangeEventArgs.PreviousPlayer == listenedPlayerId)
        {
            ReduceCharge(1);
        }
        
    }

    private IEnumerator PlayerActionSecretTrigger()
    {
        Debug.LogError("Secret Trigger ANimation");
        yield return new WaitForSeconds(1f);
    }
}

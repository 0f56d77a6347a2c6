using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, their player Action cards are countered
public class PlayerActionCounterBuff : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SecretBuff;

    public bool IsPlayerActionCountered { get; private set; }

    public PlayerActionCounterBuff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isPlayerActionCountered) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsPlayerActionCountered = isPlayerActionCountered;
    }

    /// <summary>
    /// The animation is only queued and plays in order with other sequential animations, while the
    /// charge is spent immediately.
    /// </summary>
    protected override void OnPlayerActionCounterTrigger(object o, PlayerActionEventArgs playerActionEventArgs)
    {
        //Enqueue coroutine in Main Gameplay Controller
        MainGameplayController.Instance.EnqueueSequentialAnimation(PlayerActionSecretCounter());
        ReduceCharge(1);
    }

    /// <summary>
    /// Coroutine this action is meant to take
    /// </summary>
    private IEnumerator PlayerActionSecretCounter()
    {
        // Logs, then holds the sequential animation queue for one second.
        Debug.LogError("Secret Counter Animation");
        yield return new WaitForSeconds(1f);
    }
}

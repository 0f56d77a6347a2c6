using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, they will be unable to play Attack Action cards
public class AttackActionBlockPlayer : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.AttackActionBlockPlayer;

    /// <summary>
    /// Assigned once by the constructor, and this class never changes it afterwards.
    /// </summary>
    public bool IsAttackActionBlockedPlayer { get; private set; }

    public AttackActionBlockPlayer(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isAttackActionBlockedPlayer) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsAttackActionBlockedPlayer = isAttackActionBlockedPlayer;
    }
}

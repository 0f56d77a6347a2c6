using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, they will be unable to play Player Action cards
public class PlayerActionBlockPlayer : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.PlayerActionBlockPlayer;

    /// <summary>
    /// Assigned once by the constructor, and this class never changes it afterwards.
    /// </summary>
    public bool IsPlayerActionBlockedPlayer { get; private set; }

    public PlayerActionBlockPlayer(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isPlayerActionBlockedPlayer) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsPlayerActionBlockedPlayer = isPlayerActionBlockedPlayer;
    }
}

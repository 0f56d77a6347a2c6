using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, they will be unable to play Special Action cards
public class SpecialActionBlockPlayer : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SpecialActionBlockPlayer;

    /// <summary>
    /// Assigned once by the constructor, and this class never changes it afterwards.
    /// </summary>
    public bool IsSpecialActionBlockedPlayer { get; private set; }

    public SpecialActionBlockPlayer(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isSpecialActionBlockedPlayer) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsSpecialActionBlockedPlayer = isSpecialActionBlockedPlayer;
    }
}

using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, they will be unable to play Move Action cards
public class MoveActionBlockPlayer : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.MoveActionBlockPlayer;

    /// <summary>
    /// Assigned once by the constructor, and this class never changes it afterwards.
    /// </summary>
    public bool IsMoveActionBlockedPlayer { get; private set; }

    public MoveActionBlockPlayer(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isMoveActionBlockedPlayer) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsMoveActionBlockedPlayer = isMoveActionBlockedPlayer;
    }
}

using System;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;


//If they are bothered by this, they will be unable to play Special Action cards
public class SpecialActionBlockCharacter : Buff
{
    //Specifies the buff type for this buff
    public override BuffTypes BuffType => BuffTypes.SpecialActionBlockCharacter;

    /// <summary>
    /// Assigned once by the constructor, and this class never changes it afterwards.
    /// </summary>
    public bool IsSpecialActionBlockedCharacter { get; private set; }

    public SpecialActionBlockCharacter(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier, bool isSpecialActionBlockedCharacter) : base(buffedUnit, buffIndex, buffApplier)
    {
        IsSpecialActionBlockedCharacter = isSpecialActionBlockedCharacter;
    }
}

/*
 * Contract for attack action controllers: three animation callbacks, four attack events (secret
 * trigger, countered, invoked, end) and a factory that maps attack ids to controller types.
 */
using System;
using UnityEngine;

public interface IAttackAction : IWelbevexAction, IAction
{
    //Events to be executed by a listening body, is action cannot be operated itself
    public void AttackHit_AnimationTrigger();
    public void AttackHitFinal_AnimationTrigger();
    public void AttackFinish_AnimationTrigger();

    public event EventHandler<AttackEventArgs> OnAttackActionSecretTrigger;
    public event EventHandler<AttackEventArgs> OnAttackActionCountered;
    public event EventHandler<AttackEventArgs> OnAttackActionInvoked;
    public event EventHandler<AttackEventArgs> OnAttackActionEnd;

    /// <summary>
    /// Id 1 gives Basic_AttackActionController and id 2 gives Throw_AttackActionController; any
    /// other id, 0 included, returns null without logging.
    /// </summary>
    public static Type GetAttackType(int id)
    {
        switch (id)
        {
            case 1:
                return typeof(Basic_AttackActionController);
            case 2:
                return typeof(Throw_AttackActionController);
            default:
                return null;
        }
    }
}

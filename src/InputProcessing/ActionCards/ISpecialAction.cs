/*
 * Contract for special action controllers: three animation callbacks, four special events that
 * carry SpecialEventArgs, and a lookup from id to controller type.
 */
using System;
using UnityEngine;

public interface ISpecialAction : IWelbevexAction, IAction
{
    //Events to be executed by a listening body, is action cannot be operated itself
    public void SpecialHit_AnimationTrigger();
    public void SpecialHitFinal_AnimationTrigger();
    public void SpecialFinish_AnimationTrigger();

    public event EventHandler<SpecialEventArgs> OnSpecialActionSecretTrigger;
    public event EventHandler<SpecialEventArgs> OnSpecialActionCountered;
    public event EventHandler<SpecialEventArgs> OnSpecialActionInvoked;
    public event EventHandler<SpecialEventArgs> OnSpecialActionEnd;


    //Takes characterId as input, returns specialType
    public static Type GetSpecialType(int id)
    {

        // Ids 1 to 3 all map to DancerSpin_SpecialAttackController and ids 4 and 5 to
        // MagicianSwap_SpecialActionController. The default case breaks out to the final return,
        // so 0, negative ids and ids above 5 yield null without logging.
        switch (id)
        {
            case 1:
                return typeof(DancerSpin_SpecialAttackController);
            case 2:
                return typeof(DancerSpin_SpecialAttackController);
            case 3:
                return typeof(DancerSpin_SpecialAttackController);
            case 4:
                return typeof(MagicianSwap_SpecialActionController);
            case 5:
                return typeof(MagicianSwap_SpecialActionController);
            default:

                break;
        }



        return null;
    }
}

/*
 * On a death event, spends one charge and queues a coroutine on MainGameplayController that spawns
 * a new character with the dead one's grid position, owner and character id, then runs the new
 * character's entry action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.SocialPlatforms;
public class CPRSecret : Secret
{
    public override BuffTypes BuffType => BuffTypes.Secret;

    public CPRSecret(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier) : base(buffedUnit, buffIndex, buffApplier)
    {
    }

    protected override void OnHealthDeath(object obj, DeathEventArgs eventArgs)
    {
        ReduceCharge(1);

        // Position, owner and id are read here at death and passed into the coroutine, so later
        // changes to the dead character do not alter the spawn.
        MainGameplayController.Instance.EnqueueSequentialAnimation(CPRSpawnUnit(eventArgs.CharacterReference.GetGridPosition(), eventArgs.Owner, eventArgs.CharacterReference.CharacterId));
    }

    private IEnumerator CPRSpawnUnit(GridPosition pos, PlayerRef owner, int id)
    {
        yield return null;
        //spawn an identical unit at given coordinates linked to it
        NetworkObject nob = MainGameplayController.Instance.SpawnCharacter(pos, owner, id);
        // Null targets mean entry actions that only act on given targets, such as
        // Entry_SingleApplyBuff, just queue their animation.
        nob.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
    }
}

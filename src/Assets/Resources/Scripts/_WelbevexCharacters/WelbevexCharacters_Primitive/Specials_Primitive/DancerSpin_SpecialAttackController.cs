using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fusion;

/// <summary>
/// Special that damages every enemy next to the dancer. It takes no target cells. Its
/// animation-event handlers act on the targets captured by the running Spin coroutine.
/// </summary>
public class DancerSpin_SpecialAttackController : MonoBehaviour, ISpecialAction
{
    string IAction.ActionName => "Special_DancerSpin";
    public int StaminaCost => 1;
    private WelbevexCharacterController character;
    private List<WelbevexCharacterController> currentTargets = new List<WelbevexCharacterController>();
    public HighlightType MainHighlight => HighlightType.Special;

    //The spin needs no target: it hits every enemy around the dancer
    public int SelectionCount => 0;
    public int MandatorySelectionCount => 0;

    public void Setup(WelbevexCharacterController character)
    {
        this.character = character;
    }

    //Actions
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionSecretTrigger;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionCountered;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionInvoked;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionEnd;

    List<GridPosition> IAction.GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        return new List<GridPosition>();
    }

    /// <summary>
    /// With SelectionCount at 0, only an empty array passes. Any supplied position makes validation
    /// fail.
    /// </summary>
    bool IAction.ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }
        return true;
    }

    void IWelbevexAction.Invoke(GridPosition[] targetPositions)
    {
        SpecialEventArgs specialEventArgs = new SpecialEventArgs();

        // The secret event is raised before SpecialCountered is read, so a listener on it can
        // cancel the spin. When countered, neither the invoked nor the end event fires.
        OnSpecialActionSecretTrigger?.Invoke(this, specialEventArgs);
        if (character.SpecialCountered)
        {
            OnSpecialActionCountered?.Invoke(this, specialEventArgs);
            return;
        }

        OnSpecialActionInvoked?.Invoke(this, specialEventArgs);

        //Every enemy character on the eight cells around the dancer
        int dancerFaction = character.Faction;
        List<WelbevexCharacterController> targets = new List<WelbevexCharacterController>();
        // A cell counts only when a character stands there and its faction differs from the
        // dancer's, so allies are skipped. With no enemies the list is empty and the spin still
        // plays.
        foreach (GridPosition position in PathfindingController.Instance.FindAllGridPositionAdjacentPrimitive(character.GetGridPosition()))
        {
            if (PathfindingController.Instance.GetOccupantOnGridPrimitive(position) != Occupant.Character)
            {
                continue;
            }
            PathfindingController.UnitReferences onGrid = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
            if (onGrid.FactionSystemReference.Faction == dancerFaction)
            {
                continue;
            }
            targets.Add(onGrid.WelbevexCharacterController);
        }

        // Damage is applied here in Invoke, independent of when the queued animation runs. The
        // animation only plays hurt reactions.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Spin(targets));

        foreach (WelbevexCharacterController target in targets)
        {
            target.Damage(character.AttackDamage);
        }

        OnSpecialActionEnd?.Invoke(this, specialEventArgs);
    }

    IEnumerator Spin(List<WelbevexCharacterController> targets)
    {
        Debug.Log($"Starting Spin Special, {targets.Count} enemies around the dancer");
        currentTargets = targets; //<-- keeps track of the targets mid spin, used in animation events
        float animationTotal = character.SpecialAnimation();
        yield return new WaitForSeconds(animationTotal);
        // A new list is assigned instead of clearing the old one, because currentTargets is the
        // same list Invoke iterates to apply damage.
        currentTargets = new List<WelbevexCharacterController>();
    }

    public void SpecialHit_AnimationTrigger()
    {
        foreach (WelbevexCharacterController target in currentTargets)
        {
            target.HurtAnimation();
        }
    }

    public void SpecialHitFinal_AnimationTrigger()
    {
        foreach (WelbevexCharacterController target in currentTargets)
        {
            target.FinalHurtAnimation();
        }
    }

    public void SpecialFinish_AnimationTrigger()
    {
    }
}

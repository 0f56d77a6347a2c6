/*
 * Carries out one character's melee attack. Setup stores the attacker. GetValidPositionsPrimitive
 * lists the enemy cells reachable by pathing within attack range, and ValidateAction rechecks one
 * chosen cell against the same reach, faction and untargetable rules. Invoke raises the
 * secret-trigger event and stops with the countered event if the attacker is countered. Otherwise
 * it raises the invoked event, queues the Attack coroutine, applies damage at once and raises the
 * end event. While the queued animation plays, currentTarget holds the target so the animation
 * triggers can play its hurt animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fusion;

public class Basic_AttackActionController : MonoBehaviour, IAttackAction
{
    string IAction.ActionName => "Attack_Basic";
    /// <summary>
    /// Each attack costs one stamina, and valid cells are highlighted as enemies.
    /// </summary>
    public int StaminaCost => 1;
    /// <summary>
    /// Stays null until Setup runs, and every action method reads it, so Setup must come first.
    /// </summary>
    private WelbevexCharacterController character;
    private WelbevexCharacterController currentTarget;
    public HighlightType MainHighlight => HighlightType.Enemy;

    /// <summary>
    /// Exactly one target is chosen and required.
    /// </summary>
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;

    public void Setup(WelbevexCharacterController character)
    {
        this.character = character;
    }

    //Actions
    public event System.EventHandler<AttackEventArgs> OnAttackActionSecretTrigger;
    public event System.EventHandler<AttackEventArgs> OnAttackActionCountered;
    public event System.EventHandler<AttackEventArgs> OnAttackActionInvoked;
    public event System.EventHandler<AttackEventArgs> OnAttackActionEnd;

    //Melee reach: characters reached by walking through free cells within the attack range
    List<GridPosition> IAction.GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        int attackerFaction = character.Faction;
        GridPosition startGridPosition = character.GetGridPosition();

        List<GridPosition> positionList = new List<GridPosition>();
        // Pathing search from the attacker's cell, limited to its attack range. A cell holding the
        // attacker's own faction, including the attacker's own cell if returned, is dropped by the
        // faction check.
        List<GridPosition> targetPositions = PathfindingController.Instance.FindAllCharactersWithPathingPrimitive(startGridPosition, character.AttackRange);
        foreach (GridPosition position in targetPositions)
        {
            PathfindingController.UnitReferences onGrid = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
            if (onGrid.FactionSystemReference.Faction == attackerFaction)
            {
                continue;
            }
            if (onGrid.StatusEffectReference.Untargetable)
            {
                continue;
            }
            positionList.Add(position);
        }

        return positionList;
    }

    bool IAction.ValidateAction(GridPosition[] targetPositions)
    {
        // Only one target is allowed: an empty array or two or more cells fail. Only
        // targetPositions[0] is checked after this point.
        if (targetPositions.Length > SelectionCount || targetPositions.Length == 0)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is length 0 or more than max targets ({SelectionCount}");
            return false;
        }

        GridPosition startGridPosition = character.GetGridPosition();

        // Reach is recomputed here rather than trusted from the list offered earlier.
        if (!PathfindingController.Instance.FindAllCharactersWithPathingPrimitive(startGridPosition, character.AttackRange).Contains(targetPositions[0]))
        {
            Debug.LogError("No character within melee reach on targetted position");
            return false;
        }

        //Check if the Welbevex is an enemy
        PathfindingController.UnitReferences characterOnGridRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        if (characterOnGridRef.FactionSystemReference.Faction == character.Faction)
        {
            Debug.LogError("Attempting to attack a friendly unit");
            return false;
        }

        //Check if the targetted character is untargetable
        if (characterOnGridRef.StatusEffectReference != null)
        {
            if (characterOnGridRef.StatusEffectReference.Untargetable)
            {
                Debug.LogError("Attempting to attack an untargetable unit");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Assumes targetPositions[0] has passed ValidateAction; the lookup below expects a character
    /// there.
    /// </summary>
    void IWelbevexAction.Invoke(GridPosition[] targetPositions)
    {
        WelbevexCharacterController targetWelbevex = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]).WelbevexCharacterController;

        //Trigger Events
        ICharacter attacker = character;
        AttackEventArgs attackEventArgs = new AttackEventArgs(attacker, targetWelbevex, attacker.AttackDamage);

        OnAttackActionSecretTrigger?.Invoke(this, attackEventArgs);
        // A countered attack raises only the secret-trigger and countered events, with no
        // animation, damage or end event.
        if (character.AttackCountered)
        {
            OnAttackActionCountered?.Invoke(this, attackEventArgs);
            return;
        }

        OnAttackActionInvoked?.Invoke(this, attackEventArgs);

        // The animation is only queued, while the damage on the next line applies at once, so
        // health changes before the animation plays. The damage is the same AttackDamage value
        // carried in the event args.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Attack(targetPositions, targetWelbevex));

        targetWelbevex.Damage(attacker.AttackDamage);

        OnAttackActionEnd?.Invoke(this, attackEventArgs);
    }

    IEnumerator Attack(GridPosition[] targetPositions, WelbevexCharacterController targetWelbevex)
    {
        Debug.Log($"Starting Attack Action on {targetPositions[0]}");
        GridPosition startGridPosition = character.GetGridPosition();
        Vector3 directionVector3 = new Vector3(targetPositions[0].x - startGridPosition.x, targetPositions[0].y - startGridPosition.y);

        // Atan2(dx, dy) measures from +y toward +x. A target one cell right (1,0) gives 90°, one
        // cell up (0,1) gives 0°, and the character turns by that angle about the vertical axis.
        float angle = Mathf.Atan2(directionVector3.x, directionVector3.y) * Mathf.Rad2Deg;
        character.RotateCharacter(Quaternion.Euler(0, angle, 0));

        currentTarget = targetWelbevex; //<-- keeps track of the target mid attack, used in animation events
        // Waits for the length AttackAnimation returns, then clears the target so later triggers
        // do nothing.
        float animationTotal = character.AttackAnimation();
        yield return new WaitForSeconds(animationTotal);
        currentTarget = null;
    }

    /// <summary>
    /// Plays the target's hurt animation only during an attack; outside one, currentTarget is null
    /// and the trigger does nothing.
    /// </summary>
    public void AttackHit_AnimationTrigger()
    {
        if (currentTarget != null)
        {
            currentTarget.HurtAnimation();
        }
    }

    /// <summary>
    /// Same guard for the final hit's hurt animation.
    /// </summary>
    public void AttackHitFinal_AnimationTrigger()
    {
        if (currentTarget != null)
        {
            currentTarget.FinalHurtAnimation();
        }
    }

    public void AttackFinish_AnimationTrigger()
    {
    }
}

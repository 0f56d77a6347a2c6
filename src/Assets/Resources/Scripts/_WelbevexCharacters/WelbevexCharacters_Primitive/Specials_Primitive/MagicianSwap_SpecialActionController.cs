using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fusion;

/// <summary>
/// Special that exchanges the magician's cell with that of any other character, ally or enemy.
/// </summary>
public class MagicianSwap_SpecialActionController : MonoBehaviour, ISpecialAction
{
    string IAction.ActionName => "Special_MagicianSwap";
    public int StaminaCost => 1;
    private WelbevexCharacterController character;
    public HighlightType MainHighlight => HighlightType.Special;

    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;

    public void Setup(WelbevexCharacterController character)
    {
        this.character = character;
    }

    //Actions
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionSecretTrigger;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionCountered;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionInvoked;
    public event System.EventHandler<SpecialEventArgs> OnSpecialActionEnd;

    //Any other character on the grid can be swapped with
    List<GridPosition> IAction.GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> positions = PathfindingController.Instance.FindAllCharactersPrimitive();
        positions.Remove(character.GetGridPosition());
        return positions;
    }

    /// <summary>
    /// The length check comes first so targetPositions[0] can be read, and the bounds check runs
    /// before the occupancy query.
    /// </summary>
    bool IAction.ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount || targetPositions.Length == 0)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is length 0 or more than max targets ({SelectionCount}");
            return false;
        }

        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }

        if (character.GetGridPosition() == targetPositions[0])
        {
            Debug.LogError("Cant swap with itself");
            return false;
        }

        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No character on targetted position");
            return false;
        }

        return true;
    }

    void IWelbevexAction.Invoke(GridPosition[] targetPositions)
    {
        SpecialEventArgs specialEventArgs = new SpecialEventArgs();

        OnSpecialActionSecretTrigger?.Invoke(this, specialEventArgs);
        if (character.SpecialCountered)
        {
            OnSpecialActionCountered?.Invoke(this, specialEventArgs);
            return;
        }

        OnSpecialActionInvoked?.Invoke(this, specialEventArgs);

        GridPosition first = character.GetGridPosition();
        GridPosition second = targetPositions[0];
        // The unit must be read before CharacterSwapOnGrid, because afterwards the grid reports
        // the magician at second.
        WelbevexCharacterController secondUnit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(second).WelbevexCharacterController;

        //Set Pathfinding data
        PathfindingController.Instance.CharacterSwapOnGrid(first, second);
        character.SetGridPosition(new GridPositionFusion(second));
        secondUnit.SetGridPosition(new GridPositionFusion(first));

        MainGameplayController.Instance.EnqueueSequentialAnimation(Swap(secondUnit, second.GetWorldPosition(1), first.GetWorldPosition(1)));

        OnSpecialActionEnd?.Invoke(this, specialEventArgs);

        Debug.Log("Swapped: " + first + " and " + second);
    }

    /// <summary>
    /// Both units teleport at the midpoint of the special animation. A 1.2 s animation moves them
    /// at 0.6 s, and the coroutine ends at 1.2 s.
    /// </summary>
    IEnumerator Swap(WelbevexCharacterController secondUnit, Vector3 magicianDestination, Vector3 secondDestination)
    {
        float animationTotal = character.SpecialAnimation();
        yield return new WaitForSeconds(animationTotal / 2);

        //Warp the units
        character.MoveCharacter(magicianDestination);
        secondUnit.MoveCharacter(secondDestination);

        yield return new WaitForSeconds(animationTotal / 2);
    }

    /// <summary>
    /// A swap has no hit reactions, so these animation-event hooks are empty.
    /// </summary>
    public void SpecialHit_AnimationTrigger()
    {
    }

    public void SpecialHitFinal_AnimationTrigger()
    {
    }

    public void SpecialFinish_AnimationTrigger()
    {
    }
}

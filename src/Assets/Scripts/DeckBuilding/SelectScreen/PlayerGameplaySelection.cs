/*
 * Holds the local player's choice while it is being built. SelectCard and SelectCharacter each
 * wipe every earlier choice before storing theirs. SelectCharacterAction clears only the targets.
 * SelectNextPosition appends a target only if the current action lists it as valid, given the
 * targets already picked. GetCurrentAction prefers a selected card over a character's action.
 * DeselectLast unwinds the choices in reverse order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The local player's selection: a card (which is its action) or a character (then maybe one of its actions),
/// then the target positions in order.
/// </summary>
public class PlayerGameplaySelection
{
    private ICardAction selectedCard;
    /// <summary>
    /// -1 means no card; GetCurrentSelectedCard also gives -1 whenever selectedCard is null,
    /// whatever this field holds.
    /// </summary>
    private int selectedCardHandIndex = -1;
    private WelbevexCharacterController selectedCharacter;
    private IAction selectedCharacterAction;
    /// <summary>
    /// Kept in the order chosen, so DeselectLast can drop the newest target first.
    /// </summary>
    private readonly List<GridPosition> selectedPositions = new List<GridPosition>();

    public void SelectCard(ICardAction card, int handIndex)
    {
        TotalDeselect();
        selectedCard = card;
        selectedCardHandIndex = handIndex;
    }

    public void SelectCharacter(WelbevexCharacterController character)
    {
        TotalDeselect();
        selectedCharacter = character;
    }

    /// <summary>
    /// Keeps the selected character (and any card); picking another action drops the targets chosen
    /// for the previous one.
    /// </summary>
    public void SelectCharacterAction(IAction action)
    {
        selectedCharacterAction = action;
        selectedPositions.Clear();
    }

    public void SelectNextPosition(GridPosition gridPosition)
    {
        // Precondition: an action must be chosen (see HasActionSelection), since action is
        // dereferenced below.
        IAction action = GetCurrentAction();
        // A repeated position is refused, and the valid set is recomputed from the targets so far,
        // so which cells are allowed can depend on the earlier picks.
        if (SelectedPositionsContains(gridPosition) || !action.GetValidPositionsPrimitive(GetCurrentSelectedGridPositions()).Contains(gridPosition))
        {
            Debug.Log($"Position {gridPosition} is not a valid next selection for {action.ActionName}");
            return;
        }
        selectedPositions.Add(gridPosition);
    }

    public bool SelectedPositionsContains(GridPosition gridPosition)
    {
        return selectedPositions.Contains(gridPosition);
    }

    public bool HasSelection()
    {
        return selectedCard != null || selectedCharacter != null;
    }

    public bool HasActionSelection()
    {
        return GetCurrentAction() != null;
    }

    public bool SufficientPositionsSelected()
    {
        IAction action = GetCurrentAction();
        // Uses >= so extra targets still count; with SelectionCount 2, two picks give true and one
        // gives false.
        return action != null && selectedPositions.Count >= action.SelectionCount;
    }

    public IAction GetCurrentAction()
    {
        // A held card wins even if SelectCharacterAction was also called.
        if (selectedCard != null)
        {
            return selectedCard;
        }
        return selectedCharacterAction;
    }

    public WelbevexCharacterController GetCurrentSelectedCharacter()
    {
        return selectedCharacter;
    }

    public GridPositionFusion[] GetCurrentSelectedGridPositions()
    {
        // Builds a new array on each call, in the networked struct form.
        return selectedPositions.Select(position => new GridPositionFusion(position)).ToArray();
    }

    public int GetCurrentSelectedCard()
    {
        return selectedCard != null ? selectedCardHandIndex : -1;
    }

    /// <summary>
    /// Steps back one: the last position, else the character's action, else the character or card.
    /// </summary>
    public void DeselectLast()
    {
        // Example: a character, its action and two positions take four calls to clear; the first
        // two drop the positions, the third the action, the fourth calls TotalDeselect.
        if (selectedPositions.Count > 0)
        {
            selectedPositions.RemoveAt(selectedPositions.Count - 1);
        }
        else if (selectedCharacterAction != null)
        {
            selectedCharacterAction = null;
        }
        else
        {
            TotalDeselect();
        }
    }

    public void TotalDeselect()
    {
        selectedCard = null;
        selectedCardHandIndex = -1;
        selectedCharacter = null;
        selectedCharacterAction = null;
        selectedPositions.Clear();
    }
}

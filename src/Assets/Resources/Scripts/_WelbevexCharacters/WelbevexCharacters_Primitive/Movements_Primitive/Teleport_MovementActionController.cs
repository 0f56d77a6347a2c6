/*
 * Moves a character instantly to a free cell within MovementRange. GetValidPositionsPrimitive
 * takes its candidates from the pathfinding teleport search, and ValidateAction checks range,
 * bounds and occupancy. Invoke raises the movement events, updates the grid and the character's
 * stored position, and moves the transform at once without queuing any animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Fusion;

public class Teleport_MovementActionController : MonoBehaviour, IMovementAction
{
    public string ActionName => "Movement_Teleport";
    public int StaminaCost => 1;
    private WelbevexCharacterController character;
    public HighlightType MainHighlight => HighlightType.Ally;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;

    public void Setup(WelbevexCharacterController character)
    {
        this.character = character;
    }

    //Actions
    public event System.EventHandler<MovementEventArgs> OnMovementActionSecretTrigger;
    public event System.EventHandler<MovementEventArgs> OnMovementActionCountered;
    public event System.EventHandler<MovementEventArgs> OnMovementActionInvoked;
    public event System.EventHandler<MovementEventArgs> OnMovementActionEnd;

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        GridPosition startGridPosition = character.GetGridPosition();

        // The candidates come from FindTeleportPrimitive rather than a walking path search, so
        // blocked routes do not matter.
        return PathfindingController.Instance.FindTeleportPrimitive(startGridPosition, character.MovementRange);
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount || targetPositions.Length == 0)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is length 0 or more than max targets ({SelectionCount}");
            return false;
        }

        GridPosition startGridPosition = character.GetGridPosition();
        //Can't target the same position
        if (startGridPosition == targetPositions[0])
        {
            Debug.LogError("Cant target same position");
            return false;
        }
        //Ensure destination is within bounds (prevent Welbevex from ending outside of map)
        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }
        //Ensure Welbevex is moving within the correct move range
        else if (!PathfindingController.Instance.IsWithinRange(startGridPosition, targetPositions[0], character.MovementRange))
        {
            Debug.LogError("Not in range");
            return false;
        }
        //Ensure the grid position is free
        else if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
        {
            Debug.LogError("Not walkable");
            return false;
        }

        return true;
    }

    public void Invoke(GridPosition[] targetPositions)
    {
        GridPosition startGridPosition = character.GetGridPosition();
        // Manhattan distance between start and destination. For example, going from (0,0) to (2,3)
        // gives 2 + 3 = 5.
        int distance = Mathf.Abs(startGridPosition.x - targetPositions[0].x) + Mathf.Abs(startGridPosition.y - targetPositions[0].y);
        MovementEventArgs movementEventArgs_ = new MovementEventArgs(character, startGridPosition, targetPositions[0], distance);

        OnMovementActionSecretTrigger?.Invoke(this, movementEventArgs_);

        // MovementCountered is checked after the SecretTrigger handlers. When it is true, only the
        // Countered event fires and the character stays where it is.
        if (character.MovementCountered)
        {
            OnMovementActionCountered?.Invoke(this, movementEventArgs_);
            return;
        }

        OnMovementActionInvoked?.Invoke(this, movementEventArgs_);

        // The grid move reads the old position from the character, so it must run before
        // SetGridPosition overwrites it.
        PathfindingController.Instance.CharacterMoveOnGrid(character.GetGridPosition(), targetPositions[0]);
        character.SetGridPosition(new GridPositionFusion(targetPositions[0]));

        // Sets the world position directly, one unit above the cell, so the jump happens in the
        // same frame.
        transform.position = targetPositions[0].GetWorldPosition(1f);

        OnMovementActionEnd?.Invoke(this, movementEventArgs_);

        Debug.Log($"Movement: {character.GetGridPosition()}");
    }
}

/*
 * Walks a character along a path to a free cell within MovementRange. ValidateAction checks
 * bounds, range and occupancy, then asks the pathfinder for a route and rejects routes that are
 * too long. Invoke raises the movement events, queues the Move coroutine along a freshly found
 * path, and updates the grid and the character's position at once. Move then moves the model cell
 * by cell each frame, turning to face each step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fusion;

public class Walk_MovementActionController : MonoBehaviour, IMovementAction
{
    string IAction.ActionName => "Movement_Walk";
    public int StaminaCost => 1;

    /// <summary>
    /// Distance in world units at which a step counts as reached and the model snaps onto the cell.
    /// </summary>
    [SerializeField] private float stoppingDistance = 0.1f;
    /// <summary>
    /// World units moved per second while walking.
    /// </summary>
    [SerializeField] private float moveSpeed = 4.0f;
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

    List<GridPosition> IAction.GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        GridPosition startGridPosition = character.GetGridPosition();

        return PathfindingController.Instance.FindPathPrimitive(startGridPosition, character.MovementRange);
    }

    bool IAction.ValidateAction(GridPosition[] targetPositions)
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
        //Ensure that pathfinding is not doing anything out of bounds
        else
        {
            // The path cost comes back through pathGridDistance, and a null path means the
            // destination cannot be reached.
            List<GridPosition> path = PathfindingController.Instance.FindPath(character.GetGridPosition(), targetPositions[0],out int pathGridDistance);
            if (path == null)
            {
                Debug.LogError("No path found");
                return false;
            }

            int pathfindingDistanceMultiplier = 10;

            // The limit is one step beyond MovementRange, scaled by 10. For example, a
            // MovementRange of 3 allows a cost up to 40, so a route costing 45 is rejected.
            if (pathGridDistance > (character.MovementRange + 1) * pathfindingDistanceMultiplier)
            {
                //Cant travel further than Welbevex's movement range
                Debug.LogError("Pathfinding length shenanigans");
                return false;
            }
        }
        return true;
    }

    void IWelbevexAction.Invoke(GridPosition[] targetPositions)
    {
        GridPosition startGridPosition = character.GetGridPosition();
        // This distance is the straight Manhattan distance, not the length of the path actually
        // walked.
        int distance = Mathf.Abs(startGridPosition.x - targetPositions[0].x) + Mathf.Abs(startGridPosition.y - targetPositions[0].y);
        MovementEventArgs movementEventArgs_ = new MovementEventArgs(character, startGridPosition, targetPositions[0], distance);

        OnMovementActionSecretTrigger?.Invoke(this, movementEventArgs_);

        if (character.MovementCountered)
        {
            OnMovementActionCountered?.Invoke(this, movementEventArgs_);
            return;
        }

        OnMovementActionInvoked?.Invoke(this, movementEventArgs_);

        // The path is found again here from the current position, because the one from
        // ValidateAction is not kept.
        List<GridPosition> pathGridPositionList = PathfindingController.Instance.FindPath(character.GetGridPosition(), targetPositions[0], out _);

        // The walk is only queued, while the grid and stored position below change immediately,
        // before the model visibly moves.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Move(pathGridPositionList.ToArray()));

        // Must run before SetGridPosition, because it reads the character's old cell.
        PathfindingController.Instance.CharacterMoveOnGrid(character.GetGridPosition(), targetPositions[0]);
        character.SetGridPosition(new GridPositionFusion(targetPositions[0]));

        OnMovementActionEnd?.Invoke(this, movementEventArgs_);

        Debug.Log($"Movement: {character.GetGridPosition()}");
    }

    // Follow path between points in the list
    IEnumerator Move(GridPosition[] targetPositions)
    {
        Debug.Log($"Starting Move Action, there are {targetPositions.Length} move actions in this move call");
        character.WalkingAnimation(true);
        for (int i = 0; i < targetPositions.Length; i++)
        {
            // Each step starts from the model's actual position, so the direction is corrected if
            // the last snap shifted it.
            Vector3 previousPosition = transform.position;
            Vector3 newPosition = targetPositions[i].GetWorldPosition(1f);
            Vector3 directionVector3 = (newPosition - previousPosition);
            // Atan2(x, z) gives the facing about the vertical axis. A step toward +z gives 0
            // degrees, and one toward +x gives 90 degrees.
            float angle = Mathf.Atan2(directionVector3.x, directionVector3.z) * Mathf.Rad2Deg;
            character.RotateCharacter(Quaternion.Euler(0, angle, 0));
            Vector3 direction = directionVector3.normalized;
            while (Vector3.Distance(transform.position, newPosition) > stoppingDistance)
            {
                // The stride is capped at the remaining distance so the model never overshoots.
                // For example, a speed of 4 and a 0.02 second frame gives 0.08 units that frame.
                character.MoveCharacter(transform.position + direction * Mathf.Min(moveSpeed * Time.deltaTime, Vector3.Distance(transform.position, newPosition)));
                yield return null; // Wait for the next frame
            }
            // Snaps exactly onto the cell once it is within stoppingDistance, so small errors do
            // not add up over the path.
            character.MoveCharacter(newPosition);
        }
        character.WalkingAnimation(false);
    }
}

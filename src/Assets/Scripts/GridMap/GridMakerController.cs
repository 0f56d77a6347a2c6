using System;
using System.Linq;
using System.Collections.Generic;
using Unity.Services.Authentication;
using Fusion;
using UnityEngine;

/// <summary>
/// Singleton map editor. Clicking the board adds walls and clicking a wall removes it.
/// </summary>
public class GridMakerController : GridController
{
    // Singleton
    public static GridMakerController Instance { get; private set; }

    private void Awake()
    {
        // If unique, set as singleton; if not, destroy extra
        if (Instance != null)
        {
            Debug.Log("More that one UnitActionSystem");
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Create and generate map model from UI. Update grid if needed.
    /// </summary>
    public void SetMapModel(MapModel newMapModel, UpdateMethod updateMethod)
    {

        GridUpdateMethod newGridUpdateMethod;
        // When the size changes, obstacles outside the new width and height are dropped. Shrinking
        // to 4x4 keeps (3,3) and drops (5,1). Only upper bounds are compared.
        if (updateMethod == UpdateMethod.GENERATE)
        {
            Debug.Log("Updating here");
            List<GridPosition> existingObstacles = new();

            foreach (GridPosition obstacle in GetObstacles())
            {
                Debug.Log(obstacle.ToString() + ":: " + newMapModel.width.ToString());
                if (obstacle.x < newMapModel.width && obstacle.y < newMapModel.height)
                {
                    existingObstacles.Add(obstacle);
                }
            }
            newMapModel.setObstacles(existingObstacles);
            Debug.Log(newMapModel.objectPositions.Count());
        }

        // Event args are built from the same model that is about to be applied.
        newGridUpdateMethod = new(newMapModel, updateMethod);
        // Order matters: the map is set first, then cells, then walls on those cells. Listeners
        // are notified last so they see the finished grid.
        SetMap(newMapModel);
        GenerateFullGrid();
        GenerateAllWalls();
        InvokeNewGridEvent(newGridUpdateMethod);
    }

    /// <summary>
    /// Handle instantiation of cells and walls when Board is clicked.
    /// </summary>
    public override void GridCell_OnClick(object sender, PositionAndTransform e)
    {
        // A wall is built only when AddObstacle returns true, so a repeated click adds nothing.
        if (AddObstacle(e.gridPosition)) GenerateSingleWall(e.gridPosition);
    }

    /// <summary>
    /// Handle destruction of cell when wall it holds is destroyed.
    /// </summary>
    public override void WallCell_OnClick(object sender, PositionAndTransform e)
    {
        // The wall object is destroyed only when the obstacle was actually removed.
        if (RemoveObstacle(e.gridPosition)) DestroySingleWall(e.transform);
    }
}

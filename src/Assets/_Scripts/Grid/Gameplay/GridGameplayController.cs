/*
 * Networked grid controller that builds the play grid, highlights cells for selection and forwards
 * cell clicks to the local player controller. On spawn, a client joining late rebuilds its local
 * grid and player cells from networked state. Only the state-authority instance generates the full
 * grid and sets up pathfinding, either at once or, when waitForMongo is set, once
 * FixedUpdateNetwork sees the map list from MongoMapApi. Highlighted cells are tracked in
 * currentlySelectedCells so that HideAllHighlightedCells resets exactly those, and positions
 * outside the width and height are resolved against the reserved player cells.
 */
using System.Collections.Generic;
using Fusion;
using System;
using System.Linq;
using UnityEngine;

public class GridGameplayController : GridController
{
    private List<GridCell> currentlySelectedCells;
    /// <summary>
    /// Lookups below use an index into this array to read playerReservedArray, so the two must keep
    /// the same order.
    /// </summary>
    public GridPosition[] GetReservedPlayerPositions { get { return PlayerCells.Select(gpf => new GridPosition(gpf)).ToArray(); } }

    public GridPosition[] ReservedWallPositions { get { return GetMap().objectPositions.ToArray(); } }
    
    public static GridGameplayController Instance { get; private set; }
    [SerializeField] private bool waitForMongo = false;
    private List<Map> listMaps;
    
    public override void Spawned()
    {
        base.Spawned();
        if (gridInstantiated && !localGridInstantiated)
        {
            Debug.Log("Local Grid Generation (Late Join)");
            GenerateGrid(this.gridWidth, this.gridHeight);
        }

        if (gridInstantiated && !localPlayerCellInstantiated)
        {
            Debug.Log("Local Player Cell Generation (Late Join)");
            GeneratePlayerCells(PlayerCells.ToArray());
        }

        // The late-join generation above runs before this duplicate check, and a duplicate is
        // destroyed before currentlySelectedCells is created.
        if (Instance!=null)
        {
            Debug.Log("More that one GridGameplayController");
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        currentlySelectedCells = new List<GridCell>();

        if (!this.HasStateAuthority)
        {
            return;
        }
        
        
        if (!waitForMongo)
        {
            GenerateFullGrid();
            PathfindingController.Instance.Setup(GetMap());
        }
    }

    
    public override void FixedUpdateNetwork()
    {
        base.FixedUpdateNetwork();
        
        if (this.HasStateAuthority)
        {
            // listMaps stays null until a load succeeds, so this runs on every tick while maps are
            // available and no load has worked yet.
            if (waitForMongo && MongoMapApi.Instance.GetMaps()!=null && listMaps==null)
                // only perform this once when map list came from response (again after a failed attempt)
                GenerateFullGridFromLobby();
        }
        
    }

    private void GenerateFullGridFromLobby()
    {
        // Ideally we should connect the LocalLobbyRepository from the load page => call mongo client by Id
        // instead of listing all maps and find the wanted map by the ID
        try
        {
            string payloadId = LocalLobbyRepository.shared.GetMapId();
            listMaps = MongoMapApi.Instance.GetMaps();
            // If no map matches the lobby's id, map[0] throws, the catch resets listMaps to null,
            // and the next tick tries again.
            List<Map> map = listMaps.Where((map) => map.Id.ToString() == payloadId).ToList();
            
            SetMap(MapModel.FromGridMap(map[0])); //Update map with the incoming map model
            GenerateFullGrid(); 
            PathfindingController.Instance.Setup(GetMap());
        }
        catch (Exception e)
        {

            Debug.LogException(e);
            listMaps = null;
        }
    }

    public void ShowValidCells(GridPosition[] positions, HighlightType highlight)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            ShowSingleCell(positions[i], highlight);
        }
    }

    public void HideAllHighlightedCells()
    {
        for (int i = 0; i < currentlySelectedCells.Count; i++)
        {
            currentlySelectedCells[i].HideGridVisual();
        }
        currentlySelectedCells = new List<GridCell>();
    }

    private void ShowSingleCell(GridPosition gridPosition, HighlightType highlightType)
    {
        GridCell actualGridCell = null;
        if (IsOutOfBounds(gridPosition))
        {
            // A position off the main grid counts only if it equals a reserved player position;
            // otherwise actualGridCell stays null and the error below is logged.
            for (int i = 0; i < GetReservedPlayerPositions.Length; i++)
            {
                if (GetReservedPlayerPositions[i] == gridPosition)
                {
                    actualGridCell = this.playerReservedArray[i];
                    break;
                }
            }
        }
        else
        {
            actualGridCell = this.gridCellArray[gridPosition.x, gridPosition.y];
        }


        if (actualGridCell == null)
        {
            Debug.LogError($"Specified gridPosition not present on the generated grid (including player cells): ({gridPosition.x},{gridPosition.y})");
            return;
        }
        else if (currentlySelectedCells.Contains(actualGridCell))
        {
            Debug.LogError($"Cell already selected, same cell should not be able to be highlighted/selected twice: ({gridPosition.x},{gridPosition.y})");
            return;
        }

        currentlySelectedCells.Add(actualGridCell);
        actualGridCell.ShowGridVisual(highlightType);
    }

    public override void WallCell_OnClick(object sender, PositionAndTransform e)
    {
        return;
    }

    public override void GridCell_OnClick(object sender, PositionAndTransform e)
    {
        if (FusionGameplayPlayerController.Instance==null)
        {
            return;
        }

        FusionGameplayPlayerController.Instance.GridCell_OnClick(sender, e);
    }

    private bool IsOutOfBounds(GridPosition gp)
    {
        // Valid indices run from 0 to width-1, so with gridWidth 8, x = 8 is out of bounds.
        if (gp.x<0 || gp.x>=gridWidth)
        {
            return true;
        }

        if (gp.y<0 || gp.y>=gridHeight)
        {
            return true;
        }

        return false;
    }

    public GridCell GetPlayerGridCell(GridPosition gp)
    {
        GridPosition[] playerReservedCells = GetReservedPlayerPositions;

        // Cells inside the main grid return null here; only off-grid positions that match a
        // reserved player position yield a cell.
        if (IsOutOfBounds(gp))
        {
            for (int i = 0; i < playerReservedCells.Length; i++)
            {
                if (playerReservedCells[i]==gp)
                {
                    return this.playerReservedArray[i];
                }
            }
        }

        return null;
    }
}

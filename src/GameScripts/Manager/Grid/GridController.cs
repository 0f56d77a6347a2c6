/*
 * Builds and tears down a networked grid of clickable floor cells, player-reserved cells and wall
 * cells from a MapModel, leaving click handling to subclasses. Only the state authority runs
 * GenerateFullGrid. It clears local cells, writes width, height and up to four player cell
 * positions to networked properties, then broadcasts RPCs so every peer instantiates the same
 * cells locally. gridInstantiated is networked and set by the authority, while the two local flags
 * record what this peer has built itself. Map accessors and setters pass straight through to the
 * held MapModel, and walls come from its deduplicated obstacle list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public abstract class GridController : NetworkBehaviour
{
    [SerializeField] private MapModel map;
    private Transform wallParent;
    private Transform floorParent;
    /// <summary>
    /// Per-peer flags, set once this peer has built its floor or player cells, unlike the networked
    /// gridInstantiated, which only the authority sets.
    /// </summary>
    protected bool localGridInstantiated = false;
    protected bool localPlayerCellInstantiated = false;

    [SerializeField] private GridCell wall;
    [SerializeField] private GridCell floorCube;
    [SerializeField] private GridCell floorCubePlayer;

    [Networked]
    protected NetworkBool gridInstantiated { get; set; }

    [Networked]
    protected int gridWidth {get; set;}

    [Networked]
    protected int gridHeight { get; set; }
    /// <summary>
    /// Indexed [x, z] with dimensions width by height, holding the floor cells this peer created.
    /// </summary>
    protected GridCell[,] gridCellArray;
    /// <summary>
    /// One cell per PlayerCells slot, so four after GeneratePlayerCells; DestroyGrid relies on
    /// indices 0 to 3 existing.
    /// </summary>
    protected GridCell[] playerReservedArray;

    /// <summary>
    /// Fixed at four slots and filled from the map's player positions in GenerateFullGrid.
    /// </summary>
    [Networked][Capacity(4)]
    protected NetworkArray<GridPositionFusion> PlayerCells { get; }

    // ------Functions-----
    public event EventHandler<GridUpdateMethod> OnNewGridSet;

    public void GenerateFullGrid()
    {
        // Other peers return here; they build their cells only through the RPCs below.
        if (!HasStateAuthority) return;
        // Parents are created lazily and only on the authority; DestroyAllWalls enumerates
        // wallParent, so it must exist before that call.
        if (wallParent == null) wallParent = new GameObject("wallParent").transform;
        if (floorParent == null) floorParent = new GameObject("floorParent").transform;
        DestroyAllWalls();
        // Clearing here lets the authority's own RPC_GenerateGrid call skip DestroyGrid, while
        // other peers clear inside the RPC.
        DestroyGrid();

        gridWidth = GetWidth();
        gridHeight = GetHeight();
        // Width and height travel as RPC arguments, so receivers do not read them from the
        // networked properties.
        RPC_GenerateGrid(gridWidth, gridHeight);
        
        var playerPositions = GetMap().playerPositions;
        Debug.Assert(playerPositions.Count <= 4, "Unable to create more than 4 player reserved cells, will only use the first 4");
        // PlayerCells.Length is its capacity of four, so with six positions only the first four
        // are copied, and with two positions slots 2 and 3 keep whatever they held before.
        for (int i = 0; i < PlayerCells.Length && i < playerPositions.Count; i++)
        {
            PlayerCells.Set(i, new(playerPositions[i]));
        }
        
        // All four slots are sent, so every peer builds four player cells.
        RPC_GeneratePlayerCells(PlayerCells.ToArray());
        // Set last, after both RPCs have been sent.
        gridInstantiated = true;
    }

    // Generation
    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    protected void RPC_GenerateGrid(int width, int height)
    {
        // The authority already cleared its grid in GenerateFullGrid, so only other peers clear
        // here.
        if (!HasStateAuthority) DestroyGrid();
        GenerateGrid(width, height);
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    protected void RPC_GeneratePlayerCells(GridPositionFusion[] playerCells)
    {
        GeneratePlayerCells(playerCells);
    }

    protected void GenerateGrid(int w, int h)
    {
        GridCell[,] result = new GridCell[w, h];
        for (int x = 0; x < w; x++)
        {
            for (int z = 0; z < h; z++)
            {
                // Cell (x, z) lands at (x * cellSize, 0, z * cellSize), so array indices map
                // directly to world positions.
                GridCell floorCell = Instantiate(floorCube, 
                    new Vector3(x * GridMakerConstants.cellSize, 0, z * GridMakerConstants.cellSize),
                    Quaternion.identity, // has to be this
                    floorParent);
                result[x, z] = floorCell;
                // Clicks on every floor cell reach the subclass handler.
                floorCell.OnClick += GridCell_OnClick;
                floorCell.InitializeGridCell(x, z);
            }
        }
        gridCellArray = result;
        localGridInstantiated = true;
        
        // Frames the camera to the new width and height; the main camera must carry a
        // CameraController.
        Camera.main.GetComponent<CameraController>().PlaceCamera(w, h, 3, 0f, -1f);
    }

    protected void GeneratePlayerCells(GridPositionFusion[] positions)
    {
        playerReservedArray = new GridCell[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            GridCell playerCell = Instantiate(floorCubePlayer, 
                new Vector3(positions[i].X * GridMakerConstants.cellSize, 0, positions[i].Y * GridMakerConstants.cellSize),
                Quaternion.identity, // has to be this
                floorParent);
            playerReservedArray[i] = playerCell;
            playerCell.OnClick += GridCell_OnClick;
            playerCell.InitializeGridCell(positions[i].X, positions[i].Y);
        }
        localPlayerCellInstantiated = true;
    }
    
    public void SetMap(MapModel map) => this.map = map;
    public MapModel GetMap() => map;
    /// <summary>
    /// True only when width and height are both zero and the map has no obstacles.
    /// </summary>
    public bool IsEmpty() => GetWidth() == 0 && GetHeight() == 0 && GetObstacles().Count == 0;
    public string GetId() => map.id;
    public int GetWidth()
    {
        return map.width;
    }
    public int GetHeight()
    {
        return map.height;
    }
    /// <summary>
    /// Duplicates are dropped using GridPosition's equality, so GenerateAllWalls never places two
    /// walls on one spot.
    /// </summary>
    public List<GridPosition> GetObstacles() => map.objectPositions.Distinct().ToList();

    public Map GetTemplateMap(string id = null)
    {
        return map.ToGridMap(id);
    }

    public void SetMapName(string mapName) => map.setMapName(mapName);
    public void SetObstacles(List<GridPosition> obstacles) => map.setObstacles(obstacles);
    public void SetMapId(string id) => map.setMapId(id);
    public bool AddObstacle(GridPosition gridPosition) => map.addObject(gridPosition);
    public bool RemoveObstacle(GridPosition gridPosition) => map.removeObject(gridPosition);

    protected void InvokeNewGridEvent(GridUpdateMethod gridUpdateMethod)
    {
        OnNewGridSet?.Invoke(this, gridUpdateMethod);
    }

    // Destruction
    protected void DestroyGrid()
    {
        // A peer that never built a grid logs and returns here, leaving player cells untouched as
        // well.
        if (gridCellArray == null)
        {
            Debug.Log("No grid to destroy");
            return;
        }
        if (gridCellArray.Length == 0)
        {
            Debug.LogError("Attempted to destroy grid, but no existing grid to destroy");
        }
        // The outer loop covers dimension 0 (width) and the inner one dimension 1 (height),
        // reaching every floor cell.
        for (int z = 0; z < gridCellArray.GetLength(0); z++)
        {
            for (int x = 0; x < gridCellArray.GetLength(1); x++)
            {
                Destroy(gridCellArray[z, x].gameObject);
            }
        }
        if (playerReservedArray == null)
        {
            Debug.Log("No player reserved cells to destroy");
            return;
        }
        // Only the lengths of these two-element arrays are used, so hor * 2 + ver runs 0, 1, 2, 3
        // across the four player cells.
        int[] widths = new int[] { -1, gridWidth + 1};
        int[] heights = new int[] { -1, gridHeight + 1};
        for (int hor = 0; hor < widths.Length; hor++)
        {
            for (int ver = 0; ver < heights.Length; ver++)
            {
                Destroy(playerReservedArray[hor * widths.Length + ver].gameObject);
            }
        }

    }


    // Walls
    protected void GenerateSingleWall(GridPosition position)
    {
        // Walls sit raised at height 1.5 under wallParent, which is how DestroyAllWalls finds
        // them.
        GridCell wallTemp = Instantiate(wall, 
            new Vector3(position.x * GridMakerConstants.cellSize, 1.5f, position.y * GridMakerConstants.cellSize), 
            Quaternion.identity, // has to be this
            wallParent);
        wallTemp.InitializeGridCell(position.x, position.y);
        wallTemp.OnClick += WallCell_OnClick;
    }

    protected void DestroySingleWall(Transform transform)
    {
        Destroy(transform.gameObject);
    }

    protected void GenerateAllWalls()
    {
        var obstacles = GetObstacles();
        foreach (GridPosition pos in obstacles)
        {
            GenerateSingleWall(pos);
        }
    }

    protected void DestroyAllWalls()
    {
        // Unity defers Destroy to the end of the frame, so destroying children while enumerating
        // wallParent does not disturb the loop.
        foreach (Transform t in wallParent)
        {
            DestroySingleWall(t);
        }
    }

    // Event Listener function, when clicked, add position to server with RPCs
    public abstract void GridCell_OnClick(object sender, PositionAndTransform e);
    public abstract void WallCell_OnClick(object sender, PositionAndTransform e);
}

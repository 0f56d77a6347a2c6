/*
 * Tracks what occupies each cell of a rectangular game grid and answers range, adjacency and path
 * queries over it. Occupancy lives in a networked flat array indexed x * mapHeight + y, and a
 * local grid of A* nodes holds walkability. Players sit in a separate networked list of up to 16
 * reserved slots instead of on the grid. Setup must run first, because it sets the map size and
 * fills both grids. The spawn, despawn, move, swap and wall methods act only with state authority
 * and update the node's walkability and the networked occupant together; occupants are resolved to
 * cached reference bundles by NetworkId.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class PathfindingController : NetworkBehaviour
{
    /// <summary>
    /// Caches of resolved references keyed by NetworkId. They are filled lazily on lookup, or up
    /// front by CharacterInitialSpawnOnGrid. Nothing here removes entries, so a despawned id keeps
    /// its cached bundle.
    /// </summary>
    readonly private Dictionary<NetworkId, UnitReferences> CharacterMap = new Dictionary<NetworkId, UnitReferences>();
    readonly private Dictionary<NetworkId, PlayerReferences> PlayerMap = new Dictionary<NetworkId, PlayerReferences>();
    readonly private Dictionary<NetworkId, WallReferences> WallMap = new Dictionary<NetworkId, WallReferences>();
    /// <summary>
    /// Bundle of a character's network object and its system interfaces. Every construction site
    /// here passes the same WelbevexCharacterController to every interface slot.
    /// </summary>
    public struct UnitReferences
    {
        public NetworkObject NetworkObjectReference { get; private set; }
        public WelbevexCharacterController WelbevexCharacterController { get; private set; }
        public ICharacter CharacterReference { get; private set; }
        public IFactionSystem FactionSystemReference { get; private set; }
        public IStatusEffectSystem StatusEffectReference { get; private set; }
        public IBuffSystem BuffSystemReference { get; private set; }
        public IHealthSystem HealthSystemReference { get; private set; }
        /// <summary>
        /// The parameter order puts the status effect system before the faction system, which
        /// differs from the property order, so positional callers must follow this signature.
        /// </summary>
        public UnitReferences(NetworkObject nob, WelbevexCharacterController occ, ICharacter ichar, IStatusEffectSystem ises, IFactionSystem ifac, IBuffSystem ibuf, IHealthSystem ihs)
        {
            NetworkObjectReference = nob;
            WelbevexCharacterController = occ;
            CharacterReference = ichar;
            StatusEffectReference = ises;
            FactionSystemReference = ifac;
            BuffSystemReference = ibuf;
            HealthSystemReference = ihs;
        }
    }
    /// <summary>
    /// Player counterpart of UnitReferences. Callers here fill every interface from one
    /// FusionGameplayPlayerController.
    /// </summary>
    public struct PlayerReferences
    {
        public NetworkObject NetworkObjectReference { get; private set; }
        public FusionGameplayPlayerController FusionGameplayPlayerController { get; private set; }
        public ICardSystem CardSystem { get; private set; }
        public IFactionSystem FactionSystem { get; private set; }
        public IBuffSystem BuffSystem { get; private set; }
        public IStaminaSystem StaminaSystem { get; private set; }
        public PlayerReferences(NetworkObject nob, FusionGameplayPlayerController fusionGameplayPlayerController, ICardSystem cardSystem, IFactionSystem factionSystem, IBuffSystem buffSystem, IStaminaSystem staminaSystem)
        {
            NetworkObjectReference = nob;
            FusionGameplayPlayerController = fusionGameplayPlayerController;
            CardSystem = cardSystem;
            FactionSystem = factionSystem;
            BuffSystem = buffSystem;
            StaminaSystem = staminaSystem;
        }
    }
    // ------------------------ SINGLETON ------------------------
    public static PathfindingController Instance { get; private set; }

    // ------------------------ GENERAL PROPERTIES ------------------------
    [SerializeField] private LayerMask obstaclesLayerMask;

    // ------------------------ EVENTS ------------------------
    public event EventHandler<PathfindingCharacterMoveEventArgs> OnCharacterMoveResolve;
    /// <summary>
    /// Raised by OnPlayerNodeListChange whenever the networked player slot array changes.
    /// </summary>
    public event EventHandler OnPlayerNodeListChangeEvent;

    // ------------------------ CONSTANTS ------------------------
    private const int MOVE_STRAIGHT_COST = 10;
    /// <summary>
    /// Integer costs scaled by 10, so a diagonal step (14) costs more than a straight one but less
    /// than two straight steps (20).
    /// </summary>
    private const int MOVE_DIAGONAL_COST = 14;


    // ------------------------ INITIALIZERS ------------------------
    private void Awake()
    {
        // The first instance to wake becomes Instance. Any later instance destroys its own
        // GameObject and leaves Instance unchanged.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }
    /// <summary>
    /// Builds both grids from the map model. mapWidth * mapHeight must fit the 512-slot networked
    /// array.
    /// </summary>
    public void Setup(MapModel MapModel)
    {
        mapWidth = MapModel.width;
        mapHeight = MapModel.height;

        // Local A* node grid, indexed [x, y], which is separate from the networked occupancy
        // array.
        pathNodeList = new GridObject[mapWidth, mapHeight];

        for (int x = 0; x < mapWidth; x++)
        {
            for (int z = 0; z < mapHeight; z++)
            {
                GridPosition gridPosition = new GridPosition(x, z);
                pathNodeList[x, z] = new GridObject(new PathNode(gridPosition));
                // Flattened, column-major index. With mapHeight 10, cell (3, 4) lands in slot 34.
                // Every cell starts empty.
                pathNodeFusionList.Set(x * mapHeight + z, new PathNodeFusion(new GridPositionFusion(x, z), Occupant.None));
            }
        }

        // Each object position becomes a wall: its A* node is unwalkable, and its networked cell
        // holds Wall with no object reference.
        foreach (GridPosition pos in MapModel.objectPositions)
        {
            GetNode(pos).SetIsWalkable(false);
            // The same flat index as above, using the position's y as the second coordinate.
            pathNodeFusionList.Set(pos.x * mapHeight + pos.y, new PathNodeFusion(new GridPositionFusion(pos), Occupant.Wall));
        }
    }

    // ------------------------ GRID PATHFINDING PRIMITIVES ------------------------
    /// <summary>
    /// Naive breadth-first search, where the maximum is the max distance.
    /// </summary>
    public List<GridPosition> FindPathPrimitive(GridPosition source, int maxDistance)
    {
        // Ring-by-ring flood from the source. Ring k holds cells exactly k cardinal steps away,
        // and walk = true lets only empty cells join, so occupied cells block the spread. On an
        // open grid, maxDistance 2 returns 4 + 8 = 12 positions.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        List<PathNodeFusion> queue = new List<PathNodeFusion>() { srcPnf };
        // nodesSeen begins as the same list object as queue; the first Concat replaces it with a
        // new list.
        List<PathNodeFusion> nodesSeen = queue;
        PathNodeFusion[] currentPathNodes;
        int distanceMark = 0;

        currentPathNodes = new PathNodeFusion[] { srcPnf };
        distanceMark += 1;

        // One ring per pass, so at most maxDistance rings are added. A maxDistance of 0 or less
        // returns an empty list.
        while (distanceMark <= maxDistance)
        {
            // Stops once a ring finds no new cells, for example when the source is boxed in.
            if (currentPathNodes.Length == 0)
            {
                break;
            }
            PathNodeFusion[] validNeighbours = GetAllAdjacent(currentPathNodes, nodesSeen, true);

            currentPathNodes = validNeighbours;
            // The growing visited set is passed back into GetAllAdjacent so that no cell is added
            // twice. Each Contains check is a linear scan of this list.
            nodesSeen = nodesSeen.Concat(validNeighbours.ToArray()).ToList();

            distanceMark += 1;
        }
        // The source was only the seed of the flood, so it is dropped from the result even though
        // it may be occupied by the unit that is moving.
        nodesSeen.Remove(srcPnf);

        return nodesSeen.Select(pnf =>
        {
            return new GridPosition(pnf.GridPositionFusion.X, pnf.GridPositionFusion.Y);
        }).ToList();
    }

    /// <summary>
    /// Naive breadth-first search used to find all valid cells which are unoccupied.
    /// Does not currently using other methods of pathfinding such as A-Star.
    /// </summary>
    public List<GridPosition> FindTeleportPrimitive(GridPosition source, int maxDistance)
    {
        // Same flood as FindPathPrimitive, but with walk = false, so it spreads through occupied
        // cells. The reachable area is the Manhattan diamond of radius maxDistance clipped to the
        // map, and the result then keeps only the empty cells.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        List<PathNodeFusion> queue = new List<PathNodeFusion>() { srcPnf };
        List<PathNodeFusion> nodesSeen = queue;
        PathNodeFusion[] currentPathNodes;
        int distanceMark = 0;

        currentPathNodes = new PathNodeFusion[] { srcPnf };
        distanceMark += 1;

        while (distanceMark <= maxDistance)
        {
            if (currentPathNodes.Length == 0)
            {
                break;
            }
            PathNodeFusion[] validNeighbours = GetAllAdjacent(currentPathNodes, nodesSeen, false);

            currentPathNodes = validNeighbours;
            nodesSeen = nodesSeen.Concat(validNeighbours.ToArray()).ToList();

            distanceMark += 1;
        }
        nodesSeen.Remove(srcPnf);
        // Walls, characters and any other occupant are removed, leaving only cells that can be
        // landed on.
        nodesSeen = nodesSeen.Where((s) =>
        s.Occupant == Occupant.None)
        .ToList();

        return nodesSeen.Select(pnf =>
        {
            return new GridPosition(pnf.GridPositionFusion.X, pnf.GridPositionFusion.Y);
        }).ToList();
    }

    /// <summary>
    /// Simple function which takes the source argument to find all other
    /// cells adjacent to the source node which includes diagnols.
    /// </summary>
    public List<GridPosition> FindAllGridPositionAdjacentPrimitive(GridPosition source)
    {
        // Returns up to 8 neighbours, with fewer at map edges and corners. Occupancy is not
        // checked.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        return GetAllAdjacentPrimitive(srcPnf).Select(pnf => new GridPosition(pnf.GridPositionFusion)).ToList();
    }

    /// <summary>
    /// Simple function which takes the source argument to find all other
    /// cells adjacent to the source node which does not include diagnols.
    /// </summary>
    public List<GridPosition> FindAllGridPositionCardinalAdjacentPrimitive(GridPosition source)
    {
        // Returns up to 4 orthogonal neighbours in the order -x, +x, -y, +y. Occupancy is not
        // checked.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        return GetAllCardinalAdjacentPrimitive(srcPnf).Select(pnf => new GridPosition(pnf.GridPositionFusion)).ToList();
    }

    /// <summary>
    /// Full scan in x-major order, returning every cell whose occupant is Character.
    /// </summary>
    public List<GridPosition> FindAllCharactersPrimitive()
    {
        List<GridPosition> newList = new List<GridPosition>();
        for (int i = 0; i < mapWidth; i++)
        {
            for (int j = 0; j < mapHeight; j++)
            {
                if (pathNodeFusionList[i * mapHeight + j].Occupant == Occupant.Character)
                {
                    newList.Add(new GridPosition(pathNodeFusionList[i * mapHeight + j].GridPositionFusion));
                }
            }
        }
        return newList;
    }

    /// <summary>
    /// Uses a variation of breadth-first search to return all of grid positions occupied by characters
    /// that is in maxDistance from the source.
    /// </summary>
    public List<GridPosition> FindAllCharactersPrimitive(GridPosition source, int maxDistance)
    {
        // Flood with walk = false, so walls and units do not block it. It collects character cells
        // in rings 1 through maxDistance, which is every character within Manhattan distance
        // maxDistance of the source. The source cell is never a neighbour, so it is never
        // included.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        List<PathNodeFusion> charList = new List<PathNodeFusion>();
        List<PathNodeFusion> queue = new List<PathNodeFusion>() { srcPnf };
        List<PathNodeFusion> nodesSeen = queue;
        PathNodeFusion[] currentPathNodes;
        int distanceMark = 0;

        currentPathNodes = new PathNodeFusion[] { srcPnf };
        distanceMark += 1;

        while (distanceMark <= maxDistance)
        {
            if (currentPathNodes.Length == 0)
            {
                break;
            }
            PathNodeFusion[] validNeighbours = GetAllAdjacent(currentPathNodes, nodesSeen, false);

            foreach (PathNodeFusion pnf in validNeighbours)
            {
                if (pnf.Occupant == Occupant.Character)
                {
                    charList.Add(pnf);
                }
            }

            currentPathNodes = validNeighbours;
            nodesSeen = nodesSeen.Concat(validNeighbours.ToArray()).ToList();

            distanceMark += 1;
        }
        nodesSeen.Remove(srcPnf);
        
        return charList.Select(pnf =>
        {
            return new GridPosition(pnf.GridPositionFusion.X, pnf.GridPositionFusion.Y);
        }).ToList();
    }

    /// <summary>
    /// Uses a variation of breadth-first search which is not limited to the cardinal axis
    /// to return all of grid positions occupied by characters
    /// that is in maxDistance from the source.
    /// </summary>
    public List<GridPosition> FindAllCharactersWithPathingPrimitive(GridPosition source, int maxDistance)
    {
        // The flood spreads only through empty cells. A character is collected when it is
        // orthogonally next to a cell the flood reaches, so it needs an empty path shorter than
        // maxDistance. With maxDistance 1 only characters directly beside the source are found;
        // with 2, characters next to an empty neighbour are found too.
        PathNodeFusion srcPnf = pathNodeFusionList[source.x * mapHeight + source.y];
        List<PathNodeFusion> charList = new List<PathNodeFusion>();
        List<PathNodeFusion> queue = new List<PathNodeFusion>() { srcPnf };
        List<PathNodeFusion> nodesSeen = queue;
        PathNodeFusion[] currentPathNodes;
        int distanceMark = 0;

        currentPathNodes = new PathNodeFusion[] { srcPnf };
        distanceMark += 1;


        while (distanceMark <= maxDistance)
        {
            if (currentPathNodes.Length == 0)
            {
                break;
            }
            // Character cells are returned through characterOccupied and never join
            // validNeighbours, so the flood does not pass through them.
            var validNeighbours = GetAllAdjacentCharacters(currentPathNodes, nodesSeen, out List<PathNodeFusion> characterOccupied);

            foreach (var item in characterOccupied)
            {
                // The same character can be found again. It can border several cells, and because
                // it never enters nodesSeen it can be met again in a later ring.
                if (charList.Contains(item))
                {
                    continue;
                }
                charList.Add(item);
            }

            currentPathNodes = validNeighbours;
            nodesSeen = nodesSeen.Concat(validNeighbours.ToArray()).ToList();

            distanceMark += 1;
        }
        nodesSeen.Remove(srcPnf);
        
        return charList.Select(pnf =>
        {
            return new GridPosition(pnf.GridPositionFusion.X, pnf.GridPositionFusion.Y);
        }).ToList();
    }


    /// <summary>
    /// Scans the whole map and returns all cells which are unoccupied.
    /// </summary>
    public List<GridPosition> FindAllUnoccupiedCellsPrimitive()
    {
        // Full scan in x-major order of the networked grid. Player slots are not part of this
        // grid, so they are never returned.
        List<GridPosition> unoccupiedCells = new List<GridPosition>();
        for (int i = 0; i < mapWidth; i++)
        {
            for (int j = 0; j < mapHeight; j++)
            {
                var node = pathNodeFusionList[i * mapHeight + j];
                if (node.Occupant == Occupant.None)
                {
                    unoccupiedCells.Add(new GridPosition(node.GridPositionFusion));
                }
            }
        }
        return unoccupiedCells;
    }

    /// <summary>
    /// Simple function which returns grid positions which has a player on it.
    /// </summary>
    public List<GridPosition> FindAllPlayersPrimitive()
    {
        // Reads the player slot list instead of the grid, returning the position of each slot
        // marked Player.
        List<GridPosition> unoccupiedCells = new List<GridPosition>();
        foreach (var node in pathNodeFusionPlayerReservedList)
        {
            if (node.Occupant == Occupant.Player)
            {
                unoccupiedCells.Add(new GridPosition(node.GridPositionFusion));
            }
        }
        return unoccupiedCells;
    }




    /// <summary>
    /// This function returns all valid grid position from the source grid position specified.
    /// It is expected that the sides of the grid is always enclosed by obstacles or an out of map
    /// sentinel value. Does not return diagnol grid positions.
    /// </summary>
    private PathNodeFusion[] GetAllCardinalAdjacentPrimitive(PathNodeFusion currPos)
    {
        // Each flag guards the index at the same position in possiblePosition. An index is only
        // read when its flag is true, so out-of-range arithmetic for edge cells is never used.
        List<PathNodeFusion> validGridPositions = new List<PathNodeFusion>();

        bool[] canGoDirections = {
            currPos.GridPositionFusion.X - 1 >= 0, // Check prev column
            currPos.GridPositionFusion.X + 1 < mapWidth, // Check next column
            currPos.GridPositionFusion.Y - 1 >= 0, // Check prev row
            currPos.GridPositionFusion.Y + 1 < mapHeight, // Check next row
            };

        // With mapHeight 10 and cell (3, 4), these are slots 24, 44, 33 and 35.
        int[] possiblePosition = {
            (currPos.GridPositionFusion.X - 1) * mapHeight + currPos.GridPositionFusion.Y,
            (currPos.GridPositionFusion.X + 1) * mapHeight + currPos.GridPositionFusion.Y,
            (currPos.GridPositionFusion.X * mapHeight + currPos.GridPositionFusion.Y - 1),
            (currPos.GridPositionFusion.X * mapHeight + currPos.GridPositionFusion.Y + 1),
            };

        for (int i = 0; i < canGoDirections.Length; i++)
        {
            if (canGoDirections[i])
            {
                validGridPositions.Add(pathNodeFusionList[possiblePosition[i]]);
            }
        }

        return validGridPositions.ToArray();
    }

    /// <summary>
    /// This function returns all grid positions within the map that are adjacent to the source
    /// grid position specified, including diagnol grid positions.
    /// </summary>
    private PathNodeFusion[] GetAllAdjacentPrimitive(PathNodeFusion currPos)
    {
        List<PathNodeFusion> validGridPositions = new List<PathNodeFusion>();

        // The first four entries are the cardinal directions. A diagonal needs both of its axes in
        // range, so the corner cell (0, 0) gets only +x, +y and the (+1, +1) diagonal.
        bool[] canGoDirections = {
            currPos.GridPositionFusion.X - 1 >= 0, // Check prev column
            currPos.GridPositionFusion.X + 1 < mapWidth, // Check next column
            currPos.GridPositionFusion.Y - 1 >= 0, // Check prev row
            currPos.GridPositionFusion.Y + 1 < mapHeight, // Check next row
        
            (currPos.GridPositionFusion.X - 1) >= 0 && !((currPos.GridPositionFusion.Y - 1 < 0)),
            (currPos.GridPositionFusion.X - 1) >= 0 && (currPos.GridPositionFusion.Y + 1 < mapHeight),
            (currPos.GridPositionFusion.X + 1) < mapWidth && !((currPos.GridPositionFusion.Y - 1 < 0)),
            (currPos.GridPositionFusion.X + 1 < mapWidth) && (currPos.GridPositionFusion.Y + 1 < mapHeight)
            };

        // The diagonal indices follow the same flat formula. For example, (x - 1, y - 1) gives (x
        // - 1) * mapHeight + y - 1.
        int[] possiblePosition = {
            (currPos.GridPositionFusion.X - 1) * mapHeight + currPos.GridPositionFusion.Y,
            (currPos.GridPositionFusion.X + 1) * mapHeight + currPos.GridPositionFusion.Y,
            (currPos.GridPositionFusion.X * mapHeight + currPos.GridPositionFusion.Y - 1),
            (currPos.GridPositionFusion.X * mapHeight + currPos.GridPositionFusion.Y + 1),

            (currPos.GridPositionFusion.X - 1) * mapHeight + currPos.GridPositionFusion.Y - 1,
            (currPos.GridPositionFusion.X - 1) * mapHeight + currPos.GridPositionFusion.Y + 1,
            (currPos.GridPositionFusion.X + 1) * mapHeight + currPos.GridPositionFusion.Y - 1,
            (currPos.GridPositionFusion.X + 1) * mapHeight + currPos.GridPositionFusion.Y + 1,
            };

        for (int i = 0; i < canGoDirections.Length; i++)
        {
            if (canGoDirections[i])
            {
                validGridPositions.Add(pathNodeFusionList[possiblePosition[i]]);
            }
        }

        return validGridPositions.ToArray();
    }

    /// <summary>
    /// Get all cardinal adjacent nodes and return characters which occupies these nodes (as well as corresponding node)
    /// </summary>
    private PathNodeFusion[] GetAllAdjacentCharacters(PathNodeFusion[] pnfs, List<PathNodeFusion> validSquares, out List<PathNodeFusion> characterOccupied)
    {
        // Builds the next ring for FindAllCharactersWithPathingPrimitive. Unseen empty cells go
        // into the returned ring, unseen character cells go to characterOccupied, and any other
        // occupant is dropped.
        characterOccupied = new List<PathNodeFusion>();
        var ValidGridList = new List<PathNodeFusion>();
        for (int i = 0; i < pnfs.Length; i++)
        {
            var cardinalAdjacentNodes = GetAllCardinalAdjacentPrimitive(pnfs[i]);
            for (int j = 0; j < cardinalAdjacentNodes.Length; j++)
            {
                // Skips cells visited in earlier rings.
                if (validSquares.Contains(cardinalAdjacentNodes[j]))
                {
                    continue;
                }

                // Skips cells already queued in this ring, since two cells of the current ring can
                // share a neighbour.
                if (ValidGridList.Contains(cardinalAdjacentNodes[j]))
                {
                    continue;
                }

                if (cardinalAdjacentNodes[j].Occupant != Occupant.None)
                {
                    // The same character cell can be added more than once in one call, if it
                    // borders several cells of the current ring. The caller deduplicates.
                    if (cardinalAdjacentNodes[j].Occupant == Occupant.Character)
                    {
                        characterOccupied.Add(cardinalAdjacentNodes[j]);
                    }
                    continue;
                }

                ValidGridList.Add(cardinalAdjacentNodes[j]);
            }
        }
        return ValidGridList.ToArray();
    }

    /// <summary>
    /// Get all cardinal adjacent nodes, either the nodes must not be walk-able and not part of the validSquares or
    /// able to be walk-able and not part of validSquares.
    /// </summary>
    private PathNodeFusion[] GetAllAdjacent(PathNodeFusion[] pnfs, List<PathNodeFusion> validSquares, bool walk)
    {
        // Builds the next flood ring from the current one, skipping visited cells and cells
        // already added to this ring.
        var ValidGridList = new List<PathNodeFusion>();
        for (int i = 0; i < pnfs.Length; i++)
        {
            var cardinalAdjacentNodes = GetAllCardinalAdjacentPrimitive(pnfs[i]);
            for (int j = 0; j < cardinalAdjacentNodes.Length; j++)
            {
                if (validSquares.Contains(cardinalAdjacentNodes[j]))
                {
                    continue;
                }

                if (ValidGridList.Contains(cardinalAdjacentNodes[j]))
                {
                    continue;
                }

                // With walk = false, occupied cells are accepted and expanded from in the next
                // ring. With walk = true they are excluded, which is what lets obstacles block
                // movement.
                if (walk && cardinalAdjacentNodes[j].Occupant != Occupant.None)
                {
                    continue;
                }
                ValidGridList.Add(cardinalAdjacentNodes[j]);
            }
        }

        return ValidGridList.ToArray();
    }


    /// <summary>
    /// Cells inside the map are read from the grid. A position outside it is matched against the
    /// player slots. Anything else is logged and throws.
    /// </summary>
    public Occupant GetOccupantOnGridPrimitive(GridPosition gridPosition)
    {
        if (IsWithinMapBounds(gridPosition))
        {
            PathNodeFusion pnf = pathNodeFusionList.Get(gridPosition.x * mapHeight + gridPosition.y);
            return pnf.Occupant;
        }
        else
        {
            for (int i = 0; i < pathNodeFusionPlayerReservedList.Length; i++)
            {
                // Compares the stored networked position with the converted query position, field
                // by field through the GridPositionFusion equality operator.
                if (pathNodeFusionPlayerReservedList[i].GridPositionFusion == new GridPositionFusion(gridPosition))
                {
                    return pathNodeFusionPlayerReservedList[i].Occupant;
                }
            }
            Debug.LogError("GridPosition is not within bounds nor a player position. Error");
            throw new Exception();
        }
    }

    /// <summary>
    /// Throws InvalidOperationException if the position is off the map or holds no character.
    /// Otherwise it resolves the cell's NetworkId through the runner on the first lookup and caches
    /// the result.
    /// </summary>
    public UnitReferences GetCharacterReferenceOnGridPositionPrimitive(GridPosition gridPosition)
    {
        if (!IsWithinMapBounds(gridPosition))
        {
            Debug.LogError($"Attempting to get Character on a grid position out of map bounds ({gridPosition.x},{gridPosition.y})");
            throw new System.InvalidOperationException();
        }
        if (pathNodeFusionList.Get(gridPosition.x * mapHeight + gridPosition.y).Occupant != Occupant.Character)
        {
            Debug.LogError($"Trying to get Character on a GridPosition, but there is no character on that grid position ({gridPosition.x},{gridPosition.y})");
            throw new System.InvalidOperationException();
        }
        NetworkId nid = pathNodeFusionList.Get(gridPosition.x * mapHeight + gridPosition.y).OccupantObjectReference;
        if (!CharacterMap.ContainsKey(nid))
        {
            var nob = Runner.FindObject(nid);
            var occ = nob.GetComponent<WelbevexCharacterController>();
            // The one controller component fills all six interface slots.
            CharacterMap[nid] = new UnitReferences(nob, occ, occ, occ, occ, occ, occ);

        }
        return CharacterMap[nid];
    }

    /// <summary>
    /// Resolves each position in order. Any position without a character throws, so the whole call
    /// fails.
    /// </summary>
    public UnitReferences[] GetAllCharacterReferenceOnGridPositionsPrimitive(GridPosition[] gridPositions)
    {
        return gridPositions.Select((gp) => GetCharacterReferenceOnGridPositionPrimitive(gp)).ToArray();
    }


    /// <summary>
    /// Scans all 16 player slots for the position. If several slots match, the last match wins.
    /// </summary>
    public PlayerReferences GetPlayerReferencesOnGridPositionPrimitive(GridPosition gridPosition)
    {
        bool playerFound = false;
        NetworkId nid = default;
        for (int i = 0; i < pathNodeFusionPlayerReservedList.Length; i++)
        {
            if (pathNodeFusionPlayerReservedList[i].GridPositionFusion == new GridPositionFusion(gridPosition))
            {
                nid = pathNodeFusionPlayerReservedList[i].OccupantObjectReference;
                playerFound = true;
            }
        }
        if (!playerFound)
        {
            Debug.LogError($"Trying to get Player on a GridPosition, but there is no player on that grid position {gridPosition.x},{gridPosition.y}");
        }
        if (!PlayerMap.ContainsKey(nid))
        {
            var nob = Runner.FindObject(nid);
            var fgpc = nob.GetComponent<FusionGameplayPlayerController>();
            // The one player controller component fills all five interface slots.
            PlayerMap[nid] = new PlayerReferences(nob, fgpc, fgpc, fgpc, fgpc, fgpc);
        }
        return PlayerMap[nid];
    }

    public PlayerReferences[] GetAllPlayerReferenceOnGridPositionsPrimitive(GridPosition[] gridPositions)
    {
        return gridPositions.Select((gp) => GetPlayerReferencesOnGridPositionPrimitive(gp)).ToArray();
    }

    /// <summary>
    /// Carries no data. It only marks that a wall was resolved.
    /// </summary>
    public struct WallReferences
    {

    }

    /// <summary>
    /// Same checks as the character lookup, but requires a Wall occupant. It caches an empty
    /// WallReferences under the cell's NetworkId.
    /// </summary>
    public WallReferences GetWallReferencesOnGridPositionPrimitive(GridPosition gridPosition)
    {
        if (!IsWithinMapBounds(gridPosition))
        {
            Debug.LogError($"Attempting to get Character on a grid position out of map bounds ({gridPosition.x},{gridPosition.y})");
            throw new System.InvalidOperationException();
        }
        if (pathNodeFusionList.Get(gridPosition.x * mapHeight + gridPosition.y).Occupant != Occupant.Wall)
        {
            Debug.LogError($"Trying to get Character on a GridPosition, but there is no character on that grid position ({gridPosition.x},{gridPosition.y})");
            throw new System.InvalidOperationException();
        }
        NetworkId nid = pathNodeFusionList.Get(gridPosition.x * mapHeight + gridPosition.y).OccupantObjectReference;
        if (!WallMap.ContainsKey(nid))
        {
            WallMap[nid] = new WallReferences();

        }
        return WallMap[nid];
    }

    /// <summary>
    /// Fills the reference cache before placing the character, so the lookup inside
    /// CharacterSpawnOnGrid finds the cached entry instead of searching again.
    /// </summary>
    public void CharacterInitialSpawnOnGrid(GridPosition pos, NetworkId characterNid)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        var nob = Runner.FindObject(characterNid);
        var occ = nob.GetComponent<WelbevexCharacterController>();
        CharacterMap[characterNid] = new UnitReferences(nob, occ, occ, occ, occ, occ, occ);
        CharacterSpawnOnGrid(pos, characterNid);
    }

    /// <summary>
    /// Marks the A* node blocked and writes Character plus its NetworkId into the networked cell,
    /// then raises OnCharacterMoveResolve. This order is required, because the reference lookup
    /// throws unless the cell already holds a Character.
    /// </summary>
    public void CharacterSpawnOnGrid(GridPosition pos, NetworkId characterNO)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        GetNode(pos).SetIsWalkable(false);
        pathNodeFusionList.Set(pos.x * mapHeight + pos.y, new PathNodeFusion(new GridPositionFusion(pos), Occupant.Character, characterNO));
        
        ICharacter character = GetCharacterReferenceOnGridPositionPrimitive(pos).CharacterReference;
        OnCharacterMoveResolve?.Invoke(this, new PathfindingCharacterMoveEventArgs(character, pos));
    }

    /// <summary>
    /// Frees the cell in both grids. No event is raised, and the reference cache keeps the id.
    /// </summary>
    public void CharacterDespawnOnGrid(GridPosition pos)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        GetNode(pos).SetIsWalkable(true);
        pathNodeFusionList.Set(pos.x * mapHeight + pos.y, new PathNodeFusion(new GridPositionFusion(pos), Occupant.None));
    }

    /// <summary>
    /// Reads the occupant id before despawning the source, because the despawn overwrites the cell
    /// with an empty one. Placing the unit at d raises OnCharacterMoveResolve once.
    /// </summary>
    public void CharacterMoveOnGrid(GridPosition s, GridPosition d)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        NetworkId noid = pathNodeFusionList[s.x * mapHeight + s.y].OccupantObjectReference;
        CharacterDespawnOnGrid(s);
        CharacterSpawnOnGrid(d, noid);
    }

    /// <summary>
    /// Reads both ids before any write, since clearing a cell loses its id. It then places each id
    /// on the other cell, so OnCharacterMoveResolve is raised twice, first for s and then for d.
    /// </summary>
    public void CharacterSwapOnGrid(GridPosition s, GridPosition d)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        NetworkId sourceNoid = pathNodeFusionList[s.x * mapHeight + s.y].OccupantObjectReference;
        NetworkId destinationNoid = pathNodeFusionList[d.x * mapHeight + d.y].OccupantObjectReference;
        CharacterDespawnOnGrid(s);
        CharacterDespawnOnGrid(d);
        CharacterSpawnOnGrid(s, destinationNoid);
        CharacterSpawnOnGrid(d, sourceNoid);

    }

    /// <summary>
    /// Blocks the A* node and records a Wall with its NetworkId, which
    /// GetWallReferencesOnGridPositionPrimitive later uses as its cache key.
    /// </summary>
    public void WallSpawnOnGrid(GridPosition pos, NetworkId noid)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        GetNode(pos).SetIsWalkable(false);
        pathNodeFusionList.Set(pos.x * mapHeight + pos.y, new PathNodeFusion(new GridPositionFusion(pos), Occupant.Wall, noid));
    }

    /// <summary>
    /// Puts the player in the first free slot of the 16 reserved slots. If none is free, nothing is
    /// written. The main grid and A* nodes are not touched, and writing the slot fires
    /// OnPlayerNodeListChange through the networked change callback.
    /// </summary>
    public void PlayerSpawnOnGrid(GridPosition pos, NetworkId noid)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("NonState authority trying to dictate the occupancy of grid");
            return;
        }
        for (int i = 0; i < pathNodeFusionPlayerReservedList.Length; i++)
        {
            if (pathNodeFusionPlayerReservedList[i].Occupant != Occupant.None)
            {
                continue;
            }
            pathNodeFusionPlayerReservedList.Set(i, new PathNodeFusion(new GridPositionFusion(pos), Occupant.Player, noid));
            break;
        }
    }

    /// <summary>
    /// Each position takes the first free slot and is marked Player with no object reference. Once
    /// all 16 slots are full, the remaining positions are left out.
    /// </summary>
    public void PopulateRemainingPlayerReserved(GridPosition[] positions)
    {
        foreach (var item in positions)
        {
            for (int i = 0; i < pathNodeFusionPlayerReservedList.Length; i++)
            {
                if (pathNodeFusionPlayerReservedList[i].Occupant != Occupant.None)
                {
                    continue;
                }
                pathNodeFusionPlayerReservedList.Set(i, new PathNodeFusion(new GridPositionFusion(item), Occupant.Player));
                break;
            }
        }
    }

    /// <summary>
    /// Gets A* pathfindingnode instance from the grid position.
    /// </summary>
    public PathNode GetNode(GridPosition gridPosition)
    {
        // No bounds check is made, so an off-map position throws IndexOutOfRangeException from the
        // 2D array.
        return pathNodeList[gridPosition.x, gridPosition.y].pathNode;
    }

    /// <summary>
    /// Movement cost between two grid positions, used as A* cost and heuristic.
    /// </summary>
    public int CalculateDistance(GridPosition gridPositionA, GridPosition gridPositionB)
    {
        // This is an octile distance. For a difference of (5, 2), it takes 2 diagonal steps (28)
        // plus 3 straight steps (30), for a total of 58.
        GridPosition gridPositionDistance = gridPositionA - gridPositionB;
        int xDistance = Mathf.Abs(gridPositionDistance.x);
        int zDistance = Mathf.Abs(gridPositionDistance.y);
        int remaining = Mathf.Abs(xDistance - zDistance);
        return MOVE_DIAGONAL_COST * Mathf.Min(xDistance, zDistance) + MOVE_STRAIGHT_COST * remaining;
    }

    /// <summary>
    /// Get the lowest F cost pathnode from an argument list. For A*
    /// </summary>
    private PathNode GetLowestFCostPathNode(List<PathNode> pathNodeList)
    {
        // Linear scan of the list. A tie keeps the earlier node. FindPath only calls this while
        // the open list is non-empty.
        PathNode lowestCostPathNode = pathNodeList[0];
        for (int i = 0; i < pathNodeList.Count; i++)
        {
            if (pathNodeList[i].GetFCost() < lowestCostPathNode.GetFCost())
            {
                lowestCostPathNode = pathNodeList[i];
            }
        }
        return lowestCostPathNode;
    }

    /// <summary>
    /// Naive neighbour list function. Required for A*. Does not include diagnol nodes.
    /// </summary>
    private List<PathNode> GetNeighbourList(PathNode currentNode)
    {
        // Returns orthogonal neighbours only, in the order -x, +x, -y, +y. Walkability is checked
        // by the caller.
        List<PathNode> neighbourList = new List<PathNode>();
        GridPosition gridPosition = currentNode.GetGridPosition();
        if (gridPosition.x - 1 >= 0)
        {
            neighbourList.Add(GetNode(new GridPosition(gridPosition.x - 1, gridPosition.y)));
        }
        if (gridPosition.x + 1 < mapWidth)
        {
            neighbourList.Add(GetNode(new GridPosition(gridPosition.x + 1, gridPosition.y)));
        }
        if (gridPosition.y - 1 >= 0)
        {
            neighbourList.Add(GetNode(new GridPosition(gridPosition.x, gridPosition.y - 1)));
        }
        if (gridPosition.y + 1 < mapHeight)
        {
            neighbourList.Add(GetNode(new GridPosition(gridPosition.x, gridPosition.y + 1)));
        }
        return neighbourList;
    }

    /// <summary>
    /// Calculates path from A* Pathfinding. Returns list of positions instead
    /// of list of nodes.
    /// </summary>
    private List<GridPosition> CalculatePath(PathNode endNode)
    {
        // Follows came-from links from the end back to the start, then reverses the list so it
        // runs start to end. FindPath clears the start's link, which ends the loop.
        List<PathNode> pathNodeList = new List<PathNode>();
        pathNodeList.Add(endNode);
        PathNode currentNode = endNode;
        while (currentNode.GetCameFromPathNode() != null)
        {
            pathNodeList.Add(currentNode.GetCameFromPathNode());
            currentNode = currentNode.GetCameFromPathNode();
        }
        pathNodeList.Reverse();
        List<GridPosition> positionList = new List<GridPosition>();
        foreach (PathNode pathNode in pathNodeList)
        {
            positionList.Add(pathNode.GetGridPosition());
        }
        return positionList;
    }

    /// <summary>
    /// Simple function used to determine if target position is within range of the
    /// source position. Uses Manhatten distance (Doesn't include diagnols).
    /// </summary>
    public bool IsWithinRange(GridPosition sourcePosition, GridPosition targetPosition, int range)
    {
        // Manhattan distance: from (0, 0) to (2, 3) is 5, which is within a range of 5.
        GridPosition diff = sourcePosition - targetPosition;
        return Mathf.Abs(diff.x) + Mathf.Abs(diff.y) <= range;
    }

    /// <summary>
    /// Simple method used to determine if a GridPosition is within the known bounds of the map
    /// </summary>
    public bool IsWithinMapBounds(GridPosition targetPosition)
    {
        // True only for 0 <= x < mapWidth and 0 <= y < mapHeight.
        return targetPosition.x < mapWidth && !(targetPosition.x < 0) &&
               targetPosition.y < mapHeight && !(targetPosition.y < 0);
    }

    public bool IsWithinPlayerMap(GridPosition targetPosition)
    {
        // True if any player slot stores this position, whatever that slot's occupant is.
        for (int i = 0; i < pathNodeFusionPlayerReservedList.Length; i++)
        {
            if (pathNodeFusionPlayerReservedList[i].GridPositionFusion == new GridPositionFusion(targetPosition))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Uses the Fusion node list which is networked. Returns if a node is occupied by anything.
    /// </summary>
    public bool IsOccupiedPrimitive(GridPosition gridPosition)
    {
        // Reads the networked grid directly, with no bounds check on the position.
        return pathNodeFusionList[gridPosition.x * mapHeight + gridPosition.y].Occupant != Occupant.None;
    }

    /// <summary>
    /// A* Pathfinding.
    /// </summary>
    public List<GridPosition> FindPath(GridPosition startGridPosition, GridPosition endGridPosition, out int pathLength)
    {
        // The G, H, F and came-from values are stored on the shared PathNode objects. The loop
        // below resets every node on every call, so each call starts fresh.
        List<PathNode> openList = new List<PathNode>();
        List<PathNode> closeList = new List<PathNode>();
        PathNode startNode = GetNode(startGridPosition);
        // The end node must be walkable. An unwalkable neighbour is closed without being opened,
        // so an occupied end cell is never reached and the call returns null. The start node's own
        // walkability is never checked.
        PathNode endNode = GetNode(endGridPosition);
        openList.Add(startNode);
        for (int x = 0; x < mapWidth; x++)
        {
            for (int z = 0; z < mapHeight; z++)
            {
                GridPosition gridPosition = new GridPosition(x, z);
                PathNode pathNode = GetNode(gridPosition);
                pathNode.SetGCost(Int32.MaxValue);
                pathNode.SetHCost(0);
                pathNode.CalculateFCost();
                pathNode.ResetCameFromPathNode();
            }
        }

        startNode.SetGCost(0);
        startNode.SetHCost(CalculateDistance(startGridPosition, endGridPosition));
        startNode.CalculateFCost();
        while (openList.Count > 0)
        {
            PathNode currentNode = GetLowestFCostPathNode(openList);
            if (currentNode == endNode)
            {
                // When the end is reached, H is 0, so F equals the path cost. That is 10 per
                // orthogonal step, so a 3-step path reports 30.
                pathLength = endNode.GetFCost();
                return CalculatePath(endNode);
            }
            openList.Remove(currentNode);
            closeList.Add(currentNode);
            foreach (PathNode neighbourNode in GetNeighbourList(currentNode))
            {
                if (closeList.Contains(neighbourNode))
                {
                    continue;
                }
                if (!neighbourNode.IsWalkable())
                {
                    // Blocked nodes are closed right away, so later neighbours skip them without
                    // another check.
                    closeList.Add(neighbourNode);
                    continue;
                }
                // Neighbours are always orthogonal here, so each step adds MOVE_STRAIGHT_COST
                // (10).
                int tentativeGCost = currentNode.GetGCost() + CalculateDistance(currentNode.GetGridPosition(), neighbourNode.GetGridPosition());
                if (tentativeGCost < neighbourNode.GetGCost())
                {
                    neighbourNode.SetCameFromPathNode(currentNode);
                    neighbourNode.SetGCost(tentativeGCost);
                    neighbourNode.SetHCost(CalculateDistance(neighbourNode.GetGridPosition(), endGridPosition));
                    neighbourNode.CalculateFCost();
                    if (!openList.Contains(neighbourNode))
                    {
                        openList.Add(neighbourNode);
                    }
                }
            }
        }
        // The open list ran out without reaching the end: no path exists, so it returns null with
        // a length of 0.
        pathLength = 0;
        return null;
    }

    /// <summary>
    /// Literal getter function for Player node list. Provided for more readability.
    /// </summary>
    public NetworkArray<PathNodeFusion> GetPlayerNodeList()
    {
        // Returns the networked array itself rather than a copy.
        return pathNodeFusionPlayerReservedList;
    }

    /// <summary>
    /// A wrapper function used to change the OnPlayerNodeListChangeEvent() from non-static to static.
    /// </summary>
    public static void OnPlayerNodeListChange(Changed<PathfindingController> pc)
    {
        // Static change callback for the networked player slot array. It raises the instance event
        // on the behaviour whose state changed.
        pc.Behaviour.OnPlayerNodeListChangeEvent?.Invoke(pc.Behaviour, EventArgs.Empty);
    }
}

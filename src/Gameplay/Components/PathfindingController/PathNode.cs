/// <summary>
/// A* node used by PathfindingController.FindPath. F = G + H.
/// </summary>
public class PathNode
{
    private readonly GridPosition gridPosition;
    private int gCost;
    private int hCost;
    /// <summary>
    /// fCost is cached. After changing G or H, call CalculateFCost: G 10 and H 14 give F 24.
    /// </summary>
    private int fCost;
    /// <summary>
    /// Nodes start walkable.
    /// </summary>
    private bool isWalkable = true;
    private PathNode cameFromPathNode;

    public PathNode(GridPosition gridPosition)
    {
        this.gridPosition = gridPosition;
    }

    public GridPosition GetGridPosition() => gridPosition;

    public bool IsWalkable() => isWalkable;
    public void SetIsWalkable(bool isWalkable) => this.isWalkable = isWalkable;

    public int GetGCost() => gCost;
    public void SetGCost(int gCost) => this.gCost = gCost;
    public void SetHCost(int hCost) => this.hCost = hCost;

    public void CalculateFCost() => fCost = gCost + hCost;
    public int GetFCost() => fCost;

    public PathNode GetCameFromPathNode() => cameFromPathNode;
    public void SetCameFromPathNode(PathNode pathNode) => cameFromPathNode = pathNode;
    /// <summary>
    /// Without this reset, parents from an earlier search remain.
    /// </summary>
    public void ResetCameFromPathNode() => cameFromPathNode = null;
}

/*
 * Integer grid cell with value equality: ==, Equals and GetHashCode all use x and y, so positions
 * match in List.Contains and as dictionary keys. It converts to a world position and from the
 * networked GridPositionFusion.
 */
using System;
using UnityEngine;

/// <summary>
/// A cell of the grid. Equal when x and y are equal.
/// </summary>
[Serializable]
public class GridPosition
{
    /// <summary>
    /// Public and mutable; changing x or y of a position already used as a hash key makes it
    /// unfindable.
    /// </summary>
    public int x;
    public int y;

    public GridPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public GridPosition(GridPositionFusion gridPositionFusion) : this(gridPositionFusion.X, gridPositionFusion.Y)
    {
    }

    public Vector3 GetWorldPosition(float height = 0)
    {
        // Grid y maps to world z; e.g. (2, 3) with cellSize 2 gives (4, height, 6).
        return new Vector3(x * GridMakerConstants.cellSize, height, y * GridMakerConstants.cellSize);
    }

    /// <summary>
    /// Manhattan distance (no diagonals).
    /// </summary>
    public static int Distance(GridPosition a, GridPosition b)
    {
        // Example: (1, 2) to (4, 0) is 3 + 2 = 5.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    public static GridPosition operator -(GridPosition a, GridPosition b)
    {
        return new GridPosition(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(GridPosition a, GridPosition b)
    {
        // Uses "is null" so the check doesn't recurse into this operator; two nulls are equal, one
        // null is not.
        if (a is null || b is null)
        {
            return a is null && b is null;
        }
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(GridPosition a, GridPosition b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is GridPosition other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y);
    }

    public override string ToString()
    {
        return $"({x}, {y})";
    }
}

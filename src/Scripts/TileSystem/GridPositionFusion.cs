/*
 * Blittable struct that carries a grid cell in Fusion state. The explicit layout pins X at byte 0
 * and Y at byte 4.
 */
using System.Runtime.InteropServices;
using Fusion;

/// <summary>
/// The networked form of a GridPosition.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct GridPositionFusion : INetworkStruct
{
    [field: FieldOffset(0)] public int X { get; set; }
    [field: FieldOffset(4)] public int Y { get; set; }

    public GridPositionFusion(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Precondition: gridPosition must not be null, since its fields are read directly.
    /// </summary>
    public GridPositionFusion(GridPosition gridPosition) : this(gridPosition.x, gridPosition.y)
    {
    }

    public static bool operator ==(GridPositionFusion a, GridPositionFusion b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(GridPositionFusion a, GridPositionFusion b)
    {
        return !(a == b);
    }

    public override string ToString()
    {
        return $"({X}, {Y})";
    }
}

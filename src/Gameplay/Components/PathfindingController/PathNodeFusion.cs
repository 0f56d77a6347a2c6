using System.Runtime.InteropServices;
using Fusion;

/// <summary>
/// The networked node of the PathfindingController: a cell, what occupies it and that occupant's object.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct PathNodeFusion : INetworkStruct
{
    /// <summary>
    /// Fixed offsets define the networked layout. They assume GridPositionFusion fits in 8 bytes
    /// and Occupant in 4; moving one changes what peers read.
    /// </summary>
    [field: FieldOffset(0)] public GridPositionFusion GridPositionFusion { get; set; }
    [field: FieldOffset(8)] public Occupant Occupant { get; set; }
    [field: FieldOffset(12)] public NetworkId OccupantObjectReference { get; set; }

    /// <summary>
    /// Leaves the occupant reference as the default NetworkId.
    /// </summary>
    public PathNodeFusion(GridPositionFusion gridPositionFusion, Occupant occupant) : this(gridPositionFusion, occupant, default)
    {
    }

    public PathNodeFusion(GridPositionFusion gridPositionFusion, Occupant occupant, NetworkId occupantObjectReference)
    {
        GridPositionFusion = gridPositionFusion;
        Occupant = occupant;
        OccupantObjectReference = occupantObjectReference;
    }
}

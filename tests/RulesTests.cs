/*
 * Checks grid rules with no match running. A PathfindingController is set up directly from a
 * MapModel, and path search, range search and occupancy are queried on small maps. The last test
 * checks that Buff.InstantiateBuff turns an id into a buff class and an applier kind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
    // 5x5 map with a wall across x = 2 (open at y = 4) and the corner cell 0,0 walled in.
    private static PathfindingController Pathfinding()
    {
        var walls = new List<GridPosition> { new(2, 0), new(2, 1), new(2, 2), new(2, 3), new(1, 0), new(0, 1) };
        PathfindingController pathfinding = new GameObject("Pathfinding").AddComponent<PathfindingController>();
        pathfinding.Setup(new MapModel("", "", 5, 5, walls));
        return pathfinding;
    }

    [Fact]
    public void PathGoesAroundTheWallAndNotIntoAWalledInCell()
    {
        PathfindingController pathfinding = Pathfinding();

        // The path includes both ends, so 9 cells is 8 steps. It goes up from 1,1 to 1,4, across
        // the gap at 2,4 to 3,4, then down to 3,1.
        List<GridPosition> path = pathfinding.FindPath(new GridPosition(1, 1), new GridPosition(3, 1), out int length);

        Assert.Equal(new GridPosition(1, 1), path.First());
        Assert.Equal(new GridPosition(3, 1), path.Last());
        Assert.Contains(new GridPosition(2, 4), path);
        Assert.DoesNotContain(path, p => p.x == 2 && p.y < 4);
        Assert.Equal(9, path.Count);
        // A walled-in target gives null, not an empty list.
        Assert.Null(pathfinding.FindPath(new GridPosition(1, 1), new GridPosition(0, 0), out _));
    }

    [Fact]
    public void ReachableCellsStayWithinRangeAndOffWalls()
    {
        // Only cells within two steps over open ground count, and the start is left out. From 1,1
        // every neighbour but 1,2 is a wall, so the result is 1,2 plus the cells one further on,
        // 0,2 and 1,3.
        List<GridPosition> reach = Pathfinding().FindPathPrimitive(new GridPosition(1, 1), 2);

        Assert.Equal(new[] { new GridPosition(0, 2), new GridPosition(1, 2), new GridPosition(1, 3) }, reach.OrderBy(p => p.x).ThenBy(p => p.y));
    }

    // A map taller than wide (4 x 6): no two cells share a node, so the reach from 0,3 is its whole diamond and the wall stays at 3,0.
    [Fact]
    public void ATallMapKeepsEveryCellApart()
    {
        PathfindingController pathfinding = new GameObject("Pathfinding").AddComponent<PathfindingController>();
        pathfinding.Setup(new MapModel("", "", 4, 6, new List<GridPosition> { new(3, 0) }));

        List<GridPosition> reach = pathfinding.FindPathPrimitive(new GridPosition(0, 3), 2);

        // Clipped at x = 0, the radius-2 diamond around 0,3 holds eight cells besides the start.
        // Three are at distance 1 (0,2, 0,4, 1,3) and five at distance 2.
        Assert.Equal(new[] { new GridPosition(0, 1), new GridPosition(0, 2), new GridPosition(0, 4), new GridPosition(0, 5), new GridPosition(1, 2), new GridPosition(1, 3), new GridPosition(1, 4), new GridPosition(2, 3) },
            reach.OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.Equal(Occupant.Wall, pathfinding.GetOccupantOnGridPrimitive(new GridPosition(3, 0)));
    }

    [Fact]
    public void BuffIdsGiveTheirBuffTypeAndApplier()
    {
        // The id alone decides class and applier, and ids 1 and 5 give the same type, so several
        // ids share one buff class. A null first argument is accepted for all four ids.
        Assert.IsType<AttackDamageBuff>(Buff.InstantiateBuff(null, 1, 0));
        Assert.Equal(BuffApplier.Normal, Buff.InstantiateBuff(null, 1, 0).BuffApplierType);
        Assert.IsType<AttackDamageBuff>(Buff.InstantiateBuff(null, 5, 0));
        Assert.Equal(BuffApplier.Normal, Buff.InstantiateBuff(null, 5, 0).BuffApplierType);
        Assert.IsType<UntargetableBuff>(Buff.InstantiateBuff(null, 1001, 0));
        Assert.Equal(BuffApplier.Aura, Buff.InstantiateBuff(null, 1001, 0).BuffApplierType);
        Assert.IsType<MoveActionBlockCharacter>(Buff.InstantiateBuff(null, 100000, 0));
        Assert.Equal(BuffApplier.Secret, Buff.InstantiateBuff(null, 100000, 0).BuffApplierType);
    }
}

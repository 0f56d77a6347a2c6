/*
 * Plays units onto the board in a local match and checks their actions. These are walking around
 * walls frame by frame, teleporting, refused moves, thrown and melee attacks, despawning,
 * counters, the dancer's spin, the magician's swap and buff handling. Setup places each side's
 * units on its owner's turn and returns on player 1's next turn. Unit puts a card at the deck
 * front, draws it and plays it from whatever slot it lands in. At, Occupied and Cell read a unit's
 * logical cell, the pathfinding occupant and the cell under its transform, so game state can be
 * compared with what is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UnitActionTests : GameTest
{
    // The player draws the unit card (debug draw) and plays it at x,y.
    private static void Unit(int player, (int id, int x, int y) unit)
    {
        Controller(player).ServerSidePlayerDeck.Insert(0, unit.id);
        Play($"as {player} draw");
        // The slot is looked up after the draw because the card's hand position varies. The
        // half-second wait lets the placement finish.
        Play($"as {player} card {Controller(player).PlayerHand.ToList().IndexOf(unit.id)} {unit.x},{unit.y}", "wait 0.5");
    }

    // Player 1's units, then player 2's, each on its owner's turn: returns on player 1's next turn, its units awake.
    private static void Setup((int, int, int)[] first, params (int, int, int)[] second)
    {
        StartLocalMatch();
        foreach (var unit in first)
        {
            Unit(1, unit);
        }
        // Player 1 ends its turn through the button, player 2 through its script command.
        Play("press EndTurn", "wait 0.5");
        foreach (var unit in second)
        {
            Unit(2, unit);
        }
        Play("as 2 end", "wait 0.5");
    }

    /// <summary>
    /// Single() fails when no unit, or more than one, stands on the cell.
    /// </summary>
    private static WelbevexCharacterController At(int x, int y) =>
        UnityPlayer.Live<WelbevexCharacterController>().Single(u => u.GetGridPosition() == new GridPosition(x, y));

    private static Occupant Occupied(int x, int y) => PathfindingController.Instance.GetOccupantOnGridPrimitive(new GridPosition(x, y));

    // The cell under the unit's transform.
    private static GridPosition Cell(Component unit) => new GridPosition(
        (int)System.Math.Round(unit.transform.position.x / GridMakerConstants.cellSize), (int)System.Math.Round(unit.transform.position.z / GridMakerConstants.cellSize));

    [Fact]
    public void WalkGoesAroundTheWallOverFramesAndTeleportJumps()
    {
        Setup(new[] { (11, 2, 4) }, (1, 6, 6));
        WelbevexCharacterController magician = At(2, 4);

        // The occupancy moves to the target cell at once, before the unit has moved on screen.
        Play("click 2 4", "click 2 6");
        Assert.Equal(Occupant.Character, Occupied(2, 6));
        Assert.Equal(Occupant.None, Occupied(2, 4));
        var passed = new List<GridPosition> { Cell(magician) };
        // Records each new cell the transform enters over 150 frames. The one-second frame at i =
        // 10 must not make the recorded path skip a cell.
        for (int i = 0; i < 150; i++)
        {
            PlayerLoop.RunFrame(i == 10 ? 1f : UnityPlayer.FrameTime); // one slow frame mid-step
            if (Cell(magician) != passed.Last())
            {
                passed.Add(Cell(magician));
            }
        }
        // The cells change one step at a time, via x = 1 around the wall, and end on 2,6.
        Assert.Equal(new[] { new GridPosition(2, 4), new GridPosition(1, 4), new GridPosition(1, 5), new GridPosition(1, 6), new GridPosition(2, 6) }, passed);
        Assert.Equal(new GridPosition(2, 6).GetWorldPosition(1), magician.transform.position);

        // No card walks by teleport: give the magician the teleport movement.
        var teleport = magician.gameObject.AddComponent<Teleport_MovementActionController>();
        teleport.Setup(magician);
        magician.Actions[ActionKeys.MOVEMENT] = new List<IWelbevexAction> { teleport };
        // Each move costs one player stamina and one unit stamina. After the walk and the teleport
        // the player has 1 of 3 left and the magician none.
        Play("click 2 6", "click 3 4");
        Assert.Equal(new GridPosition(3, 4).GetWorldPosition(1), magician.transform.position);
        Assert.Equal(Occupant.Character, Occupied(3, 4));
        Assert.Equal(Occupant.None, Occupied(2, 6));
        Assert.Equal(1, Controller(1).CurrentStamina);
        Assert.Equal(0, magician.CurrentStamina);
    }

    [Fact]
    public void RefusedMoveTargetsChangeNothing()
    {
        Setup(new[] { (1, 2, 4) }, (1, 3, 4));
        WelbevexCharacterController fighter = At(2, 4);

        // Out of range, occupied, wall, a detour longer than the range, not your turn, not your unit.
        Play("as 1 move 2,4 2,1", "as 1 move 2,4 3,4", "as 1 move 2,4 2,5", "as 1 move 2,4 2,6", "as 2 move 3,4 3,3", "as 1 move 3,4 3,3", "as 1 attack 3,4 2,4", "wait 0.5");
        Assert.Equal(new GridPosition(2, 4), fighter.GetGridPosition());
        Assert.Equal(new GridPosition(3, 4), At(3, 4).GetGridPosition());
        // Refused commands spend nothing: the player stays at 3 stamina and the fighter at 2.
        Assert.Equal(3, Controller(1).CurrentStamina);
        Assert.Equal(2, fighter.CurrentStamina);

        // The unit's stamina is spent after two moves.
        Play("as 1 move 2,4 1,4", "wait 1", "as 1 move 1,4 2,4", "wait 1", "as 1 move 2,4 1,4", "wait 1");
        Assert.Equal(new GridPosition(2, 4), fighter.GetGridPosition());
        Assert.Equal(1, Controller(1).CurrentStamina);
    }

    [Fact]
    public void ThrowAndMeleeDamageTheDeadAreDespawnedAndACounteredThrowDoesNothing()
    {
        Setup(new[] { (4, 1, 1), (1, 3, 3) }, (1, 1, 3), (7, 3, 4));
        WelbevexCharacterController target = At(1, 3), dancer = At(3, 4);

        // The thrown attack leaves the projectile resting on the target cell.
        Play("click 1 1", "click 1 3", "wait 2");
        Assert.Equal(3, target.CurrentHealth);
        Assert.Equal(new GridPosition(1, 3).GetWorldPosition(), UnityPlayer.Live<Projectile>().Single().transform.position);

        // The melee kill frees the cell at once, but the object lives on until the 2-second wait
        // ends. Unity's overloaded == reports a destroyed object as null.
        Play("click 3 3", "click 3 4", "wait 0.2");
        Assert.True(dancer.CurrentHealth <= 0);
        Assert.Equal(Occupant.None, Occupied(3, 4));
        Assert.True(dancer != null);
        Play("wait 2");
        Assert.True(dancer == null);

        // After key Alpha9 the next throw does no damage, yet it still spends the last stamina.
        Play("key Alpha9", "click 1 1", "click 1 3", "wait 1");
        Assert.Equal(3, target.CurrentHealth);
        Assert.Equal(0, Controller(1).CurrentStamina);

        // A fast flight (a long way in a short time) lands on its target too, once the last hit's particles are over.
        Projectile projectile = UnityPlayer.Live<Projectile>().Single();
        Play("wait 2");
        // Relaunching the same projectile across six cells in 0.1 s checks that a fast flight
        // still ends exactly on its target.
        projectile.Launch(new GridPosition(1, 1).GetWorldPosition(), new GridPosition(7, 1).GetWorldPosition(), 0.1f);
        Play("wait 0.5");
        Assert.Equal(new GridPosition(7, 1).GetWorldPosition(), projectile.transform.position);
    }

    [Fact]
    public void DancerSpinHitsEveryAdjacentEnemyAndMagicianSwaps()
    {
        Setup(new[] { (7, 3, 3), (10, 2, 3) }, (1, 4, 4), (4, 3, 2));
        WelbevexCharacterController magician = At(2, 3), fighter = At(4, 4), musician = At(3, 2);

        // Clicking the dancer twice spins it in place. The diagonal fighter at 4,4 and the
        // musician at 3,2 are hit, the musician fatally, while the ally magician keeps 3 health.
        Play("click 3 3", "click 3 3", "wait 2");
        Assert.Equal(2, fighter.CurrentHealth);
        Assert.True(musician == null);
        Assert.Equal(3, magician.CurrentHealth);

        // Clicking the magician twice and then the enemy at 4,4 swaps the two. Both the logical
        // cell and the cell under the transform are checked, and the pathfinding reference at 4,4
        // must be the magician.
        Play("click 2 3", "click 2 3", "click 4 4", "wait 2");
        Assert.Equal(new GridPosition(4, 4), magician.GetGridPosition());
        Assert.Equal(new GridPosition(4, 4), Cell(magician));
        Assert.Equal(new GridPosition(2, 3), fighter.GetGridPosition());
        Assert.Equal(new GridPosition(2, 3), Cell(fighter));
        Assert.Same(magician, PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(4, 4)).WelbevexCharacterController);
    }

    [Fact]
    public void ASpecialCounterCancelsTheSpecial()
    {
        Setup(new[] { (7, 1, 1) }, (1, 1, 2));
        WelbevexCharacterController enemy = At(1, 2);
        int health = enemy.CurrentHealth;

        // Key Alpha0 before the dancer's spin cancels it, so the enemy's health is unchanged.
        Play("key Alpha0", "click 1 1", "click 1 1", "wait 2");
        Assert.Equal(health, enemy.CurrentHealth);
    }

    [Fact]
    public void AnAttackCounterOnAnEnemyUnitCancelsItsAttackOnItsOwnersNextTurn()
    {
        Setup(new[] { (1, 1, 2) }, (1, 1, 1));
        WelbevexCharacterController mine = At(1, 2);
        int health = mine.CurrentHealth;

        // The counter is set during player 1's turn, and player 2's attack on its next turn does
        // nothing.
        Play("key Alpha9", "press EndTurn", "wait 0.5", "as 2 attack 1,1 1,2", "wait 1");
        Assert.Equal(health, mine.CurrentHealth);
    }

    [Fact]
    public void SicknessExpiresWithItsOwnersTurnRemoveAllBuffsKeepsTheSecretCounterWhichCountersOneAttack()
    {
        StartLocalMatch();
        Unit(1, (1, 1, 1));
        WelbevexCharacterController fighter = At(1, 1);
        // A freshly placed unit has attack, movement and special blocked until its owner's turn
        // ends.
        Assert.True(fighter.AttackBlockedCharacter && fighter.MovementBlockedCharacter && fighter.SpecialBlockedCharacter);
        Play("press EndTurn", "wait 0.5");
        Assert.False(fighter.AttackBlockedCharacter || fighter.MovementBlockedCharacter || fighter.SpecialBlockedCharacter);
        Unit(2, (1, 1, 2));
        WelbevexCharacterController enemy = At(1, 2);
        Play("as 2 end", "wait 0.5");

        // After the first key sequence damage is 2 and one buff is listed. The second pair raises
        // damage to 3 and empties the list, yet one attack is still countered below.
        Play("key Alpha1", "key Alpha9", "key Alpha6", "wait 0.2");
        Assert.Equal(2, fighter.AttackDamage);
        Assert.Single(Controller(1).ServerBuffList);
        Play("key Alpha5", "key Alpha7", "wait 0.2");
        Assert.Equal(3, fighter.AttackDamage);
        Assert.Empty(Controller(1).ServerBuffList);

        Play("click 1 1", "click 1 2", "wait 1");
        Assert.Equal(4, enemy.CurrentHealth);
        // The second attack takes 3 health off, matching AttackDamage, so the first was the one
        // countered.
        Play("click 1 1", "click 1 2", "wait 1");
        Assert.Equal(1, enemy.CurrentHealth);
    }
}

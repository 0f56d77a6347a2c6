using System.Linq;
using UnityEngine;
using Xunit;

// Issue 6 jobs 1-2: playing unit and action cards the way a player does (hand button, then cells; `as 2 card` for player 2).
public class CardTests : GameTest
{
    // Puts the card on top of the player's deck and draws it (key Z for the local player 1); answers its hand index.
    private static int Draw(int player, int cardId)
    {
        FusionGameplayPlayerController controller = Controller(player);
        controller.ServerSidePlayerDeck.Insert(0, cardId);
        Play(player == 1 ? "key Z" : "as 2 draw", "wait 0.1");
        int[] positions = controller.PlayerCardHandPositions.ToArray();
        // The newest card has the largest hand position, so the index of the maximum is the drawn
        // card. With equal maxima, IndexOf takes the first.
        return System.Array.IndexOf(positions, positions.Max());
    }

    // Plays the card from the hand, drawn first if it is not there: player 1 by its hand button and cell clicks,
    // player 2 by its card RPC. Waits until the card's animations are over.
    private static void PlayCard(int player, int cardId, params string[] cells)
    {
        FusionGameplayPlayerController controller = Controller(player);
        int index = controller.PlayerHand.ToList().IndexOf(cardId);
        // A copy already in hand is played first, and drawing happens only when none is there.
        index = index < 0 ? Draw(player, cardId) : index;
        if (player == 1)
        {
            Play($"press Hand{index}");
            // A cell given as "3,4" becomes the click "click 3 4".
            Play(cells.Select(cell => "click " + cell.Replace(',', ' ')).ToArray());
        }
        else
        {
            // The RPC command takes the cells as given, "x,y", separated by spaces.
            Play($"as 2 card {index} {string.Join(' ', cells)}");
        }
        Settle();
    }

    private static void Settle()
    {
        Play("wait 0.1");
        // Input becomes valid again only once the card's animations end. The wait gives up after
        // 10 seconds.
        UnityPlayer.RunUntil(() => MainGameplayController.Instance.IsInputValid, 10f);
    }

    // Player 1 ends its turn (its next draw is nextCard, if given); player 2 takes its turn and ends it, with a unit at
    // 7,7 (where StartLocalMatch puts it) played if it has none, so that it does not forfeit.
    private static void EndRound(int nextCard = 0, System.Action player2Turn = null)
    {
        if (nextCard != 0)
        {
            // Index 0 is the top of the deck, so this is player 1's draw at the start of its next
            // turn.
            Controller(1).ServerSidePlayerDeck.Insert(0, nextCard);
        }
        Play("press EndTurn");
        Settle();
        // Player 2 acts first, so a unit it plays makes the fallback unit below unnecessary.
        player2Turn?.Invoke();
        if (!UnityPlayer.Live<WelbevexCharacterController>().Any(unit => unit.Faction == 2))
        {
            PlayCard(2, 1, "7,7");
        }
        Play("as 2 end");
        Settle();
    }

    private static WelbevexCharacterController Unit(int x, int y)
    {
        GridPosition at = new GridPosition(x, y);
        PathfindingController grid = PathfindingController.Instance;
        // Gives null for an empty cell or one not held by a character.
        return grid.GetOccupantOnGridPrimitive(at) == Occupant.Character ? grid.GetCharacterReferenceOnGridPositionPrimitive(at).WelbevexCharacterController : null;
    }

    private static string Look(int x, int y)
    {
        Vector3 at = new GridPosition(x, y).GetWorldPosition();
        // Only x and z are matched, so a cell's height does not matter. The material name tells
        // whether the cell is lit, for example with an "ally" prefix.
        return UnityPlayer.Live<GridCell>().First(c => c.transform.position.x == at.x && c.transform.position.z == at.z).GetComponentInChildren<MeshRenderer>().material.name;
    }

    [Fact]
    public void AUnitCardPutsItsUnitOnTheClickedCellWhereItWaitsForItsOwnersNextTurn()
    {
        StartLocalMatch();
        FusionGameplayPlayerController me = Controller(1);
        int index = Draw(1, 1);
        Play($"press Hand{index}");

        Assert.StartsWith("ally", Look(3, 3));
        Assert.DoesNotContain("ally", Look(2, 5));
        Play("click 3 3", "wait 1");
        WelbevexCharacterController unit = Unit(3, 3);
        Assert.Equal((1, 1), (unit.CharacterId, unit.Faction));
        // Playing the unit card costs one stamina.
        Assert.Equal(StaticGameProperties.INITIAL_PLAYER_STAMINA - 1, me.CurrentStamina);
        // A played card's hand slot is left as 0, not removed.
        Assert.Equal(0, me.PlayerHand[index]);

        // The unit cannot move on the turn it was placed, so it stays on 3,3.
        Play("click 3 3", "click 3 4", "wait 1");
        Assert.Same(unit, Unit(3, 3));
        EndRound();
        Play("click 3 3", "click 3 4", "wait 2");
        Assert.Same(unit, Unit(3, 4));
    }

    [Fact]
    public void SpotlightDamagesAndTheFoodHealsUpToMaxHealth()
    {
        StartLocalMatch();
        PlayCard(1, 1, "3,3");
        PlayCard(1, 1, "3,4");
        WelbevexCharacterController a = Unit(3, 3), b = Unit(3, 4);
        System.Action spotlights = () =>
        {
            PlayCard(2, 10000, "3,3");
            PlayCard(2, 10000, "3,4");
        };

        // The spotlights land during player 2's turn. 10002 becomes player 1's next draw, so it is
        // in hand without a second draw.
        EndRound(10002, spotlights);
        Assert.Equal((2, 2), (a.CurrentHealth, b.CurrentHealth));
        PlayCard(1, 10002, "3,3");
        PlayCard(1, 10004, "3,4");
        Assert.Equal((4, 4), (a.CurrentHealth, b.CurrentHealth));

        EndRound(10001, spotlights);
        PlayCard(1, 10001, "3,3");
        // The unit was already at 4, so this card leaves its health at 4.
        Assert.Equal((4, 4), (a.CurrentHealth, b.CurrentHealth));
        Assert.Equal(0, Controller(1).CurrentStamina);
    }

    [Fact]
    public void SleightOfHandDrawsTwoAndCurryRiceGivesAStamina()
    {
        StartLocalMatch();
        FusionGameplayPlayerController me = Controller(1);
        Draw(1, 10005);
        me.ServerSidePlayerDeck.Insert(0, 10007);
        // Empty hand slots hold 0, so only nonzero ids are counted.
        int hand = me.PlayerHand.Count(id => id != 0), deck = me.ServerSidePlayerDeck.Count;

        PlayCard(1, 10005);
        // hand + 1 is one card played and two drawn. deck − 2 is those two draws, 10007 among
        // them.
        Assert.Equal((hand + 1, deck - 2, 2), (me.PlayerHand.Count(id => id != 0), me.CurrentDeckSize, me.CurrentStamina));
        PlayCard(1, 10007);
        Assert.Equal(3, me.CurrentStamina);
    }

    [Fact]
    public void AdBreakBlocksTheTargetsAttacksForItsNextTurnAndNoNoNoCountersItsFirstCard()
    {
        StartLocalMatch();
        PlayCard(1, 1, "6,7");
        EndRound();
        FusionGameplayPlayerController other = Controller(2);
        // Targets player 2 itself, on its seat cell.
        string cell = $"{other.CurrentPosition.X},{other.CurrentPosition.Y}";
        PlayCard(1, 10003, cell);
        PlayCard(1, 10008, cell);
        WelbevexCharacterController mine = Unit(6, 7);
        int health = mine.CurrentHealth;

        EndRound(0, () =>
        {
            Assert.True(other.AttackBlockedPlayer);
            Play("as 2 attack 7,7 6,7");
            Settle();
            Assert.Equal(health, mine.CurrentHealth);
            int index = Draw(2, 10005), deck = other.ServerSidePlayerDeck.Count;
            Play($"as 2 card {index}");
            Settle();
            // The countered card leaves the hand (its slot is 0), yet the deck size is unchanged,
            // so it drew nothing.
            Assert.Equal((0, deck), (other.PlayerHand[index], other.ServerSidePlayerDeck.Count));
            PlayCard(2, 1, "7,6");
            Assert.NotNull(Unit(7, 6));
        });
        // The attack block covers only the turn just ended.
        Assert.False(other.AttackBlockedPlayer);
    }

    // Expert Paparazzi's enemy target is optional (MandatorySelectionCount 1 of 2), yet a click on it is taken.
    // Once the free cell is picked, the enemy beside it is lit as the second target.
    [Theory]
    [InlineData(13, 1)]
    [InlineData(15, 3)]
    public void PaparazziIsPlayableWhenOnlySomeFreeCellsReachAnEnemyAndLowersItsAttack(int cardId, int reduction)
    {
        StartLocalMatch();
        PlayCard(1, 1, "0,0");
        EndRound();
        WelbevexCharacterController enemy = Unit(7, 7);
        int attack = enemy.AttackDamage;

        PlayCard(1, cardId, "6,7");
        Assert.StartsWith("ally", Look(7, 7));
        // The click on 7,7 completes the card's targets and applies the reduction.
        PlayCard(1, cardId, "7,7");
        Assert.Equal(attack - reduction, enemy.AttackDamage);
    }

    // The seats are just past the board's far edges (x = width, y = height), where the target's cell is lit.
    [Fact]
    public void EyeShotLeavesTheTargetOneStaminaForItsNextTurnOnly()
    {
        StartLocalMatch(new GridPosition(8, 3), new GridPosition(3, 8));
        PlayCard(1, 1, "3,3");
        FusionGameplayPlayerController other = Controller(2);
        Play($"press Hand{Draw(1, 10009)}");
        Assert.Contains("Targetable: valid target", UnityPlayer.Show());
        PlayCard(1, 10009, $"{other.CurrentPosition.X},{other.CurrentPosition.Y}");

        // The target's first turn after the card starts with 1 stamina, and the one after that is
        // back to 3.
        EndRound(0, () => Assert.Equal(1, other.CurrentStamina));
        EndRound(0, () => Assert.Equal(3, other.CurrentStamina));
    }

    [Fact]
    public void CprRevivesTheUnitKopiJabRaisesItsAttackAndAlarmClockWakesIt()
    {
        StartLocalMatch();
        PlayCard(1, 4, "6,6");
        PlayCard(1, 10011, "6,6");
        WelbevexCharacterController first = Unit(6, 6);

        EndRound(0, () => PlayCard(2, 10000, "6,6"));
        WelbevexCharacterController revived = Unit(6, 6);
        // Compared with == so the unit type's own equality decides. A destroyed unit need not be a
        // null reference.
        Assert.True(first == null);
        Assert.Equal((4, 1, 2), (revived.CharacterId, revived.Faction, revived.CurrentHealth));

        PlayCard(1, 10010, "6,6");
        Assert.Equal(2, revived.AttackDamage);
        // The revived unit cannot move until the alarm clock card is played on it.
        Assert.True(revived.MovementBlockedCharacter);
        PlayCard(1, 10006, "6,6");
        Play("click 6 6", "click 6 5", "wait 2");
        Assert.Same(revived, Unit(6, 5));
    }

    [Fact]
    public void SwapExchangesTwoUnitsOnTheGridAndOnTheBoard()
    {
        StartLocalMatch();
        PlayCard(1, 1, "3,3");
        PlayCard(1, 4, "6,6");
        WelbevexCharacterController a = Unit(3, 3), b = Unit(6, 6);

        PlayCard(1, 10012, "3,3", "6,6");
        Assert.Equal((a, b), (Unit(6, 6), Unit(3, 3)));
        // World x is twice the grid x here: cell 6 is at 12 and cell 3 is at 6.
        Assert.Equal((12f, 6f), (a.transform.position.x, b.transform.position.x));
    }
}

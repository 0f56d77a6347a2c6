/*
 * Reads the text dump printed by UnityPlayer.Show during a local match. It checks that the dump
 * tracks the hand, greenlit cards, highlighted cells, units, toasts, turn timer, stamina and the
 * end-turn button. It also covers the first-turn unit pick, the automatic turn end when the timer
 * runs out, and the debug console with its keys. Cards are forced into the hand by inserting ids
 * at the front of the server-side deck and drawing with key Z. Lines are found by prefix, so every
 * check depends on the labels Show writes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Issue 6 jobs 7-9: what `show` prints during a match, the turn timer, the debug console and keys.
public class ScreenTests : GameTest
{
    /// <summary>
    /// Returns the first dump line that starts with the prefix, or an empty string when none does,
    /// so a missing line fails an equality check instead of throwing.
    /// </summary>
    private static string Line(string start) => UnityPlayer.Show().Split(Environment.NewLine).FirstOrDefault(l => l.StartsWith(start)) ?? string.Empty;

    // The local player's card on the player list (its slot depends on the seat).
    private static string MyCard(string label) => Line($"Player{Regex.Match(UnityPlayer.Show(), @"Player(\d+)Name: \[Player:1\]").Groups[1].Value}{label}:");

    [Fact]
    public void ScreenFollowsHandSelectionUnitsToastsAndWhatIsLeftToDo()
    {
        StartLocalMatch();
        FusionGameplayPlayerController me = Controller(1);
        // Ids inserted at the deck front are drawn next, so two Z presses put them in hand slots 5
        // and 6, in that order.
        me.ServerSidePlayerDeck.InsertRange(0, new[] { 4, 10012 });
        Play("key Z", "key Z", "wait 0.1");

        Assert.Equal("Hand5Name: B. Musician", Line("Hand5Name"));
        Assert.Equal("Hand6Name: SWAP", Line("Hand6Name"));
        Assert.Contains("Hand5Greenlight", Line("greenlit"));
        Assert.DoesNotContain("Hand6Greenlight", Line("greenlit"));
        Assert.Equal("CurrentTurn: Current Turn: QuickstartName", Line("CurrentTurn"));
        // The turn has only just begun, so the timer shows a count in the nineties.
        Assert.Matches(@"Turn Timer: 9\d seconds", Line("TurnTimer"));
        Assert.Equal("Stamina: YOU have 3 stamina left", Line("Stamina"));
        Assert.EndsWith(": 7", MyCard("Hand"));
        Assert.EndsWith($": {me.ServerSidePlayerDeck.Count}", MyCard("Deck"));
        Assert.Contains("EndTurn(1,0.5,0)", Line("buttons"));

        // Pressing a card clears every greenlight and lights the cells it can be placed on. A
        // right click (Mouse1) returns to the greenlit hand with nothing highlighted.
        Play("press Hand5");
        Assert.Equal("greenlit: ", Line("greenlit"));
        Assert.Contains("0,0 ally", Line("highlighted"));
        Assert.DoesNotContain("2,5", Line("highlighted"));
        Play("key Mouse1");
        Assert.Contains("Hand5Greenlight", Line("greenlit"));
        Assert.Equal("highlighted: ", Line("highlighted"));

        // Placing the musician at 0,0 and a drawn card 1 at 0,1 spends two of the three stamina,
        // leaving 1.
        Play("press Hand5", "click 0 0", "wait 1");
        me.ServerSidePlayerDeck.Insert(0, 1);
        Play("key Z", "wait 0.1", "press Hand5", "click 0 1", "wait 1");
        // The four unit lines are matched as one block joined by "\n", so they must appear
        // together and in this order.
        Assert.Contains("UnitName @0,0: B. Musician\nUnitAttack @0,0: 1\nUnitRange @0,0: 3\nUnitHealth @0,0: 2", UnityPlayer.Show());
        Assert.Equal("UnitName @0,1: B. Martial", Line("UnitName @0,1"));
        Assert.Equal("Stamina: YOU have 1 stamina left", Line("Stamina"));
        Assert.EndsWith(": 1", MyCard("Stamina"));

        // SWAP takes two units: a right click steps back from the second pick to the first.
        Play("press Hand6", "click 0 0");
        Assert.Contains("0,0 selected", Line("highlighted"));
        Play("key Mouse1");
        Assert.Contains("0,0 ally", Line("highlighted"));
        Assert.Equal("greenlit: ", Line("greenlit"));
        Play("click 0 0", "click 0 1", "wait 0.1");
        Assert.Contains("ToastText: Toast:\nSWAP ANIMATION PLAYING", UnityPlayer.Show());
        // The swap plays over time. RunUntil waits up to 5 seconds for input to be accepted again
        // before checking that the units traded places.
        UnityPlayer.RunUntil(() => MainGameplayController.Instance.IsInputValid, 5f);
        Assert.Equal("UnitName @0,0: B. Martial", Line("UnitName @0,0"));

        // Nothing is left to do with no stamina, unless a card that costs nothing (Curry Rice) is in the hand.
        Assert.Contains(me.PlayerHand.Contains(10007) ? "EndTurn(1,0.5,0)" : "EndTurn(0,1,0)", Line("buttons"));
        Play("press EndTurn", "wait 0.1");
        // Once the turn has passed, all three EndTurn values are zero.
        Assert.Contains("EndTurn(0,0,0)", Line("buttons"));
        Assert.Equal("CurrentTurn: Current Turn: [Player:2]", Line("CurrentTurn"));

        // Next turn: the unit clicked is the one selected, its moves are lit; a right click lets it go.
        int slot = Controller(2).PlayerHand.ToList().FindIndex(id => id > 0 && id < 10000);
        // After player 2 plays and ends its turn, player 1 holds the turn again. Clicking 0,0
        // selects the martial unit that the swap moved there.
        Play($"as 2 card {slot} 7,0", "wait 1", "as 2 end", "wait 1", "click 0 0", "wait 0.1");
        Assert.Equal("SelectedCard: Current Card Selected (Name): B. Martial", Line("SelectedCard"));
        Assert.Contains("1,0 ally", Line("highlighted"));
        Play("key Mouse1", "wait 0.1");
        Assert.Equal("SelectedCard: Current Card Selected (Name): ", Line("SelectedCard"));
        Assert.DoesNotContain("1,0", Line("highlighted"));
    }

    // The first-turn unit pick (sent by the server when turn zero is on) lights the offered one-stamina units at full stamina.
    [Fact]
    public void TheInitialUnitPickLightsTheOfferedUnits()
    {
        StartLocalMatch();
        // The RPC is called directly on player 1's controller with ids 1 and 4. The pick list
        // shows them as slots 0 and 1 in that order, and both are greenlit.
        Controller(1).RPC_PregameUnitSpawn(new[] { 1, 4 });
        Play("wait 0.1");

        Assert.Equal("Pick0Name: B. Martial", Line("Pick0Name"));
        Assert.Contains("Pick0Greenlight, Pick1Greenlight", Line("greenlit"));
    }

    [Fact]
    public void TheLocalTurnEndsByItselfWhenTheTimerRunsOut()
    {
        StartLocalMatch();
        Controller(1).ServerSidePlayerDeck.Insert(0, 4);
        // After the 90 s wait the turn is still player 1's with a single-digit timer. It then
        // passes within 10 more seconds with no input.
        Play("key Z", "wait 0.1", "press Hand5", "click 0 0", "wait 90");
        Assert.Equal(1, (int)MainGameplayController.Instance.CurrentPlayerTurn);
        Assert.Matches(@"Turn Timer: \d seconds", Line("TurnTimer"));

        Assert.True(UnityPlayer.RunUntil(() => MainGameplayController.Instance.CurrentPlayerTurn == 2, 10f));
        Play("wait 0.1");
        Assert.Contains("EndTurn(0,0,0)", Line("buttons"));
        // The new turn's timer reads 100 or a value in the nineties, depending on how far it has
        // run.
        Assert.Matches(@"Turn Timer: (100|9\d) seconds", Line("TurnTimer"));
    }

    [Fact]
    public void ConsoleSpawnsForItsFactionLogsErrorsAndKeysToggleTheLogAndDraw()
    {
        StartLocalMatch();
        FusionGameplayPlayerController me = Controller(1);
        string logged = string.Empty;
        // Collects only error-level messages, each followed by a newline.
        Application.logMessageReceived += (text, stack, type) => logged += type == LogType.Error ? text + "\n" : string.Empty;

        // Key Y opens the console and SPAWN takes x, y and a unit id. The spawned unit has faction
        // 100, and the field is emptied once the command is submitted.
        Play("key Y", "type ConsoleField SPAWN 3 3 4", "key Return", "wait 1");
        WelbevexCharacterController spawned = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(3, 3)).WelbevexCharacterController;
        Assert.Equal(100, spawned.Faction);
        Assert.Equal("UnitName @3,3: B. Musician", Line("UnitName @3,3"));
        Assert.Equal("fields: ConsoleField=\"\"", Line("fields"));

        // A non-numeric argument and an unknown command each log their own error.
        Play("key Y", "type ConsoleField SPAWN 3 x", "key Return", "wait 0.1", "key Y", "type ConsoleField HELLO 1", "key Return", "wait 0.1");
        Assert.Contains("Command parameters did not match format of (Xpos, Ypos, unitId)", logged);
        Assert.Contains("No command with that name found", logged);

        // Key U toggles the on-screen log. It is hidden at first, shows the latest error after one
        // press, and is hidden again after the second.
        Assert.Equal(string.Empty, Line("Log:"));
        Play("key U");
        Assert.Contains("No command with that name found", Line("Log:"));
        Play("key U");
        Assert.Equal(string.Empty, Line("Log:"));

        int deck = me.ServerSidePlayerDeck.Count;
        // Z draws one card: after inserting one id and drawing, the deck is back to its earlier
        // size and the hand holds six cards.
        me.ServerSidePlayerDeck.Insert(0, 1);
        Play("key Z", "wait 0.1");
        Assert.Equal(deck, me.ServerSidePlayerDeck.Count);
        Assert.Equal(6, me.PlayerHand.Count(id => id != 0));
        Assert.Equal("Hand5Name: B. Martial", Line("Hand5Name"));

        // Player 1 keeps a unit of its own, ends its turn with the console's unit on the board: the turn passes.
        Play("press Hand5", "click 0 0", "wait 1", "press EndTurn", "wait 1");
        Assert.Equal(2, (int)MainGameplayController.Instance.CurrentPlayerTurn);
        Assert.Same(spawned, PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(3, 3)).WelbevexCharacterController);
    }
}
